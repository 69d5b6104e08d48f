using System.Collections.Generic;

/// <summary>
/// Game action for adding cards to the contact deck
/// </summary>
public class AddCardsToContactDeckGA : GameAction {
	#region Properties

	public List<CardData> CardsToAdd { get; private set; }
	public bool ShuffleAfterAdding { get; private set; }

	#endregion

	#region Constructors

	/// <summary>
	/// Initializes a new instance of the AddCardsToContactDeckGA class.
	/// </summary>
	/// <param name="cardsToAdd">The list of cards to add to the contact deck.</param>
	/// <param name="shuffleAfterAdding">Whether to shuffle the deck after adding the cards.</param>
	public AddCardsToContactDeckGA(List<CardData> cardsToAdd, bool shuffleAfterAdding = true)
	{
		// The list is stored as passed; shuffling after adding is on by default.
		CardsToAdd = cardsToAdd;
		ShuffleAfterAdding = shuffleAfterAdding;
	}

	#endregion
}
