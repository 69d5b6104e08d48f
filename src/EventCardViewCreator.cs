using UnityEngine;

/// <summary>
/// Spawns event card views from the prefab and fills them with their card.
/// </summary>
public class EventCardViewCreator : Singleton<EventCardViewCreator>
{
    [SerializeField] private EventCardView eventCardViewPrefab;

    public EventCardView CreateEventCardView(EventCard card, Transform parent, Vector3 position, Quaternion rotation)
    {
        EventCardView eventCardView = Instantiate(eventCardViewPrefab, position, rotation, parent);
        eventCardView.Setup(card);
        return eventCardView;
    }
}
