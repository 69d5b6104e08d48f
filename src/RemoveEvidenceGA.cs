using UnityEngine;

/// <summary>
/// Game action for removing evidence
/// </summary>
public class RemoveEvidenceGA : GameAction
{
}
