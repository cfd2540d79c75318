// Stand-in for the Unity engine: UnityEngine.UI (Graphic, Image, Text, Selectable, Button, Toggle, ToggleGroup, Dropdown, InputField, Slider, LayoutUtility), Canvas, CanvasGroup, RectTransform, RectTransformUtility, ColorUtility.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta = new Vector2(100, 100);
    }

    public static class RectTransformUtility
    {
        // Screen points are taken as canvas space: local = screen - the rect's world position.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 p = rect.position;
            localPoint = new Vector2(screenPoint.x - p.x, screenPoint.y - p.y);
            return true;
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour { }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
    }

    public static class ColorUtility
    {
        static readonly Dictionary<string, string> names = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["red"] = "FF0000", ["cyan"] = "00FFFF", ["aqua"] = "00FFFF", ["blue"] = "0000FF", ["darkblue"] = "0000A0", ["lightblue"] = "ADD8E6",
            ["purple"] = "800080", ["yellow"] = "FFFF00", ["lime"] = "00FF00", ["fuchsia"] = "FF00FF", ["magenta"] = "FF00FF", ["white"] = "FFFFFF",
            ["silver"] = "C0C0C0", ["grey"] = "808080", ["gray"] = "808080", ["black"] = "000000", ["orange"] = "FFA500", ["brown"] = "A52A2A",
            ["maroon"] = "800000", ["green"] = "008000", ["olive"] = "808000", ["navy"] = "000080", ["teal"] = "008080",
        };
        public static bool TryParseHtmlString(string s, out Color color)
        {
            color = new Color(0, 0, 0, 0);
            if (string.IsNullOrEmpty(s)) return false;
            string hex;
            if (s[0] == '#') hex = s.Substring(1);
            else if (!names.TryGetValue(s, out hex)) return false;
            if (hex.Length == 3 || hex.Length == 4) hex = string.Concat(hex.Select(c => new string(c, 2)));
            if (hex.Length != 6 && hex.Length != 8) return false;
            if (!uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint v)) return false;
            if (hex.Length == 6) v = (v << 8) | 0xFF;
            color = new Color((v >> 24) / 255f, ((v >> 16) & 0xFF) / 255f, ((v >> 8) & 0xFF) / 255f, (v & 0xFF) / 255f);
            return true;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine.UI
{
    using UnityEngine.EventSystems;

    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        /// <summary>
        /// This method does nothing in the stub; Unity resizes the rect to the sprite's pixel size.
        /// </summary>
        public void SetNativeSize() { }
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;
    }

    public static class LayoutUtility
    {
        public static float GetPreferredHeight(RectTransform rect)
        {
            var t = rect.GetComponent<Text>();
            if (t == null) return rect.sizeDelta.y;
            int lines = string.IsNullOrEmpty(t.text) ? 0 : t.text.Split('\n').Length;
            // This is an estimate of fontSize + 4 per line break, with no word wrap, while Unity
            // measures the laid-out text.
            return lines * (t.fontSize + 4);
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
        public RectTransform rectTransform => (RectTransform)transform;
        /// <summary>
        /// This method does nothing in the stub; Unity makes this the EventSystem's selected
        /// object.
        /// </summary>
        public virtual void Select() { }
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        bool on;
        ToggleGroup grp;
        public ToggleGroup group
        {
            get => grp;
            set { grp = value; if (grp != null && on && Live) grp.NotifyToggleOn(this); }
        }
        internal bool Live => this != null && enabled && gameObject.activeInHierarchy;
        public bool isOn { get => on; set => Set(value, true); }
        void Set(bool value, bool notify)
        {
            if (on == value) return;
            // Like Unity: the last toggle on in a group (that does not allow switching off) stays on.
            if (!value && grp != null && Live && !grp.ActiveToggles().Any(t => t != this)) return;
            on = value;
            if (value && grp != null && Live) grp.NotifyToggleOn(this);
            if (notify) onValueChanged.Invoke(on);
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        // Toggles count as members while active and enabled (Unity unregisters disabled toggles).
        IEnumerable<Toggle> Members() => Object.FindObjectsOfType<Toggle>().Where(t => t != null && t.group == this && t.Live);
        public IEnumerable<Toggle> ActiveToggles() => Members().Where(t => t.isOn).ToList();
        internal void NotifyToggleOn(Toggle on) { foreach (var t in Members().ToList()) if (t != on) t.isOn = false; }
    }

    public class Dropdown : Selectable
    {
        [Serializable] public class DropdownEvent : UnityEvent<int> { }
        [Serializable]
        public class OptionData
        {
            public string text; public Sprite image;
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }
        public DropdownEvent onValueChanged = new DropdownEvent();
        public List<OptionData> options = new List<OptionData>();
        public Text captionText;
        int val;
        public int value
        {
            get => val;
            set
            {
                if (options.Count > 0) value = Mathf.Clamp(value, 0, options.Count - 1);
                if (val == value) return;
                val = value;
                if (captionText != null && val >= 0 && val < options.Count) captionText.text = options[val].text;
                onValueChanged.Invoke(val);
            }
        }
    }

    public class InputField : Selectable
    {
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        public SubmitEvent onEndEdit = new SubmitEvent();
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public Text textComponent;
        string txt = "";
        public string text
        {
            get => txt;
            set
            {
                value ??= "";
                if (txt == value) return;
                txt = value;
                if (textComponent != null) textComponent.text = value;
                onValueChanged.Invoke(txt);
            }
        }
        /// <summary>
        /// This method does nothing in the stub; Unity gives the field focus for typing.
        /// </summary>
        public void ActivateInputField() { }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        float val;
        public float value
        {
            get => val;
            // The range is fixed to 0 to 1 here, while Unity clamps to the slider's minValue and
            // maxValue, which are 0 and 1 by default.
            set { value = Mathf.Clamp01(value); if (val == value) return; val = value; onValueChanged.Invoke(val); }
        }
    }
}
