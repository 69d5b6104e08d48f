/*
 * Parameterless event action that removes a single piece of evidence through RemoveEvidenceGA.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Data/EventActions/RemoveEvidence")]
public class RemoveEvidenceEventAction : EventGameAction
{
    public override GameAction GetGameAction()
    {
        return new RemoveEvidenceGA(); 
    }
    
    public override string GetActionDescription()
    {
        return "Удалить 1 улику";
    }
}
