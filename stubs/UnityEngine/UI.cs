// Plain stand-in for Unity's uGUI (UnityEngine.UI) and the UI core types in UnityEngine (Canvas, CanvasRenderer,
// TextAnchor, Material, Shader). Nothing is drawn: graphics keep their colour, sprite and
// text; Button.onClick runs on a pointer click while the button is active, enabled and interactable;
// Slider/Toggle keep their value and fire onValueChanged when it changes (Scrollbar/InputField/Dropdown/
// ScrollRect give UniRx their event and Unity's default value); layout groups keep Unity's default cell size and
// spacing without arranging children. Text.preferredWidth/Height are a plain estimate at Unity's default font size
// and line spacing (longest line x 14 x 0.6, lines x 14 x 1.2); rich-text tags are not counted. State lives in
// serialized fields, so Instantiate copies it.
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>
    /// Only MiddleCenter exists here, with value 0, whereas Unity's TextAnchor has nine alignments
    /// from UpperLeft (0) to LowerRight (8), with MiddleCenter at 4.
    /// </summary>
    public enum TextAnchor { MiddleCenter }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour { }

    public sealed class CanvasRenderer : Component { }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        public static Shader Find(string name)
        {
            // Any name gives a shader here, made and cached on first request, whereas Unity's
            // Shader.Find returns null for a shader it cannot find.
            if (!s_Shaders.TryGetValue(name, out var s)) s_Shaders[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        // Immutable, so that a member-wise copy (Object.Instantiate of a material) keeps its own values.
        ImmutableDictionary<string, object> m_Values = ImmutableDictionary<string, object>.Empty;

        public Material(Shader shader) { name = shader != null ? shader.name : ""; }

        public void SetFloat(string propertyName, float value) { m_Values = m_Values.SetItem(propertyName, value); }
        public float GetFloat(string propertyName) { return m_Values.TryGetValue(propertyName, out var v) && v is float f ? f : 0f; }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform)), RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        static Material s_DefaultUI;
        static Graphic() { Engine.OnReset += () => s_DefaultUI = null; }

        /// <summary>The shared material of graphics that have none of their own, as in Unity.</summary>
        public static Material defaultGraphicMaterial
        {
            get { return s_DefaultUI ?? (s_DefaultUI = new Material(Shader.Find("UI/Default")) { name = "Default UI Material" }); }
        }

        [SerializeField] protected Material m_Material;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;
        UnityAction m_OnDirtyLayout, m_OnDirtyVertices, m_OnDirtyMaterial;

        public virtual Color color { get { return m_Color; } set { if (m_Color != value) { m_Color = value; SetVerticesDirty(); } } }
        public virtual Material material
        {
            get { return m_Material != null ? m_Material : defaultMaterial; }
            set { if (m_Material != value) { m_Material = value; SetMaterialDirty(); } }
        }
        public virtual Material defaultMaterial { get { return defaultGraphicMaterial; } }
        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }

        public virtual void SetNativeSize() { }
        public virtual void SetAllDirty() { SetLayoutDirty(); SetVerticesDirty(); SetMaterialDirty(); }
        public virtual void SetLayoutDirty() { m_OnDirtyLayout?.Invoke(); }
        public virtual void SetVerticesDirty() { m_OnDirtyVertices?.Invoke(); }
        public virtual void SetMaterialDirty() { m_OnDirtyMaterial?.Invoke(); }

        public void RegisterDirtyLayoutCallback(UnityAction action) { m_OnDirtyLayout += action; }
        public void UnregisterDirtyLayoutCallback(UnityAction action) { m_OnDirtyLayout -= action; }
        public void RegisterDirtyVerticesCallback(UnityAction action) { m_OnDirtyVertices += action; }
        public void UnregisterDirtyVerticesCallback(UnityAction action) { m_OnDirtyVertices -= action; }
        public void RegisterDirtyMaterialCallback(UnityAction action) { m_OnDirtyMaterial += action; }
        public void UnregisterDirtyMaterialCallback(UnityAction action) { m_OnDirtyMaterial -= action; }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;

        public Sprite sprite { get { return m_Sprite; } set { if (m_Sprite != value) { m_Sprite = value; SetAllDirty(); } } }
        /// <summary>
        /// There is no setter here, so this always equals sprite, whereas in Unity it can be set to
        /// show another sprite in place of sprite.
        /// </summary>
        public Sprite overrideSprite { get { return sprite; } }

        /// <summary>Sizes the rect to the sprite's pixel size (the canvas and sprite both at 100 pixels per unit).</summary>
        public override void SetNativeSize()
        {
            var s = overrideSprite;
            if (s == null) return;
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = new Vector2(s.rect.width, s.rect.height);
            SetAllDirty();
        }
    }

    public class Text : MaskableGraphic
    {
        static readonly Regex s_Tags = new Regex("</?(b|i|size|color|material|quad)(=[^>]*)?>");

        [SerializeField] protected string m_Text = "";
        const int FontSize = 14;   // Unity's default; nothing sets another

        public virtual string text
        {
            get { return m_Text; }
            set { value = value ?? ""; if (m_Text != value) { m_Text = value; SetVerticesDirty(); SetLayoutDirty(); } }
        }
        /// <summary>
        /// The value is dropped and there is no getter, whereas Unity's Text stores its alignment
        /// and returns it.
        /// </summary>
        public TextAnchor alignment { set { SetVerticesDirty(); } }

        string[] Lines()
        {
            if (string.IsNullOrEmpty(m_Text)) return new string[0];
            var shown = s_Tags.Replace(m_Text, "");
            return shown.Replace("\r\n", "\n").Split('\n');
        }
        /// <summary>Estimate: the longest line's characters x font size x 0.6.</summary>
        public virtual float preferredWidth { get { return Lines().Select(l => l.Length).DefaultIfEmpty(0).Max() * FontSize * 0.6f; } }
        /// <summary>Estimate: lines x font size x 1.2.</summary>
        public virtual float preferredHeight { get { return Lines().Length * FontSize * 1.2f; } }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, ISelectHandler, IDeselectHandler
    {
        [SerializeField] bool m_Interactable = true;
        [SerializeField] Graphic m_TargetGraphic;

        /// <summary>
        /// There is no getter here, but Unity's interactable can be read as well as set.
        /// </summary>
        public bool interactable { set { m_Interactable = value; } }
        public Graphic targetGraphic { get { return m_TargetGraphic; } set { m_TargetGraphic = value; } }

        /// <summary>
        /// Only the flag is checked here, whereas Unity also returns false when a parent
        /// CanvasGroup does not allow interaction.
        /// </summary>
        public virtual bool IsInteractable() { return m_Interactable; }

        /// <summary>A press on an interactable selectable selects it, as in Unity.</summary>
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            // Any pointer button selects here, whereas Unity ignores presses with buttons other
            // than the left one.
            if (IsInteractable() && EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject, eventData);
        }
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } }

        /// <summary>
        /// Any pointer button clicks here, whereas Unity's Button ignores clicks with buttons other
        /// than the left one.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) { if (IsActive() && IsInteractable()) m_OnClick.Invoke(); }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleEvent m_OnValueChanged = new ToggleEvent();
        public ToggleEvent onValueChanged { get { return m_OnValueChanged; } }
        public bool isOn { get { return m_IsOn; } set { if (m_IsOn == value) return; m_IsOn = value; m_OnValueChanged.Invoke(value); } }

        /// <summary>
        /// Any pointer button toggles here, whereas Unity's Toggle reacts only to the left button.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) { if (IsActive() && IsInteractable()) isOn = !isOn; }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        [SerializeField] float m_Value;
        [SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged { get { return m_OnValueChanged; } }
        public virtual float value { get { return m_Value; } set { Set(value); } }

        /// <summary>Clamps the value to Unity's default range, 0 to 1; onValueChanged fires only when it changes.</summary>
        protected virtual void Set(float input)
        {
            var v = Mathf.Clamp01(input);
            if (m_Value == v) return;
            m_Value = v;
            m_OnValueChanged.Invoke(v);
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Scrollbar : Selectable
    {
        [Serializable] public class ScrollEvent : UnityEvent<float> { }

        [SerializeField] ScrollEvent m_OnValueChanged = new ScrollEvent();
        public ScrollEvent onValueChanged { get { return m_OnValueChanged; } }
        public float value { get { return 0f; } }
    }

    public class InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } }
        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } }
        public string text { get { return ""; } }
    }

    public class Dropdown : Selectable
    {
        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] DropdownEvent m_OnValueChanged = new DropdownEvent();
        public DropdownEvent onValueChanged { get { return m_OnValueChanged; } }
        public int value { get { return 0; } }
    }

    public class ScrollRect : UIBehaviour
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } }
        public Vector2 normalizedPosition { get { return Vector2.zero; } }
    }

    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        [SerializeField] Vector2 m_ReferenceResolution = new Vector2(800, 600);

        public Vector2 referenceResolution { get { return m_ReferenceResolution; } set { m_ReferenceResolution = value; } }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour { }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize { get { return new Vector2(100, 100); } }
        public Vector2 spacing { get { return Vector2.zero; } }
    }
}
