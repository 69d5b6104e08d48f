/// <summary>
/// A game action that names the combatant who caused it.
/// </summary>
public interface IHaveCaster
{
    CombatantView Caster { get; }
}
