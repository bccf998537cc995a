// Stand-in for UnityEngine.UI Selectable, Button and Slider (Unity UI, not available here): pointer clicks raise onClick; slider values are clamped and report changes.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Selectable keeps only the interactable flag, with no transitions or navigation. Slider takes
    /// no pointer input and has no whole-number or direction settings, so its value changes only
    /// through value, minValue and maxValue.
    /// </summary>
    public class Selectable : UIBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
    {
        public bool interactable { get; set; } = true;

        public virtual bool IsInteractable() => interactable;

        // Selection states only change how the control looks, which is not modelled.
        public virtual void OnPointerEnter(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable())
            {
                onClick.Invoke();
            }
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        float m_MinValue, m_MaxValue = 1f, m_Value;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public float minValue
        {
            get => m_MinValue;
            set
            {
                m_MinValue = value;
                Set(m_Value);
            }
        }

        public float maxValue
        {
            get => m_MaxValue;
            set
            {
                m_MaxValue = value;
                Set(m_Value);
            }
        }

        public virtual float value
        {
            get => m_Value;
            set => Set(value);
        }

        void Set(float input)
        {
            float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (m_Value != v)
            {
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }
}
