/*
 * Parameterless event action that clears every piece of evidence through RemoveAllEvidenceGA.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Data/EventActions/RemoveAllEvidence")]
public class RemoveAllEvidenceEventAction : EventGameAction
{
    public override GameAction GetGameAction()
    {
        return new RemoveAllEvidenceGA();
    }
    
    public override string GetActionDescription()
    {
        return "Удалить все улики";
    }
}
