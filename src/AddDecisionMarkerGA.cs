/// <summary>
/// Carries a marker key and the amount to add to it, which defaults to 1.
/// </summary>
public class AddDecisionMarkerGA : GameAction
{
    public string MarkerKey { get; private set; }
    public int Value { get; private set; }

    public AddDecisionMarkerGA(string markerKey, int value = 1)
    {
        MarkerKey = markerKey;
        Value = value;
    }
}
