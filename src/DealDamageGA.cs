/*
 * Describes a damage hit by its amount, targets, caster and damage type. The constructor always
 * overwrites the Bludgeoning default. Amount, Targets and damageType stay publicly settable, while
 * Caster is fixed once it is set.
 */
using System.Collections.Generic;

public class DealDamageGA : GameAction, IHaveCaster
{
    public int Amount { get; set; }
    public List<CombatantView> Targets { get; set; }
    public CombatantView Caster { get; private set; }

    // Тип урона
    public DamageType damageType { get; set; } = DamageType.Bludgeoning;
    public DealDamageGA(int amount, List<CombatantView> targets, CombatantView caster, DamageType type)
    {
        Amount = amount;
        Targets = targets;
        Caster = caster;
        this.damageType = type;
    }
}
