/*
 * Carries a skill type, a difficulty and two outcome lists; the event card system rolls dice for
 * the hero's skill and queues one list, success meaning the total meets or exceeds the difficulty.
 */
using System.Collections.Generic;

/// <summary>
/// Проверка навыка против сложности с условным выполнением действий
/// </summary>
public class SkillCheckGA : GameAction
{
    public SkillType SkillType { get; private set; }
    public int Difficulty { get; private set; }
    /// <summary>
    /// May be null, in which case the chosen outcome queues nothing.
    /// </summary>
    public List<GameAction> SuccessActions { get; private set; }
    public List<GameAction> FailureActions { get; private set; }

    public SkillCheckGA(SkillType skillType, int difficulty, List<GameAction> successActions, List<GameAction> failureActions)
    {
        SkillType = skillType;
        Difficulty = difficulty;
        SuccessActions = successActions;
        FailureActions = failureActions;
    }
}
