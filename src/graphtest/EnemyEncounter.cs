/*
 * Holds an enemy power value; TriggerCombat only logs it.
 */
using UnityEngine;

namespace graphtest
{
    public class EnemyEncounter : MonoBehaviour
    {
        public int enemyPower = 2; // Сила этого врага

        public void TriggerCombat()
        {
            Debug.Log($"Начался бой с врагом силой {enemyPower}");
        }
    }
}
