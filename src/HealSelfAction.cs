/*
 * Enemy action asset that heals the acting enemy by a fixed amount through HealHealthGA.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Localization;

[CreateAssetMenu(menuName = "Data/Enemy/Actions/Heal Self")]
public class HealSelfAction : EnemyAction
{
    [SerializeField] private int healAmount;
    [SerializeField] private LocalizedString healLocString;

    public override GameAction GetGameAction(EnemyView enemy, CombatantView hero, List<EnemyView> allEnemies)
    {
        // The target list holds only the acting enemy, which is also passed separately as
        // HealHealthGA's third argument.
        List<CombatantView> targets = new List<CombatantView> { enemy };

        return new HealHealthGA(healAmount, targets, enemy);
    }

    public override string GetActionDescription()
    {
        // The description is the localized heal label followed by the amount, e.g. the label and
        // then 5.
        return $"{healLocString.GetLocalizedString()} {healAmount}"; 
    }
}
