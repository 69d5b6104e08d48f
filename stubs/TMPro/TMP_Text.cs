// Stand-in for TMPro.TMP_Text (TextMeshPro): base of text components, holding the text and its color.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// A text component. The text is kept as set; nothing is drawn.
    /// </summary>
    public abstract class TMP_Text : Graphic
    {
        [SerializeField] protected string m_text = string.Empty;

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value; }
        }
    }
}
