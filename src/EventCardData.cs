using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Localization;

/// <summary>
/// An event card asset: what the card shows and the choices it offers. Runtime cards are built from
/// it as EventCard.
/// </summary>
[CreateAssetMenu(menuName = "Data/EventCards/NewEventCard")]
public class EventCardData : ScriptableObject
{
    /// <summary>
    /// Plain title, shown when CardNameLocalized has no entry; Description pairs with
    /// DescriptionLocalized the same way.
    /// </summary>
    [field: SerializeField] public string Title { get; private set; }
    [field: SerializeField] public LocalizedString CardNameLocalized { get; private set; } = new LocalizedString();
    [field: SerializeField] public Sprite Image { get; private set; }

    [field: SerializeField] public string Description { get; private set; }
    [field: SerializeField] public LocalizedString DescriptionLocalized { get; private set; } = new LocalizedString();
    /// <summary>
    /// Read aloud when the card is drawn, if card narration is on.
    /// </summary>
    [field: SerializeField] public LocalizedAudioClip NarrationLocalized { get; private set; }

    /// <summary>
    /// One button per choice, in this order.
    /// </summary>
    [field: SerializeField] public List<ExtendedCardChoice> Choices { get; private set; } = new List<ExtendedCardChoice>();
}
