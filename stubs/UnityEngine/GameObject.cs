// Plain stand-in for Unity's GameObject: name, tag, layer, active state through the hierarchy, components
// (also looked up by interface type), tag look-ups over active objects and SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal SceneData m_Scene;
        internal bool m_IsAsset;
        Transform m_Transform;

        public GameObject(string name) : this(name, Type.EmptyTypes, true) { }
        public GameObject(string name, params Type[] components) : this(name, components, true) { }

        internal GameObject(string name, Type[] components, bool active)
        {
            this.name = name;
            m_ActiveSelf = active;
            bool rect = components.Any(t => typeof(RectTransform).IsAssignableFrom(t));
            m_Transform = rect ? new RectTransform() : new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            Engine.Register(this);
            foreach (var t in components)
                if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public Transform transform { get { return m_Transform; } }
        /// <summary>
        /// Any string is accepted as a tag here, while Unity rejects a tag that is not defined in
        /// the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is stored as the layer here, while Unity only takes layers 0 to 31 and reports
        /// an error for others.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf { get { return m_ActiveSelf; } }
        public bool activeInHierarchy { get { return !m_Destroyed && m_ActiveSelf && (m_Transform.parent == null || m_Transform.parent.gameObject.activeInHierarchy); } }
        /// <summary>
        /// This is a plain string comparison here, while Unity also reports an error when the tag
        /// is not defined in the project.
        /// </summary>
        public bool CompareTag(string tag) { return this.tag == tag; }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            ChangeActivation(() => m_ActiveSelf = value);
        }

        /// <summary>Makes the change (activeSelf or the parent), then activates or deactivates the objects of this
        /// hierarchy whose activeInHierarchy it turned, in hierarchy order.</summary>
        internal void ChangeActivation(Action change)
        {
            var before = Hierarchy().Where(g => g.activeInHierarchy).ToList();
            change();
            var after = Hierarchy().Where(g => g.activeInHierarchy).ToList();
            foreach (var g in after.Except(before).ToList()) g.Activated();
            foreach (var g in before.Except(after).ToList()) g.Deactivated();
        }

        internal IEnumerable<GameObject> Hierarchy()
        {
            yield return this;
            foreach (Transform child in m_Transform.Children().ToList())
                foreach (var g in child.gameObject.Hierarchy()) yield return g;
        }

        internal void Activated()
        {
            foreach (var c in m_Components.ToList())
                if (c is Behaviour b) Engine.Wake(b);
        }

        internal void Deactivated()
        {
            foreach (var c in m_Components.ToList())
                if (c is Behaviour b && b.m_Awoken && b.enabled) { Engine.StopCoroutines(b as MonoBehaviour); b.Disabled(); }
        }

        // Components -----------------------------------------------------------------------------------------
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType) { return AddComponentInternal(componentType, true); }

        internal Component AddComponentInternal(Type type, bool requirements)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(m_Transform is RectTransform)) ReplaceTransform(new RectTransform());
                return m_Transform;
            }
            if (requirements)
                foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                    if (GetComponent(r.m_Type0) == null) AddComponentInternal(r.m_Type0, true);
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            if (c is Behaviour b) Engine.ComponentAdded(b);
            return c;
        }

        void ReplaceTransform(Transform t)
        {
            t.m_GameObject = this;
            t.CopyLocalFrom(m_Transform);
            var parent = m_Transform.parent;
            var children = m_Transform.Children().ToList();
            int index = parent != null ? m_Transform.GetSiblingIndex() : 0;
            if (parent != null) { parent.m_Children[index] = t; t.m_Parent = parent; }
            foreach (var child in children) { child.m_Parent = t; t.m_Children.Add(child); }
            m_Components[0] = t;
            m_Transform = t;
        }

        public Component GetComponent(Type type) { return m_Components.FirstOrDefault(c => !c.m_Destroyed && type.IsInstanceOfType(c)); }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public T[] GetComponents<T>() { return m_Components.Where(c => !c.m_Destroyed && c is T).Cast<T>().ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return Hierarchy().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToArray();
        }
        public T GetComponentInParent<T>() { return GetComponentsInParent<T>(false).FirstOrDefault(); }
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            for (var t = m_Transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) result.AddRange(t.gameObject.GetComponents<T>());
            return result.ToArray();
        }

        // Messages -------------------------------------------------------------------------------------------
        public void SendMessage(string methodName, object value)
        {
            bool received = false;
            foreach (var c in m_Components.ToList())
                if (c is MonoBehaviour mb && !mb.m_Destroyed)
                    received |= Engine.Invoke(mb, methodName, value, true);
            if (!received)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // Look-ups -------------------------------------------------------------------------------------------
        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
        /// <summary>
        /// A tag that is not defined gives an empty array here, and so null from
        /// FindGameObjectWithTag, where Unity throws a UnityException.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.LiveGameObjects().Where(g => g.tag == tag).ToArray(); }
    }
}
