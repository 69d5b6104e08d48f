/*
 * Targets one enemy picked uniformly at random. The integer Random.Range excludes its maximum, so
 * the index runs from 0 to Count - 1. There must be at least one enemy, because index 0 is out of
 * range on an empty list.
 */
using System.Collections.Generic;
using UnityEngine;

public class RandomEnemiesTM : TargetMode
{
    public override List<CombatantView> GetTargets()
    {
        var enemy = EnemySystem.Instance.Enemies[Random.Range(0, EnemySystem.Instance.Enemies.Count)];
        var list = new List<CombatantView>();
        list.Add(enemy);
        return list;
    }
}
