// Stand-in for UnityEngine.UI.Selectable, Button, Toggle, ToggleGroup and Slider (Unity UI): values and their events.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        private bool m_Interactable = true;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public virtual bool IsInteractable()
        {
            return m_Interactable;
        }

        // Selection only changes the highlight (navigation and visuals), which the stand-in does not have.
        public virtual void Select()
        {
        }

        // A left click on an active, interactable selectable.
        internal bool TakesClick(PointerEventData eventData)
        {
            return eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable();
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        // A copy made by Instantiate starts with its own empty event: listeners added at run time are not copied.
        private readonly ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
        }

        /// <summary>A left click on an active, interactable button runs onClick.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (TakesClick(eventData))
            {
                onClick.Invoke();
            }
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        private bool m_IsOn;

        // A copy made by Instantiate starts with its own empty event: listeners added at run time are not copied.
        private readonly ToggleEvent m_OnValueChanged = new ToggleEvent();

        public ToggleEvent onValueChanged
        {
            get { return m_OnValueChanged; }
        }

        /// <summary>The group in which one toggle at a time is on.</summary>
        public ToggleGroup group
        {
            get { return m_Group; }
            set { m_Group = value; }
        }

        private ToggleGroup m_Group;

        /// <summary>Setting a different value fires onValueChanged.</summary>
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value)
                {
                    return;
                }
                m_IsOn = value;
                // In a group, turning one on turns the others off; the last one on stays on unless
                // the group allows none.
                if (group != null && (value || (!group.allowSwitchOff && !group.AnyTogglesOn())))
                {
                    m_IsOn = true;
                    group.NotifyToggleOn(this);
                }
                onValueChanged.Invoke(m_IsOn);
            }
        }

        /// <summary>A left click on an active, interactable toggle flips isOn.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (TakesClick(eventData))
            {
                isOn = !isOn;
            }
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff;

        internal bool AnyTogglesOn()
        {
            return Toggles().Any(t => t.isOn);
        }

        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle other in Toggles().Where(t => t != toggle))
            {
                other.isOn = false;
            }
        }

        private IEnumerable<Toggle> Toggles()
        {
            return FindObjectsOfType<Toggle>().Where(t => t.group == this);
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        private float m_Value;

        // A copy made by Instantiate starts with its own empty event: listeners added at run time are not copied.
        private readonly SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged
        {
            get { return m_OnValueChanged; }
        }

        /// <summary>
        /// Kept within the slider's range, Unity's default 0..1 (nothing here sets another); a change fires
        /// onValueChanged.
        /// </summary>
        public float value
        {
            get { return m_Value; }
            set
            {
                float v = Mathf.Clamp01(value);
                if (v == m_Value)
                {
                    return;
                }
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }

        /// <summary>Sets the value, kept within range, without firing onValueChanged.</summary>
        public void SetValueWithoutNotify(float input)
        {
            m_Value = Mathf.Clamp01(input);
        }
    }
}
