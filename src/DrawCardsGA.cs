/// <summary>
/// Carries how many cards to draw, and Amount stays publicly settable.
/// </summary>
public class DrawCardsGA : GameAction
{
    public int Amount { get; set; }
    public DrawCardsGA(int amount)
    {
        Amount = amount;
    }
}
