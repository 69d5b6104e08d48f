/*
 * Bundles a list of game actions with the combatant that caused them; the list is stored by
 * reference, not copied.
 */
using System.Collections.Generic;

public class CompositeGA : GameAction, IHaveCaster
{
    public List<GameAction> Actions { get; private set; }
    public CombatantView Caster { get; private set; }
    public CompositeGA(List<GameAction> actions, CombatantView caster)
    {
        Actions = actions;
        Caster = caster;
    }
}
