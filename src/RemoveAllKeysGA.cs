/// <summary>
/// Game action for removing all keys
/// </summary>
public class RemoveAllKeysGA : GameAction
{
}
