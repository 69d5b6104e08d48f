/// <summary>
/// Game action for healing the player in exploration mode
/// </summary>
public class HealPlayerGA : GameAction
{
	#region Properties

	/// <summary>Amount of health to heal</summary>
	public int Amount { get; private set; }

	#endregion

	#region Constructors

	/// <summary>
	/// Initializes a new instance of the HealPlayerGA class.
	/// </summary>
	/// <param name="amount">Amount of health to heal.</param>
	public HealPlayerGA(int amount)
	{
		// Holds the amount as passed; no sign or range check is done here.
		Amount = amount;
	}

	#endregion
}
