using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runtime event card built from its EventCardData. Title and description are read in the selected
/// locale when a localized entry is set, otherwise the plain text of the asset is used.
/// </summary>
public class EventCard
{
    public EventCardData data { get; private set; }

    public string Title => data.CardNameLocalized.IsEmpty
        ? data.Title
        : data.CardNameLocalized.GetLocalizedString();

    public string Description => data.DescriptionLocalized.IsEmpty
        ? data.Description
        : data.DescriptionLocalized.GetLocalizedString();

    public Sprite Image => data.Image;

    public List<ExtendedCardChoice> Choices => data.Choices;

    public EventCard(EventCardData eventCardData)
    {
        data = eventCardData;
    }
}
