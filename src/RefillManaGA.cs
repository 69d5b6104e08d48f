/// <summary>
/// Game action for refilling mana
/// </summary>
public class RefillManaGA : GameAction
{
	#region Constructors

	/// <summary>
	/// Initializes a new instance of the RefillManaGA class.
	/// </summary>
	public RefillManaGA() {}
	#endregion
}
