// Stand-in for Unity's UnityEngine.Events, UnityEngine.UI and UnityEngine.EventSystems. Not Unity: plain
// replacements that keep the widgets' state; the EventSystem turns the stand-in's mouse input into the
// drag events of the object under the pointer.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() { foreach (var l in listeners.ToArray()) l(); }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void Invoke(T0 arg) { foreach (var l in listeners.ToArray()) l(arg); }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        static Material defaultMaterial;
        static Graphic() { EngineHost.resetHooks.Add(() => defaultMaterial = null); }
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] Material m_Material;
        public Color color { get => m_Color; set => m_Color = value; }
        /// <summary>
        /// The material is created with no shader, while Unity's default UI material uses the
        /// built-in UI shader.
        /// </summary>
        public static Material defaultGraphicMaterial => defaultMaterial ?? (defaultMaterial = new Material((Shader)null) { name = "Default UI Material" });
        public virtual Material material { get => m_Material != null ? m_Material : defaultGraphicMaterial; set => m_Material = value; }
    }

    public class Image : Graphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }

    public class Text : Graphic
    {
        [SerializeField] string m_Text = "";
        public string text { get => m_Text; set => m_Text = value; }
    }

    public class Selectable : MonoBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick => m_OnClick;
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleEvent m_OnValueChanged = new ToggleEvent();
        public ToggleEvent onValueChanged => m_OnValueChanged;
        public bool isOn
        {
            get => m_IsOn;
            set { if (m_IsOn == value) return; m_IsOn = value; m_OnValueChanged.Invoke(value); }
        }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        [SerializeField] float m_MinValue, m_MaxValue = 1, m_Value;
        [SerializeField] bool m_WholeNumbers;
        [SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();
        public SliderEvent onValueChanged => m_OnValueChanged;
        public float maxValue { get => m_MaxValue; set { m_MaxValue = value; this.value = m_Value; } }
        public bool wholeNumbers { get => m_WholeNumbers; set { m_WholeNumbers = value; this.value = m_Value; } }
        public float value
        {
            get => m_Value;
            set
            {
                var v = Mathf.Clamp(value, m_MinValue, m_MaxValue);
                if (m_WholeNumbers) v = Mathf.RoundToInt(v);
                if (v == m_Value) return;
                m_Value = v;
                m_OnValueChanged.Invoke(v);
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public bool dragging { get; set; }
    }

    // Mouse button 0 pressed over a collider picks the drag target (the nearest object up the hierarchy
    // with a drag handler); moving past the drag threshold begins the drag, release ends it.
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; private set; }
        public int pixelDragThreshold = 10;
        PointerEventData pointer;
        GameObject target;

        void OnEnable() { current = this; }

        /// <summary>
        /// Only drag events are dispatched, so presses over a Button or Toggle raise no click here,
        /// unlike Unity's EventSystem, which also sends pointer, click and scroll events.
        /// </summary>
        void Update()
        {
            Vector2 pos = Input.mousePosition;
            if (Input.GetMouseButtonDown(0))
            {
                pointer = new PointerEventData(this) { position = pos, pressPosition = pos };
                target = Camera.main != null ? DragTargetAt(Camera.main.ScreenToWorldPoint(pos)) : null;
            }
            else if (pointer != null && Input.GetMouseButton(0))
            {
                pointer.delta = pos - pointer.position;
                pointer.position = pos;
                if (target != null && !pointer.dragging && (pos - pointer.pressPosition).magnitude >= pixelDragThreshold)
                {
                    pointer.dragging = true;
                    Execute<IBeginDragHandler>(h => h.OnBeginDrag(pointer));
                }
                if (pointer.dragging && pointer.delta.sqrMagnitude > 0) Execute<IDragHandler>(h => h.OnDrag(pointer));
            }
            else if (pointer != null)
            {
                if (pointer.dragging) Execute<IEndDragHandler>(h => h.OnEndDrag(pointer));
                pointer = null;
                target = null;
            }
        }

        void Execute<T>(Action<T> call)
        {
            if (target == null) return;
            foreach (var h in target.GetComponents<T>()) call(h);
        }

        /// <summary>
        /// The object is found from 2D colliders alone, taking the deepest in the hierarchy first
        /// and then the smallest in area, while Unity asks the scene's raycasters and uses their
        /// hit order.
        /// </summary>
        static GameObject DragTargetAt(Vector2 world)
        {
            var hit = Physics2D.Colliders(Physics2D.AllLayers).Where(c => c.OverlapPoint(world))
                .OrderByDescending(c => Depth(c.transform)).ThenBy(c => c.bounds.size.x * c.bounds.size.y).FirstOrDefault();
            for (var t = hit != null ? hit.transform : null; t != null; t = t.parent)
                if (t.GetComponent<IBeginDragHandler>() != null || t.GetComponent<IDragHandler>() != null) return t.gameObject;
            return null;
        }

        static int Depth(Transform t) { int d = 0; for (; t.parent != null; t = t.parent) d++; return d; }
    }
}
