/// <summary>
/// Game action for removing a key
/// </summary>
public class RemoveKeyGA : GameAction
{
}
