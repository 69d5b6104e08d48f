/// <summary>
/// Game action for clearing the contact deck
/// </summary>
public class ClearContactDeckGA : GameAction
{
	#region Constructors

	/// <summary>
	/// Initializes a new instance of the ClearContactDeckGA class.
	/// </summary>
	public ClearContactDeckGA() {}

	#endregion
}
