/*
 * Holds the enemies, target cells, spawn mode and an optional enemy-to-cell map that the event
 * card system's spawn performer reads.
 */
using System.Collections.Generic;

/// <summary>
/// Game action for spawning enemies on map cells
/// </summary>
public class SpawnEnemiesGA : GameAction
{
    public List<EnemyData> EnemiesToSpawn { get; private set; }
    public List<graphtest.Cell> TargetCells { get; private set; }
    public SpawnMode SpawnMode { get; private set; }
    
    /// <summary>
    /// Read only in DifferentCellsGroups mode, where a non-empty map takes priority over
    /// TargetCells.
    /// </summary>
    public Dictionary<EnemyData, graphtest.Cell> enemyToCellMap = null;
    
    public SpawnEnemiesGA(List<EnemyData> enemiesToSpawn, SpawnMode spawnMode, List<graphtest.Cell> targetCells = null, Dictionary<EnemyData, graphtest.Cell> enemyToCellMap = null)
    {
        EnemiesToSpawn = enemiesToSpawn;
        SpawnMode = spawnMode;
        // May be null; the single-cell and different-cells modes then log an error and spawn
        // nothing.
        TargetCells = targetCells;
        this.enemyToCellMap = enemyToCellMap;
    }
}
