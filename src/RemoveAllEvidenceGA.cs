/// <summary>
/// Game action for removing all evidence
/// </summary>
public class RemoveAllEvidenceGA : GameAction
{
}
