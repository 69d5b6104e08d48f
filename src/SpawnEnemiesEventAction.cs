/*
 * Event action asset that resolves configured cell IDs to graph cells and builds an enemy spawn
 * action. In DifferentCellsGroups mode it passes enemy groups to GroupedSpawnEnemiesGA; in every
 * other mode it passes a flat enemy list to SpawnEnemiesGA. A helper can instead give each group
 * its own cell, either the group's specificCellID or a random remaining target cell, and pass
 * those placements to SpawnEnemiesGA. EnemySpawnGroup holds the per-group settings.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Data/EventActions/SpawnEnemies")]
public class SpawnEnemiesEventAction : EventGameAction
{
    [Header("Spawn Configuration")]
    [SerializeField] private SpawnMode spawnMode;
    
    [Header("Target Cells")]
    [SerializeField] private List<int> cellIDs = new List<int>(); 
    
    [Space(10)]
    [Header("OPTION 1: Старый формат (отдельные враги)")]
    [SerializeField] private List<EnemyData> enemiesToSpawn;
    
    [Space(10)]
    [Header("OPTION 2: Новый формат (группы врагов)")]
    [SerializeField] private List<EnemySpawnGroup> enemyGroupsToSpawn;
    
    [Header("Spawn Settings")]
    [Tooltip("Если true, группы с specificCellID будут спавниться в указанных клетках")]
    [SerializeField] private bool useSpecificCellIDs = true;
    
    public override GameAction GetGameAction()
    {
        var graphManager = graphtest.GraphManager.Instance;
        // Without a GraphManager instance no ID can be resolved, so the method logs an error and
        // returns null, leaving the caller with no action.
        if (graphManager == null)
        {
            Debug.LogError("GraphManager not found!");
            return null;
        }
        
        List<graphtest.Cell> targetCells = new List<graphtest.Cell>();
        // Resolution keeps the order of cellIDs; e.g. IDs 4, 99 and 7 with no cell 99 give two
        // cells, 4 and then 7.
        foreach (int cellId in cellIDs)
        {
            graphtest.Cell cell = graphManager.GetCellById(cellId);
            if (cell != null)
            {
                targetCells.Add(cell);
            }
        }
        
        if (spawnMode == SpawnMode.DifferentCellsGroups)
        {
            if (enemyGroupsToSpawn == null || enemyGroupsToSpawn.Count == 0)
            {
                Debug.LogError("No enemy groups specified for DifferentCellsGroups mode!");
                return null;
            }
            
            // At least one resolved cell is required per group; e.g. 3 groups with only 2 resolved
            // cells logs an error and returns null.
            if (targetCells.Count < enemyGroupsToSpawn.Count)
            {
                Debug.LogError($"Not enough cells ({targetCells.Count}) for {enemyGroupsToSpawn.Count} groups!");
                return null;
            }
            
            return new GroupedSpawnEnemiesGA(enemyGroupsToSpawn, targetCells);
        }
        else
        {
            // Non-group modes use only enemiesToSpawn; enemyGroupsToSpawn is not read on this
            // path.
            if (enemiesToSpawn == null || enemiesToSpawn.Count == 0)
            {
                Debug.LogError("No enemies specified for spawning!");
                return null;
            }
            
            // Для других режимов используем старый метод
            return new SpawnEnemiesGA(enemiesToSpawn, spawnMode, targetCells, null);
        }
    }
    
    private GameAction CreateGameActionForGroups(List<graphtest.Cell> targetCells, graphtest.GraphManager graphManager)
    {
        // availableCells is a copy, so cells can be removed as they are taken while targetCells
        // stays whole for SpawnEnemiesGA.
        List<graphtest.Cell> availableCells = new List<graphtest.Cell>(targetCells);
        // Keys are EnemyData assets, so if the same asset appears in two groups, the later group's
        // cell overwrites the earlier entry while allEnemies still lists that asset twice.
        Dictionary<EnemyData, graphtest.Cell> groupPlacements = new Dictionary<EnemyData, graphtest.Cell>();
        List<EnemyData> allEnemies = new List<EnemyData>();
        
        var assignedCells = new List<graphtest.Cell>();
        
        for (int groupIndex = 0; groupIndex < enemyGroupsToSpawn.Count; groupIndex++)
        {
            var group = enemyGroupsToSpawn[groupIndex];
            // Empty groups are skipped and take no cell.
            if (group.enemies.Count == 0) continue;
            
            graphtest.Cell targetCell = null;
            
            // A specific cell can be any cell in the graph, not only one from cellIDs; if the ID
            // does not resolve, the group falls back to a random cell below.
            if (useSpecificCellIDs && group.specificCellID >= 0)
            {
                targetCell = graphManager.GetCellById(group.specificCellID);
                if (targetCell != null)
                {
                    // Randomly drawn cells are recorded too, so a group naming a cell already
                    // taken, whether named earlier or drawn at random, aborts the whole build with
                    // null.
                    if (assignedCells.Contains(targetCell))
                    {
                        Debug.LogError($"Cell {group.specificCellID} is already assigned to another group! Each group must have unique cell.");
                        return null; // Прерываем выполнение
                    }
                    assignedCells.Add(targetCell);
                    availableCells.Remove(targetCell);
                }
            }
            
            if (targetCell == null)
            {
                // Running out of cells aborts with null; the message counts this group and the
                // later ones, e.g. 4 groups failing at index 2 reports 2 more cells.
                if (availableCells.Count == 0)
                {
                    Debug.LogError($"No available cells for group {groupIndex} (requires {enemyGroupsToSpawn.Count - groupIndex} more unique cells)");
                    return null;
                }
                
                // The integer overload of Random.Range excludes the upper bound, so every index in
                // the list can be picked.
                int randomIndex = Random.Range(0, availableCells.Count);
                targetCell = availableCells[randomIndex];
                assignedCells.Add(targetCell);
                availableCells.RemoveAt(randomIndex);
            }
            
            foreach (var enemy in group.enemies)
            {
                allEnemies.Add(enemy);
                groupPlacements[enemy] = targetCell;
            }
            
            Debug.Log($"Group {groupIndex} assigned to cell {targetCell.cellId} with {group.enemies.Count} enemies");
        }
        
        // allEnemies keeps group order, and the dictionary supplies each enemy's assigned cell.
        return new SpawnEnemiesGA(allEnemies, spawnMode, targetCells, groupPlacements);
    }
    
    public override string GetActionDescription()
    {
        // Group mode totals the enemies across all groups; e.g. groups of 2 and 3 with 4 IDs
        // report 5 enemies in 2 groups in 4 cells. The cell figure counts configured IDs, not
        // resolved cells.
        if (spawnMode == SpawnMode.DifferentCellsGroups && enemyGroupsToSpawn != null && enemyGroupsToSpawn.Count > 0)
        {
            int totalEnemies = 0;
            foreach (var group in enemyGroupsToSpawn)
            {
                totalEnemies += group.enemies.Count;
            }
            return $"Появление {totalEnemies} врагов в {enemyGroupsToSpawn.Count} группах в {cellIDs.Count} клетках";
        }
        else if (enemiesToSpawn != null && enemiesToSpawn.Count > 0)
        {
            return $"Появление {enemiesToSpawn.Count} врагов в {cellIDs.Count} клетках (режим: {spawnMode})";
        }
        return "Появление врагов (конфигурация не задана)";
    }
}

/// <summary>
/// Serializable, so Unity shows and saves each group inline in the spawn asset's inspector list.
/// </summary>
[System.Serializable]
public class EnemySpawnGroup
{
    [Tooltip("Минимальное расстояние от игрока (в клетках)")]
    public int minDistanceFromPlayer = 0;
    [Tooltip("Приоритет при выборе клетки")]
    public int spawnPriority = 0;
    [Tooltip("Список врагов в этой группе")]
    public List<EnemyData> enemies = new List<EnemyData>();
    [Tooltip("Конкретная клетка для этой группы (если >= 0)")]
    public int specificCellID = -1;
}
