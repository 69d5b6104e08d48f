/*
 * Event action asset that adjusts movement points by a signed amount through
 * ChangeMovementPointsGA and describes the change.
 */
using UnityEngine;
using UnityEngine.Localization;

[CreateAssetMenu(menuName = "Data/EventActions/ChangeMovementPoints")]
public class ChangeMovementPointsEventAction : EventGameAction
{
    [SerializeField] private int pointsChange;
    [SerializeField] private bool showMessage = true;
    [SerializeField] private string customMessage = "";
    
    public override GameAction GetGameAction()
    {
        return new ChangeMovementPointsGA(pointsChange);
    }
    
    public override string GetActionDescription()
    {
        // A non-empty customMessage replaces the generated text; otherwise the sign of
        // pointsChange picks gain, loss or no-change wording, with losses shown as a positive
        // number, e.g. -2 shows 2.
        if (!string.IsNullOrEmpty(customMessage))
            return customMessage;
            
        if (pointsChange > 0)
            return $"Восстановить {pointsChange} очк(о/ов) действий";
        else if (pointsChange < 0)
            return $"Потерять {Mathf.Abs(pointsChange)} очк(о/ов) действий";
        else
            return "Без изменения очков действий";
    }
}
