/*
 * Turns its inspector-set damage amount and damage type into a DealDamageGA for the given targets
 * and caster, even when targets is null or empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class DealDamageEffect : Effect
{
    [SerializeField] private int damageAmount;
    public override GameAction GetGameAction(List<CombatantView> targets, CombatantView caster)
    {
        return new DealDamageGA(damageAmount, targets, caster, damageType);
    }

    // Тип урона зелья
    [SerializeField] private DamageType damageType = DamageType.Bludgeoning;
}
