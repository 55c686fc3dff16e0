using System.Linq;
using GARRINO.Common;
using GARRINO.Core;
using Tulip;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace GARRINO.Tests
{
    /// <summary>
    /// What the game's scenes and prefabs hold, built the way the scene would hold it; each area of the tests adds its part.
    /// </summary>
    internal static partial class Scenes
    {
        /// <summary>The first scene: one object with SplashController and its `loading` image, loaded as the player does.</summary>
        public static void LoadSplash(MasterDataMode mode)
        {
            Engine.RegisterScene(SceneName.Splash, () =>
            {
                var splash = new GameObject("Splash").AddComponent<SplashController>();
                var loading = new GameObject("loading", typeof(RectTransform));
                loading.transform.SetParent(splash.transform, false);
                Field(splash, "_mode", mode);
                Field(splash, "_logType", LogType.Log);
                Field(splash, "loading", loading.AddComponent<Image>());
            });
            SceneManager.LoadScene(SceneName.Splash);
        }

        /// <summary>CommonController with the bundled master data (and the store) loaded, as Splash does in Local mode.</summary>
        public static CommonController LoadMasterData()
        {
            var common = SingletonMonoBehaviour<CommonController>.Instance;
            common.OnInitObservable(MasterDataMode.Local).Subscribe();
            return common;
        }

        /// <summary>An object with the given components, tagged and placed under parent (keeping its local values).</summary>
        public static GameObject Node(string name, Transform parent, string tag = null, params System.Type[] components)
        {
            var go = new GameObject(name, components);
            if (tag != null) go.tag = tag;
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>A UI object: a Node with a RectTransform.</summary>
        public static GameObject UiNode(string name, Transform parent, string tag = null, params System.Type[] components)
        {
            return Node(name, parent, tag, new[] { typeof(RectTransform) }.Concat(components).ToArray());
        }

        /// <summary>A UiNode's component T (the one a RectTransform or Graphic requirement made, else added).</summary>
        public static T UiNode<T>(string name, Transform parent, string tag = null) where T : Component
        {
            var go = UiNode(name, parent, tag);
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        /// <summary>A named sprite `units` world units square (100 pixels a unit), pivoted at its centre.</summary>
        public static Sprite NamedSprite(string name = null, int units = 1)
        {
            var s = Sprite.Create(new Texture2D(units * 100, units * 100), new Rect(0, 0, units * 100, units * 100), Vector2.one / 2);
            s.name = name;
            return s;
        }

        /// <summary>Sets a serialized field of a component, as the scene file does.</summary>
        public static T Field<T>(T target, string field, object value)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public |
                                          System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
                if (f != null) { f.SetValue(target, value); return target; }
            }
            throw new System.ArgumentException(target.GetType().Name + " has no field " + field);
        }

        /// <summary>Reads a (private) field of the game's objects.</summary>
        public static object Read(object target, string field)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public |
                                          System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
                if (f != null) return f.GetValue(target);
            }
            throw new System.ArgumentException(target.GetType().Name + " has no field " + field);
        }
    }
}
