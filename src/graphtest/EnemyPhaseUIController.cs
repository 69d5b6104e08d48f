using TMPro;
using UnityEngine;

namespace graphtest
{
    /// <summary>
    /// The enemy-phase counter "acted/total". The total follows the map enemies EnemyManager
    /// spawns and removes; the acted count restarts each enemy phase and rises as each hunter
    /// finishes its move.
    /// </summary>
    public class EnemyPhaseUIController : MonoBehaviour
    {
        [SerializeField] private GameObject enemyCountPanel;
        [SerializeField] private TMP_Text enemyCountText;

        private int totalEnemies = 0;
        private int actedEnemies = 0;

        public void ResetActedEnemies()
        {
            actedEnemies = 0;
            UpdateEnemyCountText();
        }

        public void ShowEnemyCountUI()
        {
            UpdateEnemyCountText();
            enemyCountPanel.SetActive(true);
        }

        public void HideEnemyCountUI()
        {
            enemyCountPanel.SetActive(false);
        }

        public void IncrementTotalEnemies()
        {
            totalEnemies++;
            UpdateEnemyCountText();
        }

        /// <summary>
        /// Never below zero, since EnemyManager.RemoveEnemy decrements even for an unlisted enemy.
        /// </summary>
        public void DecrementTotalEnemies()
        {
            totalEnemies = Mathf.Max(0, totalEnemies - 1);
            UpdateEnemyCountText();
        }

        public void IncrementActedEnemies()
        {
            actedEnemies++;
            UpdateEnemyCountText();
        }

        private void UpdateEnemyCountText()
        {
            enemyCountText.text = $"{actedEnemies}/{totalEnemies}";
        }
    }
}
