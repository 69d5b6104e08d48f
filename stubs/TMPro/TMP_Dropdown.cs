// Stand-in for TMPro.TMP_Dropdown (TextMeshPro): a list of options with a selected index raising onValueChanged.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// A dropdown: options, the selected index value, and a caption showing the selected
    /// option's text once RefreshShownValue is called.
    /// </summary>
    public class TMP_Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] private string m_Text;

            public OptionData()
            {
            }

            public OptionData(string text)
            {
                m_Text = text;
            }

            public string text
            {
                get { return m_Text; }
                set { m_Text = value; }
            }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        [SerializeField] private TMP_Text m_CaptionText;
        [SerializeField] private int m_Value;
        [SerializeField] private List<OptionData> m_Options = new List<OptionData>();

        public DropdownEvent onValueChanged = new DropdownEvent();

        public TMP_Text captionText
        {
            get { return m_CaptionText; }
            set { m_CaptionText = value; }
        }

        public List<OptionData> options
        {
            get { return m_Options; }
        }

        /// <summary>
        /// The selected index, kept within the options. A change raises onValueChanged.
        /// </summary>
        public int value
        {
            get { return m_Value; }
            set
            {
                int clamped = Math.Max(0, Math.Min(value, m_Options.Count - 1));
                if (m_Value == clamped)
                {
                    return;
                }

                m_Value = clamped;
                RefreshShownValue();
                onValueChanged.Invoke(m_Value);
            }
        }

        public void AddOptions(List<string> optionList)
        {
            foreach (var option in optionList)
            {
                m_Options.Add(new OptionData(option));
            }

            RefreshShownValue();
        }

        /// <summary>
        /// Removes every option and selects index 0 without raising onValueChanged.
        /// </summary>
        public void ClearOptions()
        {
            m_Options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }

        /// <summary>
        /// Shows the selected option's text in the caption, or nothing when there are no options.
        /// </summary>
        public void RefreshShownValue()
        {
            if (m_CaptionText == null)
            {
                return;
            }

            m_CaptionText.text = m_Value < m_Options.Count ? m_Options[m_Value].text : string.Empty;
        }
    }
}
