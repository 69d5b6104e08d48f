// Stand-in for UnityEngine.EventSystems.BaseEventData and PointerEventData (Unity UI): data handed to event handlers.
namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Data of one event, sent by an event system (null when the scene has none).
    /// </summary>
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    /// <summary>
    /// Data of one pointer event. button says which mouse button acted; a new event is a left one.
    /// </summary>
    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public InputButton button { get; set; }
    }
}
