using System.Collections.Generic;

/// <summary>
/// Game action for healing health of targets
/// </summary>
public class HealHealthGA : GameAction, IHaveCaster
{
	#region Properties

	/// <summary>Amount of health to heal</summary>
	public int Amount { get; set; }
	/// <summary>List of targets to heal</summary>
	public List<CombatantView> Targets { get; set; }
	/// <summary>The combatant who performs the healing</summary>
	public CombatantView Caster { get; private set; }

	#endregion

	#region Constructors

	/// <summary>
	/// Initializes a new instance of the HealHealthGA class.
	/// </summary>
	/// <param name="amount">Amount of health to heal.</param>
	/// <param name="targets">List of targets to heal.</param>
	/// <param name="caster">The combatant who performs the healing.</param>
	public HealHealthGA(int amount, List<CombatantView> targets, CombatantView caster)
	{
		// Targets keeps the caller's list as passed, not a copy.
		Amount = amount;
		Targets = targets;
		Caster = caster;
	}

	#endregion
}
