// Stand-in for UnityEngine.EventSystems.UIBehaviour (Unity UI): base of UI components.
namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Base of every UI component. A component counts as active while it is enabled on an
    /// active object.
    /// </summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }
}
