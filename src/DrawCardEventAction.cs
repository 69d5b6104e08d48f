/*
 * Event action asset that draws one specific event card by wrapping it in DrawEventCardsGA.
 */
using UnityEngine;
using UnityEngine.Localization;

[CreateAssetMenu(menuName = "Data/EventActions/DrawCard")]
public class DrawCardEventAction : EventGameAction
{
    [SerializeField] private EventCardData cardToDraw;
    
    public override GameAction GetGameAction()
    {
        return new DrawEventCardsGA(cardToDraw);
    }
    
    public override string GetActionDescription()
    {
        // The description reads the card's localized name, so cardToDraw must be assigned.
        return "Вытянуть карту: " + cardToDraw.CardNameLocalized.GetLocalizedString();
    }
}
