using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One card in the battle piles, built from its CardData. Two cards from the same asset are
/// separate cards.
/// </summary>
public class Card
{
    public CardData CardData { get; private set; }
    public int Mana => CardData.Mana;

    /// <summary>Played when the card is discarded after being played.</summary>
    public List<AudioClip> cardClips;
    /// <summary>Played when the card burns.</summary>
    public List<AudioClip> cardExhaustClips;

    /// <summary>
    /// The localized name when the asset has one, else its plain name.
    /// </summary>
    public string Title => CardData.LocalizedCardName != null && !CardData.LocalizedCardName.IsEmpty
        ? CardData.LocalizedCardName.GetLocalizedString()
        : CardData.CardName;

    public string Description => CardData.LocalizedDescription != null && !CardData.LocalizedDescription.IsEmpty
        ? CardData.LocalizedDescription.GetLocalizedString()
        : CardData.Description;

    public Sprite Image => CardData.Image;
    public Effect ManualTargetEffect => CardData.ManualTargetEffect;
    public List<AutoTargetEffect> OtherEffects => CardData.OtherEffects;

    public Card(CardData cardData)
    {
        CardData = cardData;
        cardClips = cardData.CardClips;
        cardExhaustClips = cardData.CardExhaustClips;
    }
}
