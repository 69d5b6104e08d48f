/*
 * Ends the current event by emitting DiscardAllEventCardsGA, the same action EventChoiceProcessor
 * performs for choices marked as the end of an event.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Data/EventActions/EndEvent")]
public class EndEventAction : EventGameAction
{
    public override GameAction GetGameAction()
    {
        return new DiscardAllEventCardsGA();
    }
    
    public override string GetActionDescription()
    {
        return "Завершить событие";
    }
}
