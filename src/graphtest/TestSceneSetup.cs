/*
 * On scene start, looks up the GraphManager and the first Player found, returning early if either
 * is missing, then fetches the graph connections of the player's current cell.
 */
using UnityEngine;

namespace graphtest
{
    public class TestSceneSetup : MonoBehaviour
    {
        private void Start()
        {
            if (GraphManager.Instance == null)
            {
                return;
            }

            Player player = FindObjectOfType<Player>();
            if (player == null)
            {
                return;
            }
            var connections = GraphManager.Instance.GetConnectionsForCell(player.currentCell);
            foreach (var connection in connections)
            {
            }
        }
    }
}
