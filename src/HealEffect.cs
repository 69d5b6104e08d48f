/*
 * Wraps HealAmount, targets and caster into a HealHealthGA without checking the targets.
 */
using System.Collections.Generic;

public class HealEffect : Effect
{
    public int HealAmount;
    public override GameAction GetGameAction(List<CombatantView> targets, CombatantView caster)
    {
        return new HealHealthGA(HealAmount, targets, caster);
    }
}
