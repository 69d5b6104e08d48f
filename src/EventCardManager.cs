using UnityEngine;

/// <summary>
/// Holds only a serialized EventCardUI reference and has no behaviour of its own.
/// </summary>
public class EventCardManager : Singleton<EventCardManager>                      // Вспомогательная система для ивентов
{
    [SerializeField] private EventCardUI eventCardUI;
}
