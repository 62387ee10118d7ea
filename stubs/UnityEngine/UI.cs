// Stand-in for Unity UI, TextMesh Pro and UnityEvent, not the real packages: controls hold their
// values and fire onValueChanged when a value changes; nothing is drawn.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() { foreach (var l in listeners.ToArray()) l(); }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void Invoke(T0 arg0) { foreach (var l in listeners.ToArray()) l(arg0); }
    }
}

namespace UnityEngine
{
    public class Canvas : Behaviour { }

    public class RectTransform : Component
    {
        public Vector2 anchorMin { get; set; }
        public Vector2 anchorMax { get; set; }
        public Vector2 offsetMin { get; set; }
        public Vector2 offsetMax { get; set; }
        public Vector2 sizeDelta { get; set; }
        /// <summary>
        /// Each property here is stored on its own. In Unity, offsetMin, offsetMax, sizeDelta and
        /// anchoredPosition are computed from one another, so setting one moves the others.
        /// </summary>
        public Vector2 anchoredPosition { get; set; }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Image : Graphic { }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class Button : Behaviour
    {
        public UnityEvent onClick { get; } = new UnityEvent();
    }

    public class Toggle : Behaviour
    {
        bool on = true;
        public UnityEvent<bool> onValueChanged { get; } = new UnityEvent<bool>();

        public bool isOn
        {
            get => on;
            set { if (on == value) return; on = value; onValueChanged.Invoke(value); }
        }
    }

    public class Slider : Behaviour
    {
        float current;
        public float minValue { get; set; }
        public float maxValue { get; set; } = 1f;
        public UnityEvent<float> onValueChanged { get; } = new UnityEvent<float>();

        public float value
        {
            get => current;
            set
            {
                value = Mathf.Clamp(value, minValue, maxValue);
                if (current == value) return;
                current = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}

namespace TMPro
{
    using UnityEngine;
    using UnityEngine.UI;

    public class TextMeshProUGUI : Graphic
    {
        public string text { get; set; } = "";
    }

    public class TMP_InputField : Behaviour
    {
        public string text { get; set; } = "";
    }

    public class TMP_Dropdown : Behaviour
    {
        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }

        int current;
        public List<OptionData> options { get; } = new List<OptionData>();
        public UnityEvent<int> onValueChanged { get; } = new UnityEvent<int>();

        public int value
        {
            get => current;
            set
            {
                value = Mathf.Clamp(value, -1, options.Count - 1);
                if (current == value) return;
                current = value;
                onValueChanged.Invoke(value);
            }
        }

        public void ClearOptions() { options.Clear(); current = 0; }
        public void AddOptions(List<string> texts) { foreach (var t in texts) options.Add(new OptionData(t)); }
        /// <summary>
        /// This stub does nothing here; the real dropdown redraws its caption from the selected
        /// option.
        /// </summary>
        public void RefreshShownValue() { }
    }
}
