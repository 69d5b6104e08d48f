// Stand-in for UnityEngine.UI.Selectable (Unity UI): base of UI controls, with interactable state and a target graphic.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// A UI control the player can use. It takes input only while it is active, interactable
    /// itself and not blocked by a non-interactable CanvasGroup above it.
    /// </summary>
    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private Graphic m_TargetGraphic;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        /// <summary>
        /// The target graphic when it is an Image. A control given no target graphic uses the
        /// graphic on its own object, as a control made in the editor does.
        /// </summary>
        public Image image
        {
            get { return (m_TargetGraphic != null ? m_TargetGraphic : GetComponent<Graphic>()) as Image; }
        }

        /// <summary>
        /// Whether the control takes input: its own interactable and that of every CanvasGroup
        /// on it and its parents.
        /// </summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable)
            {
                return false;
            }

            for (var t = transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group != null && !group.interactable)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
