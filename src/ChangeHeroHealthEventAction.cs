/*
 * Event action asset that changes hero health by a signed amount, with a lethal flag passed
 * through to ChangeHeroHealthGA.
 */
using UnityEngine;
using UnityEngine.Localization;

[CreateAssetMenu(menuName = "Data/EventActions/ChangeHeroHealth")]
public class ChangeHeroHealthEventAction : EventGameAction
{
    [SerializeField] private int healthChange;
    [SerializeField] private bool isLethal;
    
    public override GameAction GetGameAction()
    {
        return new ChangeHeroHealthGA(healthChange, isLethal);
    }
    
    public override string GetActionDescription()
    {
        // Only positive values are labelled healing; zero and negatives count as damage, and the
        // magnitude is shown, e.g. -4 shows 4 HP.
        string action = healthChange > 0 ? "Лечение" : "Урон";
        return $"{action}: {Mathf.Abs(healthChange)} HP; Lethal: {isLethal}";
    }
}
