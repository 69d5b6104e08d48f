using UnityEngine;

/// <summary>
/// Game action for playing a card
/// </summary>
public class PlayCardGA : GameAction
{
	#region Properties

	/// <summary>
	/// Null when built with the single-argument constructor.
	/// </summary>
	public EnemyView ManualTarget { get; private set; }

	/// <summary>The card to be played</summary>
	public Card Card { get; set; }

	#endregion

	#region Constructors

	/// <summary>
	/// Initializes a new instance of the PlayCardGA class.
	/// </summary>
	/// <param name="card">The card to be played.</param>
	public PlayCardGA(Card card)
	{
		this.Card = card;
		ManualTarget = null;
	}

	/// <summary>
	/// Initializes a new instance of the PlayCardGA class.
	/// </summary>
	/// <param name="card">The card to be played.</param>
	/// <param name="target">The target for the card.</param>
	public PlayCardGA(Card card, EnemyView target)
	{
		this.Card = card;
		ManualTarget = target;
	}

	#endregion
}
