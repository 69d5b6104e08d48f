/// <summary>
/// How a spawn event places its enemies on the map cells.
/// </summary>
public enum SpawnMode
{
    /// <summary>Every enemy goes into one random free target cell.</summary>
    SingleCellAllEnemies,
    /// <summary>Enemies are spread over the free target cells, one cell each while cells last.</summary>
    DifferentCells,
    /// <summary>Enemies follow a per-enemy cell map, or spawn in groups with their own cells.</summary>
    DifferentCellsGroups
}
