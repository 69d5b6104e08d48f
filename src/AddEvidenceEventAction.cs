/*
 * Parameterless event action that emits an AddEvidenceGA; its description states a fixed amount of
 * one.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Data/EventActions/AddEvidence")]
public class AddEvidenceEventAction : EventGameAction
{
    public override GameAction GetGameAction()
    {
        return new AddEvidenceGA();
    }
    
    public override string GetActionDescription()
    {
        return "Добавить 1 улику";
    }
}
