/*
 * Records which status effect to add, how many stacks and which combatants receive it; the
 * constructor sets all three once, and the targets list is kept by reference, not copied.
 */
using System.Collections.Generic;

public class AddStatusEffectGA : GameAction
{
    public StatusEffectType StatusEffectType { get; private set; }
    public int StackCount { get; private set; }
    public List<CombatantView> Targets { get; private set; }
    public AddStatusEffectGA(StatusEffectType statusEffectType, int stackCount, List<CombatantView> targets)
    {
        this.StatusEffectType = statusEffectType;
        this.StackCount = stackCount;
        this.Targets = targets;
    }
}
