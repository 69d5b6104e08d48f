/// <summary>
/// Carries the mana amount to add, and Amount stays publicly settable.
/// </summary>
public class AddManaGA : GameAction
{
    public int Amount { get; set; }
    public AddManaGA(int amount)
    {
        Amount = amount;
    }
}
