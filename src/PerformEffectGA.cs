using System.Collections.Generic;

/// <summary>
/// Game action for performing an effect
/// </summary>
public class PerformEffectGA : GameAction
{
	#region Properties

	/// <summary>The effect to perform</summary>
	public Effect Effect { get; set; }
	/// <summary>List of targets for the effect</summary>
	public List<CombatantView> Targets { get; set; }

	#endregion

	#region Constructors

	/// <summary>
	/// Initializes a new instance of the PerformEffectGA class.
	/// </summary>
	/// <param name="effect">The effect to perform.</param>
	/// <param name="targets">List of targets for the effect.</param>
	public PerformEffectGA(Effect effect, List<CombatantView> targets)
	{
		this.Effect = effect;
		// The targets list is copied, so later changes to the caller's list do not affect this
		// action; null stays null.
		Targets = targets == null ? null : new List<CombatantView>(targets);
	}

	#endregion
}
