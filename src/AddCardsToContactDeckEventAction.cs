/*
 * Designer-configured event action that adds a set of event cards to the contact deck, optionally
 * shuffling afterwards, and builds a readable description from its settings.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(menuName = "Data/EventActions/AddCardsToContactDeck")]
public class AddCardsToContactDeckEventAction : EventGameAction
{
    [SerializeField] private List<EventCardData> cardsToAdd; 
    [SerializeField] private bool shuffleAfterAdding = true;
    [SerializeField] private string customDescription = "";
    
    public override GameAction GetGameAction()
    {
        // The list is copied here, so the game action gets its own list and later edits to this
        // asset's list do not change an action already built.
        return new AddCardsToContactDeckGA(new List<EventCardData>(cardsToAdd), shuffleAfterAdding);
    }
    
    public override string GetActionDescription()
    {
        // A non-empty custom text overrides every generated description; otherwise the wording
        // depends on the card count: none, one named card, or N cards.
        if (!string.IsNullOrEmpty(customDescription))
            return customDescription;
        
        if (cardsToAdd == null || cardsToAdd.Count == 0)
            return "Добавить карты в колоду контактов";
        
        if (cardsToAdd.Count == 1)
            return $"Добавить карту '{cardsToAdd[0].name}' в колоду контактов";
        
        return $"Добавить {cardsToAdd.Count} карт в колоду контактов";
    }
}
