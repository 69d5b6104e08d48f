/*
 * Builds a DealDamageGA with damage type None from its amount, but returns null when targets is
 * null or empty, so no action comes out of it.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public class DamageEffect : Effect
{
    [SerializeField] private int damageAmount;
    
    public override GameAction GetGameAction(List<CombatantView> targets, CombatantView caster)
    {
        if (targets != null && targets.Count > 0)
        {
            return new DealDamageGA(damageAmount, targets, caster, DamageType.None);
        }
        return null;
    }
}
