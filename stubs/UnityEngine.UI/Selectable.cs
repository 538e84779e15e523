// Stand-in for UnityEngine.UI.Selectable, Button, Toggle, ToggleGroup and Slider (Unity UI): values and their events.
using System.Collections.Generic;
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
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            if (!IsActive() || !IsInteractable())
            {
                return;
            }
            onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        // Active, enabled toggles; a group's members are the ones among them that name it.
        private static readonly List<Toggle> activeToggles = new List<Toggle>();

        private bool m_IsOn;
        private ToggleGroup m_Group;

        // A copy made by Instantiate starts with its own empty event: listeners added at run time are not copied.
        private readonly ToggleEvent m_OnValueChanged = new ToggleEvent();

        public ToggleEvent onValueChanged
        {
            get { return m_OnValueChanged; }
        }

        internal static List<Toggle> ActiveToggles
        {
            get { return activeToggles; }
        }

        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                m_Group = value;
                if (m_IsOn && InLiveGroup())
                {
                    m_Group.TurnOthersOff(this);
                }
            }
        }

        /// <summary>
        /// Setting a different value fires onValueChanged. In a group, turning this on turns the others off
        /// first, and a group that does not allow switching off keeps its last toggle on.
        /// </summary>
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
                if (InLiveGroup())
                {
                    if (m_IsOn)
                    {
                        m_Group.TurnOthersOff(this);
                    }
                    else if (!m_Group.allowSwitchOff && !m_Group.AnyTogglesOn())
                    {
                        m_IsOn = true;
                    }
                }
                onValueChanged.Invoke(m_IsOn);
            }
        }

        private bool InLiveGroup()
        {
            return m_Group != null && m_Group.IsActive() && IsActive();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            activeToggles.Add(this);
        }

        protected override void OnDisable()
        {
            activeToggles.Remove(this);
            base.OnDisable();
        }

        /// <summary>A left click on an active, interactable toggle flips isOn.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            if (!IsActive() || !IsInteractable())
            {
                return;
            }
            isOn = !isOn;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        private bool m_AllowSwitchOff;

        public bool allowSwitchOff
        {
            get { return m_AllowSwitchOff; }
            set { m_AllowSwitchOff = value; }
        }

        public bool AnyTogglesOn()
        {
            foreach (var t in Toggle.ActiveToggles)
            {
                if (t.group == this && t.isOn)
                {
                    return true;
                }
            }
            return false;
        }

        internal void TurnOthersOff(Toggle keep)
        {
            foreach (var t in Toggle.ActiveToggles.ToArray())
            {
                if (t != keep && t.group == this)
                {
                    t.isOn = false;
                }
            }
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        private float m_MinValue;
        private float m_MaxValue = 1f;
        private bool m_WholeNumbers;
        private float m_Value;

        // A copy made by Instantiate starts with its own empty event: listeners added at run time are not copied.
        private readonly SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged
        {
            get { return m_OnValueChanged; }
        }

        public float minValue
        {
            get { return m_MinValue; }
            set { m_MinValue = value; this.value = m_Value; }
        }

        public float maxValue
        {
            get { return m_MaxValue; }
            set { m_MaxValue = value; this.value = m_Value; }
        }

        public bool wholeNumbers
        {
            get { return m_WholeNumbers; }
            set { m_WholeNumbers = value; this.value = m_Value; }
        }

        /// <summary>Kept within minValue..maxValue (rounded when wholeNumbers); a change fires onValueChanged.</summary>
        public float value
        {
            get { return m_Value; }
            set
            {
                float lo = m_MinValue < m_MaxValue ? m_MinValue : m_MaxValue;
                float hi = m_MinValue < m_MaxValue ? m_MaxValue : m_MinValue;
                float v = value < lo ? lo : (value > hi ? hi : value);
                if (m_WholeNumbers)
                {
                    v = (float)System.Math.Round(v, System.MidpointRounding.ToEven);
                }
                if (v == m_Value)
                {
                    return;
                }
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }
}
