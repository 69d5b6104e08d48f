/*
 * Holds its own copy of the given card list, so later changes to the caller's list do not reach
 * it.
 */
using System.Collections.Generic;
using UnityEngine;

public class AddCardsToDeckGA : GameAction
{
    public List<CardData> CardsToAdd { get; private set; }
    public AddCardsToDeckGA(List<CardData> cardsToAdd)
    {
        CardsToAdd = new List<CardData>(cardsToAdd);
    }
}
