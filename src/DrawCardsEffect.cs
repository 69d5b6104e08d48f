/*
 * Produces a DrawCardsGA with the inspector-set drawAmount and ignores targets and caster.
 */
using System.Collections.Generic;
using UnityEngine;

public class DrawCardsEffect : Effect
{
    [SerializeField] private int drawAmount;

    public override GameAction GetGameAction(List<CombatantView> targets, CombatantView caster)
    {
        return new DrawCardsGA(drawAmount);
    }
}
