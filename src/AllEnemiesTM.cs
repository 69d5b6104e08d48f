/*
 * Targets every current enemy, returned as a new list copied from EnemySystem's enemy collection.
 */
using System.Collections.Generic;

    public class AllEnemiesTM : TargetMode
    {
        public override List<CombatantView> GetTargets()
        {
            return new List<CombatantView>(EnemySystem.Instance.Enemies);
        }
    }
