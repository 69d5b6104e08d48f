/// <summary>
/// Special ability of a map enemy type; enemies have none.
/// </summary>
public enum AbilityType
{
    None
}
