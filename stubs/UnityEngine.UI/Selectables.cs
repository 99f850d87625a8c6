// Stand-in for Unity's UnityEngine.UI controls (Unity can't run here): Selectable, Button, Toggle, ToggleGroup, InputField.
// Nothing is drawn; the host clicks a Button by invoking its onClick, a Toggle by setting isOn, and types into an InputField's text.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        [SerializeField] private bool m_Interactable = true;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

        internal static bool IsActive(Behaviour b) => b != null && b.enabled && b.gameObject.activeInHierarchy;
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        // Runtime listeners only: not serialized, so a copy made by Instantiate starts with none.
        private ButtonClickedEvent m_OnClick;

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick ?? (m_OnClick = new ButtonClickedEvent()); }
            set { m_OnClick = value; }
        }
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] private bool m_IsOn;
        [SerializeField] private ToggleGroup m_Group;
        private ToggleEvent m_OnValueChanged;

        public ToggleEvent onValueChanged
        {
            get { return m_OnValueChanged ?? (m_OnValueChanged = new ToggleEvent()); }
            set { m_OnValueChanged = value; }
        }

        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                if (m_Group != null)
                    m_Group.UnregisterToggle(this);
                m_Group = value;
                if (m_Group != null && IsActive(this))
                {
                    m_Group.RegisterToggle(this);
                    if (m_IsOn && IsActive(m_Group))
                        m_Group.NotifyToggleOn(this);
                }
            }
        }

        // Setting it on turns the group's other toggles off; the group keeps this toggle on when it is the last one on.
        // onValueChanged gets the resulting value.
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value)
                    return;
                m_IsOn = value;
                if (m_Group != null && IsActive(m_Group) && IsActive(this))
                {
                    if (m_IsOn || !m_Group.AnyTogglesOn())
                    {
                        m_IsOn = true;
                        m_Group.NotifyToggleOn(this);
                    }
                }
                onValueChanged.Invoke(m_IsOn);
            }
        }

        private void OnEnable()
        {
            if (m_Group != null)
                m_Group.RegisterToggle(this);
        }

        private void OnDisable()
        {
            if (m_Group != null)
                m_Group.UnregisterToggle(this);
        }
    }

    public class ToggleGroup : MonoBehaviour
    {
        // Registered while the toggle is enabled (runtime state, not copied by Instantiate).
        private List<Toggle> _registered;

        private List<Toggle> _toggles => _registered ?? (_registered = new List<Toggle>());

        internal void RegisterToggle(Toggle toggle)
        {
            if (!_toggles.Contains(toggle))
                _toggles.Add(toggle);
        }

        internal void UnregisterToggle(Toggle toggle)
        {
            _toggles.Remove(toggle);
        }

        internal bool AnyTogglesOn()
        {
            _toggles.RemoveAll(t => t == null);
            return _toggles.Exists(t => t.isOn);
        }

        internal void NotifyToggleOn(Toggle toggle)
        {
            _toggles.RemoveAll(t => t == null);
            foreach (var other in _toggles.ToArray())
                if (other != toggle)
                    other.isOn = false;
        }
    }

    public class InputField : Selectable
    {
        [SerializeField] private string m_Text = "";

        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }
}
