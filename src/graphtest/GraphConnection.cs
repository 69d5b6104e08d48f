using System;

namespace graphtest
{
    /// <summary>
    /// One edge of the board between cellA and cellB, set up in GraphManager's inspector list.
    /// </summary>
    [Serializable]
    public class GraphConnection
    {
        public Cell cellA;
        public Cell cellB;
        public ConnectionType connectionType = ConnectionType.Bidirectional;
        /// <summary>Keys spent at once to open a Locked connection.</summary>
        public int requiredKeys = 1;

        [NonSerialized] private bool isOpened = false;

        /// <summary>
        /// A Locked connection is locked until it is opened; no other kind is ever locked.
        /// </summary>
        public bool isLocked
        {
            get { return connectionType == ConnectionType.Locked && !isOpened; }
            set { isOpened = !value; }
        }

        /// <summary>
        /// The cell at the other end from cell, or null when cell is not on this connection.
        /// </summary>
        public Cell GetOtherCell(Cell cell)
        {
            if (cell == cellA) return cellB;
            if (cell == cellB) return cellA;
            return null;
        }

        /// <summary>
        /// Whether the player may step from one end to the other: a locked connection is closed
        /// both ways, the one-way kinds only lead from their first cell to their second.
        /// </summary>
        public bool CanTraverse(Cell from, Cell to)
        {
            switch (connectionType)
            {
                case ConnectionType.Locked:
                    return !isLocked;
                case ConnectionType.AtoB:
                case ConnectionType.AtoB_BecomesBidirectional:
                    return from == cellA && to == cellB;
                case ConnectionType.BtoA:
                case ConnectionType.BtoA_BecomesBidirectional:
                    return from == cellB && to == cellA;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Enemies follow the player's rules but never open a passage: a *_BecomesBidirectional
        /// connection is closed to them until the player's crossing has made it two-way.
        /// </summary>
        public bool CanEnemyTraverse(Cell from, Cell to)
        {
            if (connectionType == ConnectionType.AtoB_BecomesBidirectional ||
                connectionType == ConnectionType.BtoA_BecomesBidirectional)
            {
                return false;
            }
            return CanTraverse(from, to);
        }

        /// <summary>
        /// Opens the connection for good: it becomes two-way and unlocked.
        /// </summary>
        public void Unlock()
        {
            isLocked = false;
            connectionType = ConnectionType.Bidirectional;
        }
    }
}
