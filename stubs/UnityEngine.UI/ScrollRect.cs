// Stand-in for UnityEngine.UI.ScrollRect (Unity UI): a scroll view keeping its scroll position.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// A scroll view. The vertical position runs from 0 (bottom) to 1 (top); nothing is drawn,
    /// so the position is only kept.
    /// </summary>
    public class ScrollRect : UIBehaviour
    {
        [SerializeField] private float m_VerticalNormalizedPosition = 1f;

        public float verticalNormalizedPosition
        {
            get { return m_VerticalNormalizedPosition; }
            set { m_VerticalNormalizedPosition = Mathf.Clamp01(value); }
        }
    }
}
