// Stand-in for the game engine: user interface components that draw nothing.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Widgets keep state and events only: a pointer click changes a Toggle or Dropdown value or
    /// fires Button.onClick when the widget is active, enabled and not turned off by a CanvasGroup
    /// on it or above it.
    /// </summary>
    public class Graphic : MonoBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
    }

    public class Text : Graphic
    {
        public virtual string text { get; set; } = "";
    }

    public class Image : Graphic
    {
        Sprite overrideSpriteValue;
        public Sprite sprite;
        public Sprite overrideSprite { get => overrideSpriteValue != null ? overrideSpriteValue : sprite; set => overrideSpriteValue = value; }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;

        // Interactable unless a parent CanvasGroup turns it off.
        public virtual bool IsInteractable()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                CanvasGroup g = t.GetComponent<CanvasGroup>();
                if (g != null && !g.interactable) return false;
            }
            return interactable;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && IsInteractable()) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        bool isOnValue;

        public bool isOn
        {
            get => isOnValue;
            set
            {
                if (isOnValue == value) return;
                isOnValue = value;
                onValueChanged.Invoke(value);
            }
        }

        public void SetIsOnWithoutNotify(bool value) => isOnValue = value;

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && IsInteractable()) isOn = !isOn;
        }
    }

    public class InputField : Selectable
    {
        string textValue = "";

        public string text { get => textValue; set => textValue = value ?? ""; }
    }

    // A click stands for opening the list and picking the next option.
    public class Dropdown : Selectable, IPointerClickHandler
    {
        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }

        public class DropdownEvent : UnityEvent<int> { }
        public DropdownEvent onValueChanged = new DropdownEvent();
        public List<OptionData> options = new List<OptionData>();
        int valueValue;

        public int value
        {
            get => valueValue;
            set
            {
                if (value == valueValue || options.Count == 0) return;
                valueValue = Mathf.Clamp(value, 0, options.Count - 1);
                onValueChanged.Invoke(valueValue);
            }
        }

        /// <summary>
        /// SetValueWithoutNotify stores the value unclamped here, unlike Unity, which clamps it to
        /// the option range.
        /// </summary>
        public void SetValueWithoutNotify(int value) => valueValue = value;

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && IsInteractable() && options.Count > 0) value = (value + 1) % options.Count;
        }
    }
}
