// Stand-in for UnityEngine.EventSystems.EventSystem (Unity UI): the scene's event system, reachable as current.
namespace UnityEngine.EventSystems
{
    /// <summary>
    /// The scene's event system. The last one enabled is current. Pointer events themselves are
    /// delivered by the host through ExecuteEvents.
    /// </summary>
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        private void OnEnable()
        {
            current = this;
        }

        private void OnDisable()
        {
            if (current == this)
            {
                current = null;
            }
        }
    }
}
