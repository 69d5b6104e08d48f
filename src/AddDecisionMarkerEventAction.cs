/*
 * Event action asset that produces an AddDecisionMarkerGA for a configured key and integer value,
 * and describes it as key = value.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Data/EventActions/AddDecisionMarker")]
public class AddDecisionMarkerEventAction : EventGameAction
{
    [SerializeField] private string markerKey;
    [SerializeField] private int value = 1; // Обычно 1
    
    public override GameAction GetGameAction()
    {
        return new AddDecisionMarkerGA(markerKey, value);
    }
    
    public override string GetActionDescription()
    {
        return $"Добавить маркер: {markerKey} = {value}";
    }
}
