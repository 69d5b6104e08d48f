/*
 * Event action asset that passes a string ID to ExecuteUnityEventsGA.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Data/EventActions/ExecuteUnityEvents")]
public class ExecuteUnityEventsEventAction : EventGameAction
{
    [SerializeField] private string eventID = "";
    [SerializeField] private string customDescription = "";
    
    public override GameAction GetGameAction()
    {
        return new ExecuteUnityEventsGA(eventID);
    }
    
    public override string GetActionDescription()
    {
        // Custom text wins; otherwise an empty ID produces a description noting that no ID is set,
        // and any other ID is appended to the generated text.
        if (!string.IsNullOrEmpty(customDescription))
            return customDescription;
        
        if (string.IsNullOrEmpty(eventID))
            return "Выполнить UnityEvent (ID не указан)";
        
        return "Выполнить UnityEvent: " + eventID;
    }
}
