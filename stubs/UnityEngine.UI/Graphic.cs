// Stand-in for UnityEngine.UI.Graphic (Unity UI): base of drawable UI elements, with a tint color.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// A drawable UI element, placed by a RectTransform. Nothing is drawn; the tint color is kept.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }
    }
}
