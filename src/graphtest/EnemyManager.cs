/*
 * Scene-wide singleton that creates Enemy objects from a prefab, keeps them in allEnemies and
 * drives the enemy turn. Spawning picks random or preset data, places each enemy with MoveToCell
 * and, in the SpawnEnemyAtCell overloads, raises the phase UI total. ProcessHunterMovement walks
 * hunters one at a time toward the player along Pathfinder paths. ProcessCombatPhase and
 * HandleCombatOnCell gather enemies sharing a cell and hand their data and objects to
 * MatchSetupSystem. An enemy destroyed without RemoveEnemy compares equal to null in Unity, and
 * the loops skip such entries.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace graphtest
{
    public class EnemyManager : Singleton<EnemyManager>
    {
        [SerializeField] private GameObject enemyPrefab;
        [SerializeField] private global::EnemyData[] enemyDatas;
        [SerializeField] private MatchSetupSystem matchSetup;
        [Header("Enemy Phase UI")]
        [SerializeField] private EnemyPhaseUIController enemyPhaseUIController;
        /// <summary>
        /// Data used by the one-argument SpawnEnemyAtCell; it starts as the first entry of
        /// enemyDatas and changes through SetEnemyType.
        /// </summary>
        private global::EnemyData nextEnemy;

        private List<Enemy> allEnemies = new List<Enemy>();
        public IReadOnlyList<Enemy> AllEnemies => allEnemies;

        private void Start()
        {
            // enemyDatas must hold at least one entry here, or the indexing throws.
            nextEnemy = enemyDatas[0];
            if (matchSetup == null)
            {
                // Scene search used when the inspector field is empty; if none is found,
                // HandleCombatWithEnemies does nothing.
                matchSetup = FindObjectOfType<MatchSetupSystem>();
                if (matchSetup != null)
                {

                    Debug.Log("Найден MatchSetupSystem автоматически");
                }
                else
                {
                    Debug.LogError("MatchSetupSystem не найден на сцене!");
                }
            }
        }


        #region Spawn Enemies

        /// <summary>
        /// Never picks the player's cell or a cell holding 4 or more enemies. A picked cell leaves
        /// the pool whether or not a spawn happened, so each cell gets at most one new enemy per
        /// call. For example, 5 enemies requested with 3 eligible cells yields at most 3 spawns.
        /// </summary>
        public void SpawnRandomEnemiesInRandomCell(int numberOfEnemies)
        {
            // Получаем все клетки
            Cell[] allCells = FindObjectsOfType<Cell>();
            List<Cell> availableCells = new List<Cell>();

            // Фильтруем клетки
            foreach (Cell cell in allCells)
            {
                // Проверяем: клетка не занята игроком И количество врагов на клетке меньше 4
                if (cell.GetEnemiesCount() < 4 &&
                    cell != Singleton<GameManager>.Instance.player.currentCell)
                {
                    availableCells.Add(cell);
                }
            }

            // Спавним врагов
            for (int i = 0; i < numberOfEnemies && availableCells.Count > 0; i++)
            {
                int randomIndex = Random.Range(0, availableCells.Count);
                Cell selectedCell = availableCells[randomIndex];

                // Дополнительная проверка (на случай, если что-то пошло не так)
                if (selectedCell.GetEnemiesCount() < 4)
                {
                    SpawnRandomEnemyAtCell(selectedCell);
                }

                availableCells.RemoveAt(randomIndex);
            }
        }
        /// <summary>
        /// Unlike the SpawnEnemyAtCell overloads, this path does not raise the phase UI's enemy
        /// total.
        /// </summary>
        private void SpawnRandomEnemyAtCell(Cell cell)
        {
            if (enemyPrefab == null || enemyDatas.Length == 0 || cell == null) return;

            // Дополнительная проверка перед созданием (на случай если нужно)
            if (!cell.CanAddEnemy())
            {
                Debug.LogWarning($"Нельзя создать врага на клетке {cell.cellId}: достигнут лимит в 4 врага");
                return;
            }

            GameObject enemyObj = Instantiate(enemyPrefab);
            Enemy enemy = enemyObj.GetComponent<Enemy>();

            // The integer Range excludes its upper bound, so any index from 0 to Length - 1 can
            // come up.
            global::EnemyData randomData = enemyDatas[Random.Range(0, enemyDatas.Length)];
            enemy.data = randomData;

            // MoveToCell registers the enemy before its first frame, so its Start finds
            // currentCell set and plays the appearance animation.
            enemy.MoveToCell(cell);
            allEnemies.Add(enemy);
        }

        public void SetEnemyType(global::EnemyData enemyData)
        {
            nextEnemy = enemyData;
        }

        public void SpawnEnemyAtCell(Cell cell)
        {
            if (enemyPrefab == null || enemyDatas.Length == 0 || !cell.CanAddEnemy()) return;

            GameObject enemyObj = Instantiate(enemyPrefab);
            Enemy enemy = enemyObj.GetComponent<Enemy>();

            enemy.data = nextEnemy;

            enemy.MoveToCell(cell);
            allEnemies.Add(enemy);

            // Увеличиваем счетчик общего количества врагов
            if (enemyPhaseUIController != null)
            {
                enemyPhaseUIController.IncrementTotalEnemies();
            }
        }

        /// <summary>
        /// Same as the overload above, but with the data passed in, leaving nextEnemy untouched.
        /// </summary>
        public void SpawnEnemyAtCell(global::EnemyData spawnEnemy, Cell cell)
        {
            if (enemyPrefab == null || enemyDatas.Length == 0 || !cell.CanAddEnemy()) return;

            GameObject enemyObj = Instantiate(enemyPrefab);
            Enemy enemy = enemyObj.GetComponent<Enemy>();

            enemy.data = spawnEnemy;

            enemy.MoveToCell(cell);
            allEnemies.Add(enemy);

            // Увеличиваем счетчик общего количества врагов
            if (enemyPhaseUIController != null)
            {
                enemyPhaseUIController.IncrementTotalEnemies();
            }
        }
        #endregion

        #region Phases

            #region движение охотников
        /// <summary>
        /// Iterates a snapshot so the list may change while the coroutine yields. Hunters move
        /// strictly one after another with a 0.2 second gap, and non-hunters are skipped and not
        /// counted as acted.
        /// </summary>
        public IEnumerator ProcessHunterMovement()
        {
            foreach (Enemy enemy in allEnemies.ToArray())
            {
                if (enemy == null) continue;
                if (enemy.data.isHunter)
                {
                    yield return StartCoroutine(MoveHunterTowardsPlayer(enemy));
                    
                    // Учет обработанного врага
                    if (enemyPhaseUIController != null)
                    {
                        enemyPhaseUIController.IncrementActedEnemies();
                    }
                    
                    yield return new WaitForSeconds(0.2f);
                }
            }
        }
        #endregion

            #region бой с врагами
        /// <summary>
        /// Only enemies standing on the player's own cell enter combat; if there are none, the
        /// coroutine ends without touching the UI.
        /// </summary>
        public IEnumerator ProcessCombatPhase()
        {
            Player player = GameManager.Instance.player;
            if (player == null) yield break;

            List<Enemy> combatEnemies = new List<Enemy>();

            foreach (Enemy enemy in allEnemies.ToArray())
            {
                if (enemy != null && enemy.currentCell == player.currentCell)
                {
                    combatEnemies.Add(enemy);
                }
            }
            if (combatEnemies.Count > 0)
            {
                yield return StartCoroutine(HandleCombatWithEnemies(combatEnemies, player.currentCell.environmentID));
            }
        }
        
        public IEnumerator HandleCombatOnCell(Cell cell)
        {
            List<Enemy> combatEnemies = GetEnemiesOnCell(cell);
            
            if (combatEnemies.Count > 0)
            {
                yield return StartCoroutine(HandleCombatWithEnemies(combatEnemies, cell.environmentID));
            }
        }
        /// <summary>
        /// path[0] is treated as the hunter's own cell, so steps start at index 1. Steps are capped
        /// by MovementSpeed and stop at the first cell that is full or whose connection forbids
        /// enemy passage, leaving the hunter where it got to. For example, a 5-cell path with speed
        /// 2 gives stepsToTake = min(4, 2) = 2.
        /// </summary>
        private IEnumerator MoveHunterTowardsPlayer(Enemy hunter)
        {
            Player player = GameManager.Instance.player;
            if (player == null || hunter == null) yield break;

            List<Cell> path = Pathfinder.FindPath(hunter.currentCell, player.currentCell, hunter.data.MovementSpeed);

            if (path != null && path.Count > 1)
            {
                int stepsToTake = Mathf.Min(path.Count - 1, hunter.data.MovementSpeed);
                for (int i = 1; i <= stepsToTake; i++)
                {
                    Cell nextCell = path[i];
                    
                    if (nextCell == null || !nextCell.CanAddEnemy())
                    {
                        break;
                    }
                    else
                    {
                        GraphConnection connection = Pathfinder.GetConnection(hunter.currentCell, nextCell);
                        if (connection == null || !connection.CanEnemyTraverse(hunter.currentCell, nextCell))
                        {
                            break;
                        }
                        else
                        {
                            // Waiting on the nested coroutine and then on IsMoving means the next
                            // step starts only after the hunter is registered in nextCell, so the
                            // next connection lookup uses the updated currentCell.
                            yield return StartCoroutine(hunter.SmoothMoveToCell(nextCell));

                            while (hunter.IsMoving)
                            {
                                yield return null;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The Enemy objects and their data go to SetupBattle as two lists in the same order.
        /// Without matchSetup, it waits one frame and ends.
        /// </summary>
        private IEnumerator HandleCombatWithEnemies(List<Enemy> enemies, int environmentId)
        {
            if (matchSetup == null)
            {
                yield return null;
                yield break;
            }
            List<global::EnemyData> enemyDatas = new List<global::EnemyData>();
            
            List<Enemy> enemiesToRemove = new List<Enemy>(enemies);
            foreach (Enemy enemy in enemiesToRemove)
            {
                enemyDatas.Add(enemy.data);
            }
            
            matchSetup.SetupBattle(enemyDatas, enemiesToRemove, environmentId);
            // Скрываем UI во время боя
            if (enemyPhaseUIController != null)
            {
                // The coroutine returns right after setting up the battle; it does not wait for
                // the battle to end.
                enemyPhaseUIController.HideEnemyCountUI();
            }
        }
        #endregion

        #endregion

        #region Manage Enemies

        /// <summary>
        /// The UI total is decremented even when the enemy was not in the list.
        /// </summary>
        public void RemoveEnemy(Enemy enemy)
        {
            allEnemies.Remove(enemy);
            
            // Уменьшаем счетчик общего количества врагов
            if (enemyPhaseUIController != null)
            {
                enemyPhaseUIController.DecrementTotalEnemies();
            }
        }

        /// <summary>
        /// Linear scan that returns a new list; passing null returns the enemies that have no cell.
        /// </summary>
        public List<Enemy> GetEnemiesOnCell(Cell cell)
        {
            List<Enemy> enemiesOnCell = new List<Enemy>();
            foreach (Enemy enemy in allEnemies)
            {
                if (enemy != null && enemy.currentCell == cell)
                {
                    enemiesOnCell.Add(enemy);
                }
            }
            return enemiesOnCell;
        }

        #endregion

    }
}
