// Stand-in for Unity's UI controls (not the engine): Selectable (one selected at a time), Button (onClick),
// Toggle (setting isOn to a new value raises onValueChanged) and InputField (text; focus taken at the LateUpdate after
// select/activate). Clicks and typing are not simulated: callers invoke onClick, set isOn or set text, as Unity's own
// handlers do.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    [Serializable]
    public struct SpriteState
    {
    }

    public class Selectable : MonoBehaviour
    {
        static Selectable selected;

        [SerializeField] bool m_Interactable = true;
        [SerializeField] Graphic m_TargetGraphic;
        [SerializeField] SpriteState m_SpriteState;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public Graphic targetGraphic { get { return m_TargetGraphic; } set { m_TargetGraphic = value; } }
        public SpriteState spriteState { get { return m_SpriteState; } set { m_SpriteState = value; } }

        /// <summary>Makes this the selected control; the one selected before is deselected.</summary>
        public virtual void Select()
        {
            if (selected == this) return;
            Selectable previous = selected;
            selected = this;
            if (previous != null) previous.OnDeselect();
            OnSelect();
        }

        internal virtual void OnSelect() { }
        internal virtual void OnDeselect() { }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
    }

    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        public ToggleEvent onValueChanged = new ToggleEvent();

        [SerializeField] bool m_IsOn;

        /// <summary>Setting a new value raises onValueChanged with it.</summary>
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class InputField : Selectable
    {
        [SerializeField] protected string m_Text = "";
        bool focused;
        bool activating;

        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public bool isFocused { get { return focused; } }

        /// <summary>As in Unity, the field takes focus at its next LateUpdate, not at once.</summary>
        public void ActivateInputField() { activating = true; }
        public void DeactivateInputField() { focused = activating = false; }

        void LateUpdate()
        {
            if (activating)
            {
                activating = false;
                focused = true;
            }
        }

        internal override void OnSelect() { ActivateInputField(); }
        internal override void OnDeselect() { DeactivateInputField(); }
    }
}
