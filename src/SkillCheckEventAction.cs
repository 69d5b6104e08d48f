/*
 * Event action asset that bundles a skill type, a difficulty and two outcome branches into a
 * SkillCheckGA. Both branches are turned into game actions up front, when GetGameAction is called,
 * rather than after the roll.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Random = UnityEngine.Random;

[CreateAssetMenu(menuName = "Data/EventActions/SkillCheck")]
public class SkillCheckEventAction : EventGameAction
{
    [SerializeField] private SkillType skillType;
    [SerializeField] private int difficulty;
    [SerializeField] private List<EventGameAction> successActions;
    [SerializeField] private List<EventGameAction> failureActions;
    
    public override GameAction GetGameAction()
    {
        List<GameAction> successGameActions = new List<GameAction>();
        List<GameAction> failureGameActions = new List<GameAction>();
        
        // Each nested action's GetGameAction runs here, so both lists must be assigned and hold no
        // null entries, unlike EventChoiceProcessor, which skips nulls. A nested action that
        // returns null adds a null entry to its branch.
        foreach (EventGameAction eventAction in successActions)
        {
            successGameActions.Add(eventAction.GetGameAction());
        }
        
        foreach (EventGameAction eventAction in failureActions)
        {
            failureGameActions.Add(eventAction.GetGameAction());
        }
        
        return new SkillCheckGA(skillType, difficulty, successGameActions, failureGameActions);
    }
    
    public override string GetActionDescription()
    {
        // The description names the skill and difficulty but not the branch contents.
        return $"Проверка {skillType} (сложность: {difficulty})";
    }
}
