// Stand-in for Unity's uGUI (UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.Events) and TextMeshPro (TMPro):
// the widgets hold their state (colour, text, value); the host clicks, types and hovers.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    /// <summary>
    /// Widgets only hold colour, text and value. Invoke walks a copy of the listeners, so a
    /// listener added during a call waits for the next one.
    /// </summary>
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray()) call();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }
    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic { }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent : Events.UnityEvent { }
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }

    public class Slider : Behaviour
    {
        [SerializeField] private float m_Value;
        public float minValue;
        public float maxValue = 1;
        public float value { get => m_Value; set => m_Value = Math.Clamp(value, minValue, maxValue); }
    }

    public class RectMask2D : Behaviour
    {
        public Vector2Int softness;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text = "";
    }

    public class TMP_InputField : UnityEngine.Behaviour
    {
        public string text = "";
    }
}
