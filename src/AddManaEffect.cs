/*
 * Produces an AddManaGA holding the inspector-set ManaAmount and ignores both targets and caster.
 */
using System.Collections.Generic;
using UnityEngine;

public class AddManaEffect : Effect
{
    [SerializeField] private int ManaAmount;

    public override GameAction GetGameAction(List<CombatantView> targets, CombatantView caster)
    {
        return new AddManaGA(ManaAmount);
    }
}
