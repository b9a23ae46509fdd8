// Stand-in for TextMeshPro's TMP_InputField (the package is not available here). Setting the text fires
// onValueChanged when it changes and shows it in the text component. Selecting the field activates it;
// while it is focused, characters typed on the keyboard (Keyboard.onTextInput) are inserted at the caret,
// and Enter submits: onSubmit, then the field deactivates and fires onEndEdit (as on deselection). A field
// activated during a frame (say, selected by another field's onEndEdit) takes keys from the next frame on.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }

        string textValue = "";
        int anchor, focus, activatedFrame = -1;
        Keyboard typingKeyboard;

        public TMP_Text textComponent { get; set; }
        public int characterLimit { get; set; }
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public SubmitEvent onSubmit { get; set; } = new SubmitEvent();
        public bool isFocused { get; private set; }

        public string text { get => textValue; set => SetText(value); }
        void SetText(string value)
        {
            value ??= "";
            if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
            if (value == textValue) return;
            textValue = value;
            anchor = Math.Min(anchor, value.Length);
            focus = Math.Min(focus, value.Length);
            ForceLabelUpdate();
            onValueChanged.Invoke(value);
        }

        public int caretPosition { get => focus; set => anchor = focus = Mathf.Clamp(value, 0, textValue.Length); }
        public int selectionAnchorPosition { get => anchor; set => anchor = Mathf.Clamp(value, 0, textValue.Length); }
        public int selectionFocusPosition { get => focus; set => focus = Mathf.Clamp(value, 0, textValue.Length); }
        public int selectionStringAnchorPosition { get => selectionAnchorPosition; set => selectionAnchorPosition = value; }
        public int selectionStringFocusPosition { get => selectionFocusPosition; set => selectionFocusPosition = value; }
        /// <summary>
        /// The ctrl argument is ignored, and the caret always goes to the end of the whole text. In
        /// TextMeshPro only ctrl does that; without it the caret stops at the end of the current
        /// line.
        /// </summary>
        public void MoveToEndOfLine(bool shift, bool ctrl)
        {
            focus = textValue.Length;
            if (!shift) anchor = focus;
        }
        public void ReleaseSelection() => anchor = focus;
        public void ForceLabelUpdate() { if (textComponent != null) textComponent.text = textValue; }

        public void ActivateInputField()
        {
            if (isFocused || !IsActive() || !IsInteractable()) return;
            isFocused = true;
            activatedFrame = Time.frameCount;
            typingKeyboard = Keyboard.current;
            if (typingKeyboard != null) typingKeyboard.onTextInput += TypeCharacter;
            var es = EventSystem.current;
            if (es != null && es.currentSelectedGameObject != gameObject && !es.alreadySelecting) es.SetSelectedGameObject(gameObject);
        }
        public void DeactivateInputField()
        {
            if (!isFocused) return;
            isFocused = false;
            if (typingKeyboard != null) typingKeyboard.onTextInput -= TypeCharacter;
            typingKeyboard = null;
            onEndEdit.Invoke(textValue);
        }

        void TypeCharacter(char c)
        {
            // Control characters such as Backspace are dropped, so typing only inserts text or
            // replaces the selection. TextMeshPro's field also deletes with Backspace and Delete
            // and moves the caret with the arrow keys.
            if (char.IsControl(c)) return;
            int from = Math.Min(anchor, focus), to = Math.Max(anchor, focus);
            var typed = textValue.Substring(0, from) + c + textValue.Substring(to);
            if (characterLimit > 0 && typed.Length > characterLimit) return;
            anchor = focus = from + 1;
            SetText(typed);
        }

        public override void OnSelect(BaseEventData eventData) { base.OnSelect(eventData); ActivateInputField(); }
        public override void OnDeselect(BaseEventData eventData) { DeactivateInputField(); base.OnDeselect(eventData); }

        protected virtual void LateUpdate()
        {
            var kb = Keyboard.current;
            if (!isFocused || activatedFrame == Time.frameCount || kb == null || !kb.enterKey.wasPressedThisFrame && !kb.numpadEnterKey.wasPressedThisFrame) return;
            onSubmit.Invoke(textValue);
            DeactivateInputField();
        }
        protected override void OnDisable() { DeactivateInputField(); base.OnDisable(); }
    }
}
