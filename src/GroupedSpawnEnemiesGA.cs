using System.Collections.Generic;

/// <summary>
/// Game action for spawning multiple enemy groups in different cells
/// Each group gets placed in a separate cell
/// </summary>
public class GroupedSpawnEnemiesGA : GameAction
{
    /// <summary>
    /// Each group is meant for its own cell, so the target cells should be at least as many as the
    /// groups.
    /// </summary>
    public List<EnemySpawnGroup> EnemyGroups { get; private set; }
    public List<graphtest.Cell> TargetCells { get; private set; }
    
    public GroupedSpawnEnemiesGA(List<EnemySpawnGroup> enemyGroups, List<graphtest.Cell> targetCells)
    {
        EnemyGroups = enemyGroups;
        TargetCells = targetCells;
    }
}
