using System.Collections.Generic;
using UnityEngine;

namespace graphtest
{
    /// <summary>
    /// The board's graph. Cells are the Cell objects in the scene, known by cellId; the edges are
    /// the connections a designer lists in the inspector, each naming its two cells. Also gives
    /// cells the material of their type and draws every connection as a line.
    /// </summary>
    public class GraphManager : Singleton<GraphManager>
    {
        [SerializeField] private List<GraphConnection> connections = new List<GraphConnection>();

        [Header("Cell Materials")]
        [SerializeField] private Material emptyMaterial;
        [SerializeField] private Material eventMaterial;
        [SerializeField] private Material enemyMaterial;
        [SerializeField] private Material treasureMaterial;

        [Header("Connection Lines")]
        [SerializeField] private Material openConnectionMaterial;
        [SerializeField] private Material oneWayConnectionMaterial;
        [SerializeField] private Material lockedConnectionMaterial;
        [SerializeField] private float lineWidth = 0.1f;
        [SerializeField] private float lineHeight = 0.05f;

        private Dictionary<GraphConnection, LineRenderer> connectionLines = new Dictionary<GraphConnection, LineRenderer>();

        private void Start()
        {
            foreach (GraphConnection connection in connections)
            {
                CreateConnectionLine(connection);
            }
        }

        /// <summary>
        /// The scene's cell with this cellId, or null if there is none.
        /// </summary>
        public Cell GetCellById(int cellId)
        {
            foreach (Cell cell in FindObjectsOfType<Cell>())
            {
                if (cell.cellId == cellId)
                {
                    return cell;
                }
            }
            return null;
        }

        /// <summary>
        /// Every connection with cell at either end, in inspector order.
        /// </summary>
        public List<GraphConnection> GetConnectionsForCell(Cell cell)
        {
            List<GraphConnection> result = new List<GraphConnection>();
            foreach (GraphConnection connection in connections)
            {
                if (connection.cellA == cell || connection.cellB == cell)
                {
                    result.Add(connection);
                }
            }
            return result;
        }

        /// <summary>
        /// Gives the cell's renderer the material of its current type; a type without a material
        /// keeps the one it has.
        /// </summary>
        public void ApplyMaterialToCell(Cell cell)
        {
            Renderer cellRenderer = cell.GetComponent<Renderer>();
            if (cellRenderer == null) return;

            Material material = null;
            switch (cell.type)
            {
                case Cell.CellType.Empty:
                    material = emptyMaterial;
                    break;
                case Cell.CellType.Event:
                    material = eventMaterial;
                    break;
                case Cell.CellType.Enemy:
                    material = enemyMaterial;
                    break;
                case Cell.CellType.Treasure:
                    material = treasureMaterial;
                    break;
            }

            if (material != null)
            {
                cellRenderer.material = material;
            }
        }

        /// <summary>
        /// Redraws the connection's line for its current kind, after it was unlocked or opened.
        /// </summary>
        public void UpdateConnectionVisualization(GraphConnection connection)
        {
            if (!connectionLines.TryGetValue(connection, out LineRenderer line)) return;

            Material material = GetConnectionMaterial(connection);
            if (material != null)
            {
                line.material = material;
            }
        }

        /// <summary>
        /// Logs every connection with its kind and lock, and warns about one with a missing cell.
        /// </summary>
        public void DebugCheckAllConnections()
        {
            Debug.Log($"GraphManager: {connections.Count} connections");
            foreach (GraphConnection connection in connections)
            {
                if (connection.cellA == null || connection.cellB == null)
                {
                    Debug.LogWarning("GraphManager: a connection is missing a cell");
                    continue;
                }

                Debug.Log($"Connection {connection.cellA.cellId} - {connection.cellB.cellId}: {connection.connectionType}, " +
                          $"locked: {connection.isLocked}, required keys: {connection.requiredKeys}");
            }
        }

        /// <summary>
        /// The line runs just above the cells, as a child of this object, from the cell a one-way
        /// connection is entered at, so a one-way material points the way it may be crossed.
        /// </summary>
        private void CreateConnectionLine(GraphConnection connection)
        {
            if (connection.cellA == null || connection.cellB == null) return;

            GameObject lineObject = new GameObject($"Connection {connection.cellA.cellId}-{connection.cellB.cellId}");
            lineObject.transform.SetParent(transform, false);

            bool fromB = connection.connectionType == ConnectionType.BtoA ||
                         connection.connectionType == ConnectionType.BtoA_BecomesBidirectional;
            Cell start = fromB ? connection.cellB : connection.cellA;
            Cell end = connection.GetOtherCell(start);

            LineRenderer line = lineObject.AddComponent<LineRenderer>();
            line.positionCount = 2;
            line.SetPosition(0, start.transform.position + Vector3.up * lineHeight);
            line.SetPosition(1, end.transform.position + Vector3.up * lineHeight);
            line.widthMultiplier = lineWidth;

            connectionLines[connection] = line;
            UpdateConnectionVisualization(connection);
        }

        private Material GetConnectionMaterial(GraphConnection connection)
        {
            if (connection.isLocked)
            {
                return lockedConnectionMaterial;
            }

            switch (connection.connectionType)
            {
                case ConnectionType.AtoB:
                case ConnectionType.BtoA:
                case ConnectionType.AtoB_BecomesBidirectional:
                case ConnectionType.BtoA_BecomesBidirectional:
                    return oneWayConnectionMaterial;
                default:
                    return openConnectionMaterial;
            }
        }
    }
}
