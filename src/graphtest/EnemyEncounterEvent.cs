/*
 * Cell event that, while active, logs the encounter, stops the player's movement at once and runs
 * a coroutine. The coroutine deactivates the event, marks it triggered, and removes this component
 * one frame later. enemyPower appears only in the log.
 */
using System.Collections;
using UnityEngine;

namespace graphtest
{
    public class EnemyEncounterEvent : CellEvent
    {
        public int enemyPower = 1;
        public bool isActive = true; 

        public void TriggerEnemyEncounter()
        {
            if (!isActive) return;

            Debug.Log($"Начался бой с врагом! Сила врага: {enemyPower}");

            // Останавливаем движение игрока
            PlayerMovement playerMovement = Singleton<GameManager>.Instance.player.GetComponent<PlayerMovement>();
            if (playerMovement != null)
            {
                playerMovement.StopMovementImmediately();
            }

            // Запускаем автоматический бой
            StartCoroutine(AutoCombat());
        }

        private IEnumerator AutoCombat()
        {
            isActive = false;

            Debug.Log("Враг побежден!"); 
            
            // Помечаем, что событие завершено
            hasBeenTriggered = true;

            // Ждем перед уничтожением
            yield return null;

            // Destroying this component leaves the GameObject it sits on in place.
            Destroy(this);
        }

        public override void TriggerEvent()
        {
            TriggerEnemyEncounter();
        }
    }
}
