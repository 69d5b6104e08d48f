/// <summary>
/// Status effects a combatant can carry in stacks.
/// ARMOR absorbs damage; PROTECTARMOR keeps armor from falling off at turn start;
/// BURN, POISON and SICKNESS deal damage at turn start.
/// </summary>
public enum StatusEffectType
{
    ARMOR,
    PROTECTARMOR,
    BURN,
    POISON,
    SICKNESS
}
