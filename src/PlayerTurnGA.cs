/// <summary>
/// Game action for player's turn
/// </summary>
public class PlayerTurnGA : GameAction
{
	#region Constructors

	/// <summary>
	/// Initializes a new instance of the PlayerTurnGA class.
	/// </summary>
	public PlayerTurnGA() {}

	#endregion
}
