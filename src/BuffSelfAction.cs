/*
 * Enemy action asset that buffs the acting enemy itself. It collects status effects into a list
 * and returns nothing, a single action, or a composite, while its description lists the configured
 * armor and strength bonuses after a localized prefix.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Localization;

[CreateAssetMenu(menuName = "Data/Enemy/Actions/Buff Self")]
public class BuffSelfAction : EnemyAction
{
    [SerializeField] private int armorAmount;
    [SerializeField] private int strengthAmount;
    [SerializeField] private LocalizedString armorLocString;
    [SerializeField] private LocalizedString strengthLocString;
    [SerializeField] private LocalizedString adjustmentLocString;

    public override GameAction GetGameAction(EnemyView enemy, CombatantView hero, List<EnemyView> allEnemies)
    {
        // Collecting into a list lets a single bonus be returned directly and several be wrapped
        // in one CompositeGA together with the enemy.
        List<GameAction> actions = new List<GameAction>();

        if (armorAmount > 0)
        {
            actions.Add(new AddStatusEffectGA(StatusEffectType.ARMOR, armorAmount, new List<CombatantView> { enemy }));
        }

        if (actions.Count > 1)
        {
            return new CompositeGA(actions, enemy);
        }
        else if (actions.Count == 1)
        {
            return actions[0];
        }

        // With no positive bonus the result is null, so callers must handle a null action.
        return null;
    }

    public override string GetActionDescription()
    {
        // Only amounts above zero are listed; e.g. armor 3 and strength 0 gives the prefix, then
        // the armor label and 3. If both are zero, only the prefix and a trailing space remain.
        List<string> bonuses = new List<string>();

        if (armorAmount > 0)
        {
            bonuses.Add($"{armorLocString.GetLocalizedString()} {armorAmount}");
        }
        if (strengthAmount > 0)
        {
            bonuses.Add($"{strengthLocString.GetLocalizedString()} {strengthAmount}");
        }

        return $"{adjustmentLocString.GetLocalizedString()} {string.Join(", ", bonuses)}";
    }
}
