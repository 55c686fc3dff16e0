// Plain stand-in for Unity's Animator, RuntimeAnimatorController, AnimationClip, AnimatorStateInfo and
// StateMachineBehaviour. Nothing is animated: an Animator keeps its parameters (a set trigger stays set until
// Rebind, and GetBool reads it, as in Unity); its controller holds the clips (name, length) that the host gives
// it. AnimationCurve is only the type that UniRx's inspectable property names.
using System.Collections.Generic;

namespace UnityEngine
{
    [System.Serializable] public class AnimationCurve { }

    public sealed class AnimationClip : Object
    {
        public float length { get; set; }
    }

    public class RuntimeAnimatorController : Object
    {
        readonly AnimationClip[] m_Clips;
        public RuntimeAnimatorController(params AnimationClip[] clips) { m_Clips = clips ?? new AnimationClip[0]; }
        public AnimationClip[] animationClips { get { return (AnimationClip[])m_Clips.Clone(); } }
    }

    public struct AnimatorStateInfo { }

    public sealed class Animator : Behaviour
    {
        readonly Dictionary<string, int> m_Ints = new Dictionary<string, int>();
        readonly HashSet<string> m_Triggers = new HashSet<string>();

        [field: SerializeField] public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public void SetTrigger(string name) { m_Triggers.Add(name); }
        /// <summary>As in Unity, true for a trigger that is set and not yet reset.</summary>
        public bool GetBool(string name) { return m_Triggers.Contains(name); }
        public void SetInteger(string name, int value) { m_Ints[name] = value; }
        public int GetInteger(string name) { return m_Ints.TryGetValue(name, out var v) ? v : 0; }

        /// <summary>Clears the parameters, as Unity's Rebind returns them to the controller's defaults.</summary>
        public void Rebind()
        {
            m_Ints.Clear(); m_Triggers.Clear();
        }
    }

    public abstract class StateMachineBehaviour : Object
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
        public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash) { }
    }
}
