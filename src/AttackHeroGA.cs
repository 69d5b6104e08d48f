/*
 * Describes an enemy attack on the hero with its damage and type; the constructor copies the
 * attacker into Caster so IHaveCaster consumers see it, and it always replaces the Bludgeoning
 * default.
 */
using UnityEngine;

public class AttackHeroGA : GameAction, IHaveCaster
{
    public EnemyView Attacker { get; private set; }
    public int Damage { get; private set; }
    public CombatantView Caster { get; private set; }
    public DamageType damageType { get; private set; } = DamageType.Bludgeoning;
    public AttackHeroGA(EnemyView attacker, int damage, DamageType type)
    {
        this.Attacker = attacker;
        this.Damage = damage;
        Caster = Attacker;
        this.damageType = type;
    }
}
