using System.Collections.Generic;

/// <summary>
/// Base class for all game actions with their reaction lists
/// </summary>
public abstract class GameAction
{
	/// <summary>Actions performed before this action</summary>
	public List<GameAction> PreReactions { get; private set; } = new List<GameAction>();
	/// <summary>Actions performed together with this action</summary>
	public List<GameAction> PerformReactions { get; private set; } = new List<GameAction>();
	/// <summary>Actions performed after this action</summary>
	public List<GameAction> PostReactions { get; private set; } = new List<GameAction>();
}
