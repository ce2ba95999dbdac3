// Stands in for UnityEngine.UI controls: Selectable, Button, Toggle, ToggleGroup, InputField, Dropdown (state and events; the host presses/types).
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        [SerializeField] Graphic m_TargetGraphic;

        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public Graphic targetGraphic { get => m_TargetGraphic; set => m_TargetGraphic = value; }

        // As Unity: a CanvasGroup above with interactable off blocks the control.
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (Transform x = transform; x != null; x = x.parent)
                foreach (CanvasGroup g in x.GetComponents<CanvasGroup>())
                    if (g.enabled && !g.interactable) return false;
            return true;
        }

        // What a tap needs to reach the control: active, interactable, not behind a group that lets taps through.
        protected bool CanPress()
        {
            if (!IsActive() || !IsInteractable()) return false;
            for (Transform x = transform; x != null; x = x.parent)
                foreach (CanvasGroup g in x.GetComponents<CanvasGroup>())
                    if (g.enabled && !g.blocksRaycasts) return false;
            return true;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
        // The prefab's wired handler, "Type.Method" or "Type.Method:arg" (from the manifest's values).
        [SerializeField] string m_OnClick;

        // Host: a tap on the button.
        public void Press() { if (CanPress()) { onClick.Invoke(); PersistentCall.Run(this, m_OnClick, null); } }

        public virtual void OnPointerClick(PointerEventData eventData) => Press();
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] bool m_IsOn;
        [SerializeField] string m_OnValueChanged;
        ToggleGroup m_Group;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        public ToggleGroup group
        {
            get => m_Group;
            set
            {
                if (m_Group != null) m_Group.toggles.Remove(this);
                m_Group = value;
                if (m_Group == null) return;
                m_Group.toggles.Add(this);
                if (m_IsOn && IsActive()) m_Group.NotifyToggleOn(this);
            }
        }

        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                // Unity also requires the group itself to be active and enabled before it forces a
                // toggle on; this stub checks only the toggle.
                if (m_Group != null && IsActive() && (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff)))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this);
                }
                onValueChanged.Invoke(m_IsOn);
                PersistentCall.Run(this, m_OnValueChanged, m_IsOn);
            }
        }

        // As Unity: an enabled toggle joins its group (the manifest's "Toggle.m_Group": "^"), a disabled one leaves it.
        protected override void OnEnable() { base.OnEnable(); if (m_Group != null) group = m_Group; }
        protected override void OnDisable() { m_Group?.toggles.Remove(this); base.OnDisable(); }

        // Host: a tap on the toggle.
        public void Press() { if (CanPress()) isOn = !isOn; }

        public virtual void OnPointerClick(PointerEventData eventData) => Press();
    }

    public class ToggleGroup : UIBehaviour
    {
        internal readonly List<Toggle> toggles = new List<Toggle>();

        [SerializeField] bool m_AllowSwitchOff;

        public bool allowSwitchOff { get => m_AllowSwitchOff; set => m_AllowSwitchOff = value; }

        internal void NotifyToggleOn(Toggle on)
        {
            // Unity throws when the toggle is not in the group; this stub turns the others off
            // regardless.
            foreach (Toggle t in toggles.ToArray()) if (t != on) t.isOn = false;
        }

        internal bool AnyTogglesOn() => toggles.Exists(t => t.isOn);
    }

    public class InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string> { }
        public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] protected string m_Text = "";

        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

        public string text
        {
            get => m_Text;
            // Unity also drops characters past characterLimit and ones the content type rejects;
            // this stub stores the text unchanged.
            set { value ??= ""; if (m_Text == value) return; m_Text = value; onValueChanged.Invoke(m_Text); }
        }

        // Host: the player types the text and leaves the field.
        public void Type(string value)
        {
            if (!CanPress()) return;
            text = value;
            onEndEdit.Invoke(m_Text);
        }
    }

    public class Dropdown : Selectable
    {
        public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] int m_Value;

        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        /// <summary>
        /// Unity clamps the value to the option indices and ignores changes when there are no
        /// options; this stub has no options and keeps any int.
        /// </summary>
        public int value { get => m_Value; set { if (m_Value == value) return; m_Value = value; onValueChanged.Invoke(m_Value); } }
    }
}
