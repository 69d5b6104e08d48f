/// <summary>
/// Carries a single EventCardData that can still be set after construction.
/// </summary>
public class DrawEventCardsGA : GameAction
{
    public EventCardData ECData {  get; set; }

    public DrawEventCardsGA(EventCardData ecData)
    {
        ECData = ecData;
    }
}
