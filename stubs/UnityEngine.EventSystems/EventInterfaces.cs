// Stand-in for the UnityEngine.EventSystems handler interfaces (Unity UI): what a component implements to receive pointer events.
namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Marks a component as a receiver of event-system events.
    /// </summary>
    public interface IEventSystemHandler
    {
    }

    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}
