// Stands in for DOTween's static class (DG.Tweening.DOTween) and its hidden updater: every running tween is
// advanced by Time.deltaTime from the Update of a component on a "[DOTween]" GameObject, created on first use
// and kept across scenes, as DOTween's own DOTweenComponent is. Also the settings and Play extensions.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        static readonly List<Tween> s_active = new List<Tween>();
        static DOTweenComponent s_component;

        public static Sequence Sequence()
        {
            var s = new Sequence();
            Register(s);
            return s;
        }

        /// <summary>The running tweens with this id, or null when there are none.</summary>
        public static List<Tween> TweensById(object id)
        {
            ClearIfNoUpdater();
            var list = s_active.FindAll(t => t.active && Equals(t.id, id));
            return list.Count > 0 ? list : null;
        }

        /// <summary>Kills the running tweens with this id where they are; returns how many.</summary>
        public static int Kill(object id)
        {
            var list = TweensById(id);
            if (list == null) return 0;
            list.ForEach(t => t.Kill());
            return list.Count;
        }

        // No updater means a new engine world (first use, or the engine was reset and destroyed the updater with its
        // tweens): the list starts afresh. True in that case.
        static bool ClearIfNoUpdater()
        {
            if (s_component != null) return false;
            s_active.Clear();
            return true;
        }

        internal static void Register(Tween t)
        {
            if (ClearIfNoUpdater())
            {
                var go = new GameObject("[DOTween]");
                s_component = go.AddComponent<DOTweenComponent>();
                UnityEngine.Object.DontDestroyOnLoad(go);
            }
            s_active.Add(t);
        }

        internal static void Unregister(Tween t) { s_active.Remove(t); }

        internal static void Step(float deltaTime)
        {
            foreach (var t in s_active.ToArray())
                if (t.active && !t.isSequenced) t.Advance(deltaTime);
            s_active.RemoveAll(t => !t.active || t.isSequenced);
        }
    }

    /// <summary>The updater component of the "[DOTween]" object.</summary>
    public sealed class DOTweenComponent : MonoBehaviour
    {
        void Update() { DOTween.Step(Time.deltaTime); }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.easeType = ease; return t; }
        /// <summary>-1 loops forever (Restart).</summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops < 0 ? -1 : System.Math.Max(1, loops); return t; }
        public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
        public static T SetRelative<T>(this T t) where T : Tween { t.isRelative = true; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class TweenExtensions
    {
        /// <summary>Tweens play on their own from the next update; Play keeps them playing.</summary>
        public static T Play<T>(this T t) where T : Tween { return t; }
    }
}
