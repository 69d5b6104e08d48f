/*
 * Event action asset that offers a card reward: RewardCardGA receives the pool of possible cards
 * and how many of them to offer.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(menuName = "Data/EventActions/RewardCard")]
public class RewardCardEventAction : EventGameAction
{
    [SerializeField] private List<CardData> availableRewards;
    [SerializeField] private int cardsToChooseFrom = 3;
    
    public override GameAction GetGameAction()
    {
        return new RewardCardGA(availableRewards, cardsToChooseFrom);
    }
    
    public override string GetActionDescription()
    {
        // The description states only the offer size; e.g. with 3, it reads as choosing one card
        // out of 3.
        return $"Выберите одну карту из {cardsToChooseFrom}";
    }
}
