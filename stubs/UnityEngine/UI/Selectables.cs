// Stand-in for UnityEngine.UI selectables (Unity uGUI): ColorBlock, Navigation, SpriteState, Selectable, Button, Toggle, ToggleGroup, Slider, Scrollbar, ScrollRect.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct ColorBlock
    {
        public Color normalColor { get; set; }
        public Color highlightedColor { get; set; }
        public Color pressedColor { get; set; }
        public Color disabledColor { get; set; }
        public float colorMultiplier { get; set; }
        public float fadeDuration { get; set; }

        public static ColorBlock defaultColorBlock
        {
            get
            {
                return new ColorBlock
                {
                    normalColor = Color.white,
                    highlightedColor = new Color(0.96f, 0.96f, 0.96f, 1f),
                    pressedColor = new Color(0.78f, 0.78f, 0.78f, 1f),
                    disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f),
                    colorMultiplier = 1f,
                    fadeDuration = 0.1f
                };
            }
        }
    }

    public struct Navigation
    {
        public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }

        public Mode mode { get; set; }

        public static Navigation defaultNavigation { get { return new Navigation { mode = Mode.Automatic }; } }
    }

    public struct SpriteState
    {
        public Sprite highlightedSprite { get; set; }
        public Sprite pressedSprite { get; set; }
        public Sprite disabledSprite { get; set; }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }
        protected enum SelectionState { Normal, Highlighted, Pressed, Disabled }

        bool m_Interactable = true;
        bool m_Pointer, m_Down, m_Selected;

        public Navigation navigation { get; set; } = Navigation.defaultNavigation;
        public Transition transition { get; set; } = Transition.ColorTint;
        public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;
        public SpriteState spriteState { get; set; }
        public Graphic targetGraphic { get; set; }
        public Image image { get { return targetGraphic as Image; } set { targetGraphic = value; } }

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; UpdateState(); }
        }

        protected SelectionState currentSelectionState
        {
            get
            {
                if (!IsInteractable()) return SelectionState.Disabled;
                if (m_Down && m_Pointer) return SelectionState.Pressed;
                if (m_Selected || m_Pointer) return SelectionState.Highlighted;
                return SelectionState.Normal;
            }
        }

        public virtual bool IsInteractable()
        {
            if (!m_Interactable)
            {
                return false;
            }
            // Checks the CanvasGroup on every ancestor. Unity stops the walk at a group with
            // ignoreParentGroups set, which this stub never reads.
            for (Transform t = transform; t != null; t = t.parent)
            {
                CanvasGroup g = t.GetComponent<CanvasGroup>();
                if (g != null && g.enabled && !g.interactable)
                {
                    return false;
                }
            }
            return true;
        }

        protected void UpdateState()
        {
            if (targetGraphic == null)
            {
                return;
            }
            SelectionState s = currentSelectionState;
            ColorBlock cb = colors;
            Color tint = s == SelectionState.Pressed ? cb.pressedColor : s == SelectionState.Highlighted ? cb.highlightedColor
                : s == SelectionState.Disabled ? cb.disabledColor : cb.normalColor;
            float m = cb.colorMultiplier;
            // The tint is applied at once. Unity cross-fades the colour over fadeDuration and, for
            // the Animation transition, fires animator triggers, which this stub does not do.
            targetGraphic.stateTint = transition == Transition.ColorTint ? new Color(tint.r * m, tint.g * m, tint.b * m, tint.a * m) : Color.white;
            Image img = image;
            if (transition == Transition.SpriteSwap && img != null)
            {
                SpriteState ss = spriteState;
                img.overrideSprite = s == SelectionState.Pressed ? ss.pressedSprite : s == SelectionState.Highlighted ? ss.highlightedSprite
                    : s == SelectionState.Disabled ? ss.disabledSprite : null;
            }
        }

        public virtual void Select()
        {
            if (EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(gameObject);
            }
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            if (IsInteractable() && navigation.mode != Navigation.Mode.None && EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(gameObject, eventData);
            }
            m_Down = true;
            UpdateState();
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            m_Down = false;
            UpdateState();
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            m_Pointer = true;
            UpdateState();
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
            m_Pointer = false;
            UpdateState();
        }

        public virtual void OnSelect(BaseEventData eventData)
        {
            m_Selected = true;
            UpdateState();
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
            m_Selected = false;
            UpdateState();
        }

        protected bool LeftClick(PointerEventData eventData)
        {
            return eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable();
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        ButtonClickedEvent m_OnClick;

        public ButtonClickedEvent onClick
        {
            get { return UnityEventBase.Own(ref m_OnClick, this); }
            set { m_OnClick = value; if (value != null) value.owner = GetInstanceID(); }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (LeftClick(eventData))
            {
                onClick.Invoke();
            }
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public enum ToggleTransition { None, Fade }
        public class ToggleEvent : UnityEvent<bool> { }

        ToggleEvent m_OnValueChanged;
        ToggleGroup m_Group;
        [SerializeField] bool m_IsOn;

        public ToggleTransition toggleTransition { get; set; } = ToggleTransition.Fade;
        public Graphic graphic { get; set; }

        public ToggleEvent onValueChanged
        {
            get { return UnityEventBase.Own(ref m_OnValueChanged, this); }
            set { m_OnValueChanged = value; if (value != null) value.owner = GetInstanceID(); }
        }

        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                if (m_Group != null) m_Group.UnregisterToggle(this);
                m_Group = value;
                if (m_Group != null)
                {
                    m_Group.RegisterToggle(this);
                    if (m_IsOn) m_Group.NotifyToggleOn(this);
                }
            }
        }

        public bool isOn
        {
            get { return m_IsOn; }
            set { Set(value, true); }
        }

        /// <summary>
        /// Never touches graphic, whereas Unity's Toggle fades that graphic in or out as isOn
        /// changes.
        /// </summary>
        internal void Set(bool value, bool notify)
        {
            if (m_IsOn == value)
            {
                return;
            }
            m_IsOn = value;
            if (m_Group != null && IsActive())
            {
                if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this);
                }
            }
            if (notify)
            {
                onValueChanged.Invoke(m_IsOn);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (LeftClick(eventData))
            {
                isOn = !isOn;
            }
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        readonly List<Toggle> m_Toggles = new List<Toggle>();

        public bool allowSwitchOff { get; set; }

        internal void RegisterToggle(Toggle t)
        {
            if (!m_Toggles.Contains(t)) m_Toggles.Add(t);
        }

        internal void UnregisterToggle(Toggle t)
        {
            m_Toggles.Remove(t);
        }

        /// <summary>
        /// There is no check that the toggle belongs to this group, whereas Unity throws an
        /// ArgumentException for a toggle outside it.
        /// </summary>
        public void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle t in m_Toggles.ToArray())
            {
                if (t != toggle && t != null)
                {
                    t.isOn = false;
                }
            }
        }

        public bool AnyTogglesOn()
        {
            return m_Toggles.Exists(t => t != null && t.isOn);
        }

        public IEnumerable<Toggle> ActiveToggles()
        {
            return m_Toggles.FindAll(t => t != null && t.isOn);
        }

        public void SetAllTogglesOff()
        {
            bool old = allowSwitchOff;
            allowSwitchOff = true;
            foreach (Toggle t in m_Toggles.ToArray())
            {
                if (t != null) t.isOn = false;
            }
            allowSwitchOff = old;
        }
    }

    public class Slider : Selectable, IDragHandler
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
        public class SliderEvent : UnityEvent<float> { }

        SliderEvent m_OnValueChanged;
        float m_Min, m_Max = 1f, m_Value;
        bool m_Whole;

        public SliderEvent onValueChanged
        {
            get { return UnityEventBase.Own(ref m_OnValueChanged, this); }
            set { m_OnValueChanged = value; if (value != null) value.owner = GetInstanceID(); }
        }

        public Direction direction { get; set; }
        /// <summary>
        /// Changing min, max or wholeNumbers reclamps value without raising onValueChanged here,
        /// while Unity's setters send the callback when the clamped value changes.
        /// </summary>
        public float minValue { get { return m_Min; } set { m_Min = value; Set(m_Value, false); } }
        public float maxValue { get { return m_Max; } set { m_Max = value; Set(m_Value, false); } }
        public bool wholeNumbers { get { return m_Whole; } set { m_Whole = value; Set(m_Value, false); } }
        public float value { get { return m_Value; } set { Set(value, true); } }
        public float normalizedValue { get { return UIUtil.InverseLerp(m_Min, m_Max, m_Value); } set { this.value = UIUtil.Lerp(m_Min, m_Max, value); } }

        void Set(float v, bool notify)
        {
            v = Mathf.Clamp(v, Mathf.Min(m_Min, m_Max), Mathf.Max(m_Min, m_Max));
            if (m_Whole)
            {
                v = Mathf.Round(v);
            }
            if (v == m_Value)
            {
                return;
            }
            m_Value = v;
            if (notify)
            {
                onValueChanged.Invoke(v);
            }
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            OnDrag(eventData);
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (LeftClick(eventData))
            {
                normalizedValue = UIUtil.Fraction(this, eventData, (int)direction);
            }
        }
    }

    public class Scrollbar : Selectable, IDragHandler
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
        public class ScrollEvent : UnityEvent<float> { }

        ScrollEvent m_OnValueChanged;
        float m_Value, m_Size = 0.2f;

        public ScrollEvent onValueChanged
        {
            get { return UnityEventBase.Own(ref m_OnValueChanged, this); }
            set { m_OnValueChanged = value; if (value != null) value.owner = GetInstanceID(); }
        }

        public Direction direction { get; set; }
        public int numberOfSteps { get; set; }
        public float size { get { return m_Size; } set { m_Size = UIUtil.Clamp01(value); } }

        public float value
        {
            get { return m_Value; }
            set
            {
                float v = UIUtil.Clamp01(value);
                if (numberOfSteps > 1)
                {
                    v = Mathf.Round(v * (numberOfSteps - 1)) / (numberOfSteps - 1);
                }
                if (v == m_Value)
                {
                    return;
                }
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            // A press jumps the value straight to the pointer. Unity's Scrollbar, when pressed
            // outside its handle, instead steps the value toward the pointer by size while the
            // press is held.
            OnDrag(eventData);
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (LeftClick(eventData))
            {
                value = UIUtil.Fraction(this, eventData, (int)direction);
            }
        }
    }

    // ScrollRect: the content moves inside the viewport by drag and wheel; normalizedPosition maps its overflow to 0..1
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        ScrollRectEvent m_OnValueChanged;

        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public float scrollSensitivity { get; set; } = 1f;
        public Scrollbar horizontalScrollbar { get; set; }
        public Scrollbar verticalScrollbar { get; set; }

        public ScrollRectEvent onValueChanged
        {
            get { return UnityEventBase.Own(ref m_OnValueChanged, this); }
            set { m_OnValueChanged = value; if (value != null) value.owner = GetInstanceID(); }
        }

        RectTransform view { get { return viewport != null ? viewport : UIUtil.Rect(this); } }

        Vector2 Overflow()
        {
            return content == null ? Vector2.zero : new Vector2(Mathf.Max(0f, content.rect.width - view.rect.width), Mathf.Max(0f, content.rect.height - view.rect.height));
        }

        public Vector2 normalizedPosition
        {
            get
            {
                if (content == null) return Vector2.zero;
                Vector2 o = Overflow();
                Vector2 p = content.anchoredPosition;
                return new Vector2(o.x > 0f ? UIUtil.Clamp01(-p.x / o.x) : 0f, o.y > 0f ? UIUtil.Clamp01(1f - p.y / o.y) : 1f);
            }
            set
            {
                if (content == null) return;
                Vector2 o = Overflow();
                Vector2 p = content.anchoredPosition;
                if (horizontal) p.x = -UIUtil.Clamp01(value.x) * o.x;
                if (vertical) p.y = (1f - UIUtil.Clamp01(value.y)) * o.y;
                Move(p - content.anchoredPosition);
            }
        }

        public float horizontalNormalizedPosition { get { return normalizedPosition.x; } set { normalizedPosition = new Vector2(value, normalizedPosition.y); } }
        public float verticalNormalizedPosition { get { return normalizedPosition.y; } set { normalizedPosition = new Vector2(normalizedPosition.x, value); } }

        /// <summary>
        /// Clamps the content straight into range on every move, without any of Unity's movement
        /// types, elasticity or inertia.
        /// </summary>
        void Move(Vector2 d)
        {
            if (content == null) return;
            if (!horizontal) d.x = 0f;
            if (!vertical) d.y = 0f;
            Vector2 o = Overflow();
            Vector2 p = content.anchoredPosition + d;
            p.x = Mathf.Clamp(p.x, -o.x, 0f);
            p.y = Mathf.Clamp(p.y, 0f, o.y);
            content.anchoredPosition = p;
            Vector2 n = normalizedPosition;
            // Only pushes the position into the scrollbars. Unity also sets their size from the
            // visible fraction and moves the content when a scrollbar is dragged, while here their
            // onValueChanged is not listened to.
            if (horizontalScrollbar != null) horizontalScrollbar.value = n.x;
            if (verticalScrollbar != null) verticalScrollbar.value = n.y;
            onValueChanged.Invoke(n);
        }

        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive())
            {
                Move(eventData.delta);
            }
        }

        public virtual void OnScroll(PointerEventData eventData)
        {
            Vector2 d = eventData.scrollDelta;
            d.y = -d.y;
            Move(new Vector2(d.x, d.y) * (scrollSensitivity * 20f));
        }
    }
}
