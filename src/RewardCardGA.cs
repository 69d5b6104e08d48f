using System.Collections.Generic;

/// <summary>
/// Represents a game action for reward card selection after battle
/// </summary>
public class RewardCardGA : GameAction
{
    /// <summary>
    /// The list of cards to choose from
    /// </summary>
    public List<CardData> AvailableRewards { get; private set; }
    
    /// <summary>
    /// The number of cards to show (0 = all available cards)
    /// </summary>
    public int CardsToShow { get; private set; }
    
    /// <summary>
    /// The rewards list is copied, and a null list makes the constructor throw. A CardsToShow of
    /// zero means show all.
    /// </summary>
    public RewardCardGA(List<CardData> availableRewards, int cardsToShow = 0)
    {
        AvailableRewards = new List<CardData>(availableRewards);
        CardsToShow = cardsToShow;
    }
}
