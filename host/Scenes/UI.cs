using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GameHost
{
    /// <summary>
    /// Small builders for the UI objects of the scenes: canvas, panels, texts, buttons and controls,
    /// each a GameObject with a RectTransform under its parent, as a designer lays them out.
    /// </summary>
    public static class UI
    {
        /// <summary>A screen-space canvas with an EventSystem beside it if the scene has none yet.</summary>
        public static Canvas Canvas(string name = "Canvas")
        {
            var go = new GameObject(name, typeof(RectTransform));
            var canvas = go.AddComponent<Canvas>();
            if (EventSystem.current == null) new GameObject("EventSystem").AddComponent<EventSystem>();
            return canvas;
        }

        /// <summary>An empty UI object under parent.</summary>
        public static GameObject Node(string name, Transform parent, bool active = true)
        {
            var go = new GameObject(name, typeof(RectTransform));
            if (parent != null) go.transform.SetParent(parent, false);
            go.SetActive(active);
            return go;
        }

        /// <summary>A panel: an object with a background Image.</summary>
        public static GameObject Panel(string name, Transform parent, bool active = true)
        {
            var go = Node(name, parent, active);
            go.AddComponent<Image>();
            return go;
        }

        /// <summary>A text (TextMeshProUGUI).</summary>
        public static TextMeshProUGUI Text(string name, Transform parent, string text = "")
        {
            var t = Node(name, parent).AddComponent<TextMeshProUGUI>();
            t.text = text;
            return t;
        }

        /// <summary>An image with an optional blank sprite.</summary>
        public static Image Image(string name, Transform parent)
        {
            return Node(name, parent).AddComponent<Image>();
        }

        /// <summary>A button with an Image, a child label "Text" and, if given, a persistent listener as the inspector's event list holds.</summary>
        public static Button Button(string name, Transform parent, string label = null, UnityAction onClick = null)
        {
            var go = Node(name, parent);
            go.AddComponent<Image>();
            var b = go.AddComponent<Button>();
            if (label != null) Text("Text", go.transform, label);
            if (onClick != null) UnityEventTools.AddPersistentListener(b.onClick, onClick);
            return b;
        }

        /// <summary>A toggle with a label and an optional persistent listener.</summary>
        public static Toggle Toggle(string name, Transform parent, string label = null, UnityAction<bool> onChanged = null)
        {
            var go = Node(name, parent);
            go.AddComponent<Image>();
            var t = go.AddComponent<Toggle>();
            if (label != null) Text("Label", go.transform, label);
            if (onChanged != null) UnityEventTools.AddPersistentListener(t.onValueChanged, onChanged);
            return t;
        }

        /// <summary>A slider from min to max with an optional persistent listener.</summary>
        public static Slider Slider(string name, Transform parent, float min, float max, UnityAction<float> onChanged = null)
        {
            var go = Node(name, parent);
            var s = go.AddComponent<Slider>();
            s.Set("m_MinValue", min);
            s.maxValue = max;
            if (onChanged != null) UnityEventTools.AddPersistentListener(s.onValueChanged, onChanged);
            return s;
        }

        /// <summary>A dropdown with a caption text, the given options and an optional persistent listener.</summary>
        public static TMP_Dropdown Dropdown(string name, Transform parent, List<string> options = null, UnityAction<int> onChanged = null)
        {
            var go = Node(name, parent);
            go.AddComponent<Image>();
            var d = go.AddComponent<TMP_Dropdown>();
            d.captionText = Text("Label", go.transform);
            if (options != null) d.AddOptions(options);
            if (onChanged != null) UnityEventTools.AddPersistentListener(d.onValueChanged, onChanged);
            return d;
        }
    }
}
