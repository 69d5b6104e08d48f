/// <summary>
/// Carries an event ID string that can still be set after construction.
/// </summary>
public class ExecuteUnityEventsGA : GameAction
{
    public string EventID { get; set; }
    public ExecuteUnityEventsGA(string eventID)
    {
        EventID = eventID;
    }
}
