/*
 * Produces a ChangeMovementPointsGA from movementAmount and ignores targets and caster; negative
 * amounts are passed through unchanged.
 */
using System.Collections.Generic;

[System.Serializable]
public class MovementEffect : Effect
{
    public int movementAmount;

    public override GameAction GetGameAction(List<CombatantView> targets, CombatantView caster)
    {
        return new ChangeMovementPointsGA(movementAmount);
    }
}
