/// <summary>
/// Game action for spending mana
/// </summary>
public class SpendManaGA : GameAction
{
	#region Properties

	/// <summary>The amount of mana to spend</summary>
	public int Amount { get; set; }

	#endregion

	#region Constructors

	/// <summary>
	/// Initializes a new instance of the SpendManaGA class.
	/// </summary>
	/// <param name="amount">The amount of mana to spend.</param>
	public SpendManaGA(int amount)
	{
		// Amount is public and settable, so reactions may change it after construction.
		Amount = amount;
	}

	#endregion
}
