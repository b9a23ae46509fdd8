// Stand-in for UnityEngine.UI's Button, Slider, Scrollbar, ScrollRect and the legacy InputField (Unity is
// not available here): a click on an interactable button fires onClick; setting a slider's or
// scrollbar's value clamps it and fires onValueChanged when it changes. Nothing is drawn.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        void Press()
        {
            if (!IsActive() || !IsInteractable()) return;
            onClick.Invoke();
        }
        public virtual void OnPointerClick(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left) Press(); }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        float valueField;

        /// <summary>
        /// Changing minValue or maxValue here does not re-clamp the current value, whereas Unity's
        /// Slider re-clamps it when a bound changes and may fire onValueChanged.
        /// </summary>
        public float minValue { get; set; } = 0f;
        public float maxValue { get; set; } = 1f;
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        public virtual float value { get => valueField; set => Set(value); }

        void Set(float input)
        {
            float v = Mathf.Clamp(input, minValue, maxValue);
            if (valueField == v) return;
            valueField = v;
            onValueChanged.Invoke(v);
        }
    }

    public class Scrollbar : Selectable
    {
        [Serializable] public class ScrollEvent : UnityEvent<float> { }
        float valueField;

        public ScrollEvent onValueChanged { get; set; } = new ScrollEvent();
        public float value
        {
            get => valueField;
            set
            {
                float v = Mathf.Clamp01(value);
                if (valueField == v) return;
                valueField = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    /// <summary>
    /// Only holds its settings in this stub; Unity's ScrollRect moves content on drag and scroll.
    /// </summary>
    public class ScrollRect : UIBehaviour
    {
        public RectTransform content { get; set; }
        public Scrollbar verticalScrollbar { get; set; }
        public float scrollSensitivity { get; set; } = 1f;
    }

    public class InputField : Selectable { }
}
