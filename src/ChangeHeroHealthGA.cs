/// <summary>
/// Carries a hero health change as an int plus a Lethal flag, both fixed at construction.
/// </summary>
public class ChangeHeroHealthGA : GameAction
{
    public int HealthChange { get; private set; }
    public bool Lethal { get; private set; }

    public ChangeHeroHealthGA(int healthChange, bool lethal)
    {
        HealthChange = healthChange;
        Lethal = lethal;
    }
}
