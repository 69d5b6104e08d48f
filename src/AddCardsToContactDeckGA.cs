using System.Collections.Generic;
using UnityEngine;

// GameAction для добавления карточек в ContactDeck.
public class AddCardsToContactDeckGA: GameAction
{
    /// <summary>
    /// Cards to put into the contact deck.
    /// </summary>
    public List<EventCardData> CardsToAdd { get; set; }
    /// <summary>
    /// Shuffles the deck after adding unless turned off.
    /// </summary>
    public bool ShuffleAfterAdding { get; set; } = true; // Флаг для перемешивания

    /// <summary>
    /// Keeps the given list by reference.
    /// </summary>
    public AddCardsToContactDeckGA(List<EventCardData> cardsToAdd, bool shuffleAfterAdding = true)
    {
        CardsToAdd = cardsToAdd;
        ShuffleAfterAdding = shuffleAfterAdding;
    }

    // Перегрузка для добавления одной карты
    public AddCardsToContactDeckGA(EventCardData singleCard, bool shuffleAfterAdding = true)
    {
        // Wraps one card in a new list so handlers always see a list.
        CardsToAdd = new List<EventCardData> { singleCard };
        ShuffleAfterAdding = shuffleAfterAdding;
    }
}
