// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.EventSystems, and the UnityEngine types they
// need: Canvas, RectOffset, Texture): only the members the game calls. Plain value holders; no
// rendering or layout. Selection is kept by EventSystem.current; Button.Press() is what a click or a
// pad's submit does.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour { }

    // A picture (what a RawImage shows, what a VideoPlayer renders into). No pixels.
    public class Texture : Object { }

    [Serializable]
    public class RectOffset
    {
        [SerializeField] int m_Bottom;
        public int bottom { get { return m_Bottom; } set { m_Bottom = value; } }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }

    public class BaseEventData
    {
        readonly EventSystem m_EventSystem;
        public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    // Keeps which UI object is selected (what a pad's stick moves between).
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_EventSystems = new List<EventSystem>();

        [SerializeField] GameObject m_FirstSelected;
        [NonSerialized] GameObject m_CurrentSelected;
        [NonSerialized] internal bool m_SelectionGuard;

        /// <summary>The first enabled EventSystem, as in Unity (null when there is none).</summary>
        public static EventSystem current
        {
            get
            {
                s_EventSystems.RemoveAll(e => e == null);
                return s_EventSystems.Count > 0 ? s_EventSystems[0] : null;
            }
        }

        public GameObject firstSelectedGameObject { get { return m_FirstSelected; } set { m_FirstSelected = value; } }
        public GameObject currentSelectedGameObject { get { return m_CurrentSelected; } }

        void OnEnable() { if (!s_EventSystems.Contains(this)) s_EventSystems.Add(this); }
        void OnDisable() { s_EventSystems.Remove(this); }

        // What the input module does when it starts: select the first selected object.
        void Start()
        {
            if (current == this && m_CurrentSelected == null && m_FirstSelected != null)
                SetSelectedGameObject(m_FirstSelected);
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            if (m_SelectionGuard)
            {
                Debug.LogError("Attempting to select " + selected + "while already selecting an object.");
                return;
            }
            m_SelectionGuard = true;
            try
            {
                if (selected == m_CurrentSelected) return;
                var data = new BaseEventData(this);
                GameObject old = m_CurrentSelected;
                if (old != null)
                    foreach (IDeselectHandler h in old.GetComponents<IDeselectHandler>())
                        if (ShouldSend(h)) h.OnDeselect(data);
                m_CurrentSelected = selected;
                if (selected != null)
                    foreach (ISelectHandler h in selected.GetComponents<ISelectHandler>())
                        if (ShouldSend(h)) h.OnSelect(data);
            }
            finally { m_SelectionGuard = false; }
        }

        static bool ShouldSend(object handler) { return !(handler is Behaviour b) || b.isActiveAndEnabled; }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;
        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        /// <summary>How much of the image shows, 0..1 (a radial bar's progress).</summary>
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Math.Clamp(value, 0f, 1f); } }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;
        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = string.Empty;
        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = string.IsNullOrEmpty(value) ? string.Empty : value; }
        }
    }

    public class Selectable : UIBehaviour, ISelectHandler, IDeselectHandler
    {
        /// <summary>Makes this the selected object of the current EventSystem.</summary>
        public virtual void Select()
        {
            if (EventSystem.current == null || EventSystem.current.m_SelectionGuard) return;
            EventSystem.current.SetSelectedGameObject(gameObject);
        }

        // Unity changes the look here (the highlight tint); there is nothing to draw.
        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }

        /// <summary>Highlighted, for a pad: active and the selected object.</summary>
        protected bool IsHighlighted(BaseEventData eventData)
        {
            if (!IsActive()) return false;
            EventSystem es = EventSystem.current;
            return es != null && es.currentSelectedGameObject == gameObject;
        }
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        /// <summary>What a click or the pad's submit does: onClick, if active.</summary>
        public void Press()
        {
            // Only the active check is made; Unity's Button also skips the click when it is not
            // interactable, a setting this stub lacks.
            if (!IsActive()) return;
            m_OnClick.Invoke();
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Slider : Selectable
    {
        [SerializeField] float m_MinValue = 0f;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] bool m_WholeNumbers = false;
        [SerializeField] protected float m_Value;

        public float minValue { get { return m_MinValue; } set { if (m_MinValue == value) return; m_MinValue = value; Set(m_Value); } }
        public float maxValue { get { return m_MaxValue; } set { if (m_MaxValue == value) return; m_MaxValue = value; Set(m_Value); } }
        public bool wholeNumbers { get { return m_WholeNumbers; } set { if (m_WholeNumbers == value) return; m_WholeNumbers = value; Set(m_Value); } }

        /// <summary>Clamped to minValue..maxValue (rounded with wholeNumbers).</summary>
        public virtual float value
        {
            get { return m_WholeNumbers ? MathF.Round(m_Value) : m_Value; }
            set { Set(value); }
        }

        void Set(float input)
        {
            float v = input < m_MinValue ? m_MinValue : input > m_MaxValue ? m_MaxValue : input;
            // Unity's Slider also fires onValueChanged when the value changes; this stub has no
            // such event.
            m_Value = m_WholeNumbers ? MathF.Round(v) : v;
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();

        /// <summary>onValueChanged fires when it changes.</summary>
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                onValueChanged.Invoke(m_IsOn);
            }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        public RectOffset padding { get { return m_Padding; } set { m_Padding = value; } }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup { }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public static class LayoutRebuilder
    {
        // Nothing is laid out here: positions of UI children are not computed.
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}
