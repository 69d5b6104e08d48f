/*
 * Creates a HealHealthGA from healAmount, targets and caster, but returns null instead when
 * targets is null or empty.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public class HealingEffect : Effect
{
    public int healAmount;
    
    public override GameAction GetGameAction(List<CombatantView> targets, CombatantView caster)
    {
        if (targets != null && targets.Count > 0)
        {
            return new HealHealthGA(healAmount, targets, caster);
        }
        return null;
    }
}
