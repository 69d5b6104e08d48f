/*
 * Event action asset that adds the configured combat cards to the deck by wrapping them in an
 * AddCardsToDeckGA.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Data/EventActions/AddCardsToDeck")]
public class AddCardsToDeckEventAction : EventGameAction
{
    [SerializeField] private List<CardData> cardsToAdd;
    
    public override GameAction GetGameAction()
    {
        return new AddCardsToDeckGA(cardsToAdd);
    }
    
    public override string GetActionDescription()
    {
        // This reads cardsToAdd.Count, so the list must be assigned in the asset.
        return $"Добавить {cardsToAdd.Count} карт в колоду";
    }
}
