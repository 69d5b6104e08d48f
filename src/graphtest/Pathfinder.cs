using System.Collections.Generic;
using UnityEngine;

namespace graphtest
{
    /// <summary>
    /// Paths over GraphManager's connections, one step per connection, for the player and for
    /// hunting enemies.
    /// </summary>
    public static class Pathfinder
    {
        /// <summary>
        /// Shortest path from from to to over connections the player may cross (breadth-first, so
        /// ties go to the connection listed first). The list starts with from. A path longer than
        /// maxSteps is cut after maxSteps steps and so ends short of to. Null when to cannot be
        /// reached at all.
        /// </summary>
        public static List<Cell> FindPath(Cell from, Cell to, int maxSteps)
        {
            if (from == null || to == null) return null;

            Dictionary<Cell, Cell> cameFrom = new Dictionary<Cell, Cell>();
            Queue<Cell> frontier = new Queue<Cell>();
            cameFrom[from] = null;
            frontier.Enqueue(from);

            while (frontier.Count > 0)
            {
                Cell current = frontier.Dequeue();
                if (current == to) break;

                foreach (GraphConnection connection in GraphManager.Instance.GetConnectionsForCell(current))
                {
                    Cell next = connection.GetOtherCell(current);
                    if (next == null || cameFrom.ContainsKey(next) || !connection.CanTraverse(current, next))
                        continue;

                    cameFrom[next] = current;
                    frontier.Enqueue(next);
                }
            }

            if (!cameFrom.ContainsKey(to)) return null;

            List<Cell> path = new List<Cell>();
            for (Cell cell = to; cell != null; cell = cameFrom[cell])
            {
                path.Add(cell);
            }
            path.Reverse();

            // Example: a 6-cell path with 3 steps to spend keeps 4 cells, the start and 3 steps.
            int cellsInReach = Mathf.Max(0, maxSteps) + 1;
            if (path.Count > cellsInReach)
            {
                path.RemoveRange(cellsInReach, path.Count - cellsInReach);
            }
            return path;
        }

        /// <summary>
        /// The first connection joining a and b, in either direction; null if they are not
        /// neighbours.
        /// </summary>
        public static GraphConnection GetConnection(Cell a, Cell b)
        {
            foreach (GraphConnection connection in GraphManager.Instance.GetConnectionsForCell(a))
            {
                if (connection.GetOtherCell(a) == b)
                {
                    return connection;
                }
            }
            return null;
        }
    }
}
