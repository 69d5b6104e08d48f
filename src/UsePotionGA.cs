/*
 * Data-only actions for potions: using one on battle targets or an exploration player, adding one,
 * and removing a count by instance id, plus a victory action without data.
 */
using System.Collections.Generic;

public class UsePotionGA : GameAction
{
	public Potion Potion { get; private set; }
	public List<CombatantView> BattleTargets { get; private set; }
	public graphtest.Player ExplorationPlayer { get; private set; }
	
	/// <summary>
	/// Both target parameters default to null; the list is stored as passed.
	/// </summary>
	public UsePotionGA(Potion potion, List<CombatantView> battleTargets = null, graphtest.Player explorationPlayer = null)
	{
		Potion = potion;
		BattleTargets = battleTargets;
		ExplorationPlayer = explorationPlayer;
	}
}

public class AddPotionGA : GameAction
{
	public Potion Potion { get; private set; }
	
	public AddPotionGA(Potion potion)
	{
		Potion = potion;
	}
}

public class RemovePotionGA : GameAction
{
	public string PotionInstanceId { get; private set; }
	/// <summary>
	/// The initializer is overwritten by the constructor, whose own default is also 1.
	/// </summary>
	public int Count { get; private set; } = 1;
	
	public RemovePotionGA(string potionInstanceId, int count = 1)
	{
		PotionInstanceId = potionInstanceId;
		Count = count;
	}
}

public class VictoryGA : GameAction
{
	public VictoryGA()
	{
	}
}
