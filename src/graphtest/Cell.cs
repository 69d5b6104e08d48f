using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;

namespace graphtest
{
	/// <summary>
	/// Board cell holding up to four enemies at fixed spots; position 0 is used only by a lone
	/// enemy when the player is absent, otherwise enemies take spots 1 and up.
	/// </summary>
	public class Cell : MonoBehaviour
	{
		public int cellId;
		public CellType type = CellType.Empty;
		public UnityEvent onPlayerEnter;
		public int environmentID = 0;

		public enum CellType
		{
			Empty,
			Event,
			Enemy,
			Treasure
		}

		public enum Direction
		{
			North,
			NorthEast,
			East,
			SouthEast,
			South,
			SouthWest,
			West,
			NorthWest,
			None
		}

		public Direction spawnDirection = Direction.North;

		// Визуальные настройки отображения направления
		[Space(10)]
		[Header("Debug")]
		[SerializeField] private bool showDirectionInEditor = true;
		[SerializeField] private Color directionColor = Color.white;
		[SerializeField] private float arrowLength = 0.3f;
		[SerializeField] private float arrowHeadSize = 1f;
		public GameObject targetSprite;
		public Transform[] positions;

		// Массив для отслеживания занятых позиций
		private bool[] occupiedPositions;

		[SerializeField] private bool hasTreasure = false;
		[SerializeField] private bool hasEvent = false;
		[SerializeField] private UnityEvent UnlockEvent;

		public bool hasPendingEventForThisCell = false;
		public bool needUnlockSound = false;
		public bool isPlayerOnCell = false;



		// Список врагов на клетке
		[Space(10)]
		[SerializeField] private List<Enemy> enemiesOnCell = new List<Enemy>();

		// Позиции врагов на клетке
		private Dictionary<Enemy, int> enemyPositions = new Dictionary<Enemy, int>();

		private CellEvent cellEvent;

		/// <summary>
		/// The inspector-listener check in SetupCellEvents must run before the unlock listener is
		/// added here, so the key pickup or event listener is wired first.
		/// </summary>
		private void Start()
		{
			cellEvent = GetComponent<CellEvent>();
			SetupCellEvents();

			// Применяем материал из GraphManager
			if (GraphManager.Instance != null)
			{
				GraphManager.Instance.ApplyMaterialToCell(this);
			}

			// Регистрируем обработчик для разблокировки соединений
			onPlayerEnter.AddListener(UnlockAllConnectionsOnThisCell);

			// Инициализируем массив занятых позиций
			if (positions != null)
			{
				// Sized from positions at Start; ReassignAllPositions indexes it by the same
				// indices, so positions must not change length after Start.
				occupiedPositions = new bool[positions.Length];
				for (int i = 0; i < occupiedPositions.Length; i++)
				{
					occupiedPositions[i] = false;
				}
			}
		}



		/// <summary>
		/// The button is shown only while the player stands here and the event agrees, so a stale
		/// coroutine after the player leaves hides it instead.
		/// </summary>
		public void UpdateReplayButton()
		{
			if (cellEvent == null)
				return;

			if (isPlayerOnCell && cellEvent.ShouldShowReplayButton())
			{
				cellEvent.ShowReplayButton();
			}
			else
			{
				cellEvent.HideReplayButton();
			}
		}

		public void TriggerCellEvents()
		{
			Debug.Log($"TriggerCellEvents на клетке {cellId}. Враги: {HasEnemies()}, тип: {type}");

			// Устанавливаем флаг, что игрок на клетке
			isPlayerOnCell = true;

			// Разблокируем все соединения при входе на клетку
			UnlockAllConnectionsOnThisCell();

			// Если есть событие, скрываем кнопку повтора
			if (cellEvent != null)
			{
				cellEvent.HideReplayButton();
			}

			// An event or treasure cell guarded by enemies is parked with GameManager and released
			// later through TriggerCellEventsImmediately(true) after the fight.
			if ((type == CellType.Event || type == CellType.Treasure) && HasEnemies())
			{
				Debug.Log($"Откладываем событие на клетке {cellId} до победы в бою");
				GameManager.Instance.SetPendingEventCell(this);
				hasPendingEventForThisCell = true;
				return;
			}

			Debug.Log($"Запускаем события сразу на клетке {cellId}");
			TriggerCellEventsImmediately(false);
		}






		/// <summary>
		/// forceTrigger skips the auto-trigger check, so a deferred event fires even if it was
		/// already triggered once.
		/// </summary>
		public void TriggerCellEventsImmediately(bool forceTrigger = false)
		{
			Debug.Log($"TriggerCellEventsImmediately на клетке {cellId}, forceTrigger: {forceTrigger}");

			hasPendingEventForThisCell = false;

			// Проверяем, нет ли активного события из EventStateManager
			if (forceTrigger && EventStateManager.Instance != null && EventStateManager.Instance.IsEventActive)
			{
				Debug.LogWarning($"ПРЕДУПРЕЖДЕНИЕ: Попытка запустить отложенное событие на клетке {cellId}, " +
								$"но EventStateManager уже активен. Принудительный сброс.");
				// A still-active event would make the deferred one overlap it, so it is ended
				// first.
				EventStateManager.Instance.EndEvent(); // Принудительно сбрасываем
			}

			if (forceTrigger)
			{
				Debug.Log($"Принудительно запускаем ВСЕ события на клетке {cellId} после боя");
				onPlayerEnter?.Invoke();

				if (type == CellType.Event || type == CellType.Treasure)
				{
					StartCoroutine(MarkEventAsCompleted());
				}
				return;
			}

			if (cellEvent != null)
			{
				if (cellEvent.ShouldAutoTrigger())
				{
					Debug.Log($"Автоматически запускаем событие на клетке {cellId}");
					onPlayerEnter?.Invoke();

					if (type == CellType.Event || type == CellType.Treasure)
					{
						StartCoroutine(MarkEventAsCompleted());
					}
				}
				else
				{
					// An already-triggered event does not re-run on entry; the player gets the
					// paid replay button instead.
					StartCoroutine(ShowReplayButtonAfterDelay());
				}
			}
			else
			{
				onPlayerEnter?.Invoke();

				if (type == CellType.Event || type == CellType.Treasure)
				{
					StartCoroutine(MarkEventAsCompleted());
				}
			}
		}





		private IEnumerator ShowReplayButtonAfterDelay()
		{
			yield return new WaitForSeconds(0.5f);

			// Используем UpdateReplayButton вместо прямого показа
			UpdateReplayButton();
		}

		// Метод для изменения типа клетки на событие
		public void ChangeTypeToEvent()
		{
			type = CellType.Event;
			hasEvent = true;

			// Обновляем отображение
			if (GraphManager.Instance != null)
			{
				GraphManager.Instance.ApplyMaterialToCell(this);
			}

			// Настраиваем обработчики событий
			SetupCellEvents();
		}

		/// <summary>
		/// The 0.1 s wait lets the listeners invoked in the same frame finish before the cell type
		/// is cleared.
		/// </summary>
		private IEnumerator MarkEventAsCompleted()
		{
			yield return new WaitForSeconds(0.1f);

			// Если событие одноразовое, меняем тип клетки
			if (cellEvent != null && cellEvent.IsOneTimeEvent())
			{
				type = CellType.Empty;
				if (GraphManager.Instance != null)
				{
					GraphManager.Instance.ApplyMaterialToCell(this);
				}
				Debug.Log($"Событие на клетке {cellId} завершено, клетка стала пустой");
			}

			// Если событие многоразовое и игрок на клетке, обновляем кнопку
			if (cellEvent != null && !cellEvent.IsOneTimeEvent() && isPlayerOnCell)
			{
				yield return new WaitForSeconds(0.5f);
				UpdateReplayButton();
			}
		}

		private void SetupCellEvents()
		{
			// Если уже есть события, настроенные через инспектор, используем их
			if (onPlayerEnter.GetPersistentEventCount() > 0)
			{
				return;
			}

			// Иначе создаем события автоматически в зависимости от типа клетки
			if (type == CellType.Treasure || hasTreasure)
			{
				KeyPickupEvent keyPickup = gameObject.GetComponent<KeyPickupEvent>();
				// The listener is added only together with a new component, so repeated calls such
				// as ChangeTypeToEvent do not register it twice.
				if (keyPickup == null)
				{
					keyPickup = gameObject.AddComponent<KeyPickupEvent>();
					onPlayerEnter.AddListener(keyPickup.TriggerKeyPickup);
				}
			}

			if (type == CellType.Event || hasEvent)
			{
				CellEvent existingEvent = gameObject.GetComponent<CellEvent>();
				if (existingEvent == null)
				{
					CustomEvent customEvent = gameObject.AddComponent<CustomEvent>();
					// Auto-created events are one-time, so the cell becomes Empty after they run.
					customEvent.SetOneTime(true);
					onPlayerEnter.AddListener(customEvent.TriggerEvent);
					cellEvent = customEvent;
				}
				else
				{
					// Removed first, so calling SetupCellEvents again still invokes it once per entry.
					onPlayerEnter.RemoveListener(existingEvent.TriggerEvent);
					onPlayerEnter.AddListener(existingEvent.TriggerEvent);
				}
			}
		}

		// Освобождение позиции при удалении врага из клетки
		private void FreeEnemyPosition(Enemy enemy)
		{
			if (enemyPositions.ContainsKey(enemy))
			{
				int oldPositionIndex = enemyPositions[enemy];
				if (oldPositionIndex >= 0 && oldPositionIndex < occupiedPositions.Length)
				{
					occupiedPositions[oldPositionIndex] = false;
				}
				enemyPositions.Remove(enemy);
			}
		}

		// Метод для добавления врага в клетку
		public void AddEnemy(Enemy enemy)
		{
			if (!enemiesOnCell.Contains(enemy))
			{
				// Проверяем, есть ли место
				if (enemiesOnCell.Count >= 4) // Максимум 4 врага
				{
					return;
				}

				enemiesOnCell.Add(enemy);

				// Перераспределяем позиции ВСЕХ врагов
				ReassignAllPositions();

				// Сразу обновляем позицию для нового врага
				if (!enemy.IsMoving && enemyPositions.ContainsKey(enemy))
				{
					int positionIndex = enemyPositions[enemy];
					if (positionIndex < positions.Length && positions[positionIndex] != null)
					{
						enemy.transform.position = positions[positionIndex].position;
					}
				}
			}
		}

		// Метод для удаления врага из клетки
		public void RemoveEnemy(Enemy enemy)
		{
			if (enemiesOnCell.Contains(enemy))
			{
				// Освобождаем позицию перед удалением
				FreeEnemyPosition(enemy);

				enemiesOnCell.Remove(enemy);

				// Перераспределяем позиции ВСЕХ оставшихся врагов
				ReassignAllPositions();
			}
		}

		// Метод для полного перераспределения позиций
		private void ReassignAllPositions()
		{
			if (positions == null || positions.Length == 0)
			{
				return;
			}

			// Очищаем все занятые позиции
			for (int i = 0; i < occupiedPositions.Length; i++)
			{
				occupiedPositions[i] = false;
			}
			enemyPositions.Clear();

			// Проверяем, есть ли на клетке игрок
			bool playerInCell = isPlayerOnCell;
			int enemiesCount = enemiesOnCell.Count;

			if (enemiesCount == 0)
			{
				// Нет врагов - распределять нечего
				return;
			}

			// Создаем копию списка для сортировки
			List<Enemy> sortedEnemies = new List<Enemy>(enemiesOnCell);

			// Если только один враг и нет игрока - даем ему позицию 0
			if (enemiesCount == 1 && !playerInCell)
			{
				Enemy onlyEnemy = sortedEnemies[0];
				enemyPositions[onlyEnemy] = 0;
				occupiedPositions[0] = true;

				if (!onlyEnemy.IsMoving)
				{
					onlyEnemy.transform.DOMove(positions[0].position, 0.3f)
							 .SetEase(Ease.OutQuad);
				}
				return;
			}

			// Если есть игрок или несколько врагов - нужна сложная логика
			// Сначала назначаем позиции врагам, которые уже находятся на своих позициях
			List<Enemy> enemiesInPlace = new List<Enemy>();
			List<Enemy> enemiesToMove = new List<Enemy>();

			// Проходим по всем врагам
			foreach (Enemy enemy in sortedEnemies)
			{
				Vector3 currentPos = enemy.transform.position;
				bool placed = false;

				// Проверяем, находится ли враг на какой-то позиции (кроме позиции 0)
				for (int j = 1; j < positions.Length; j++)
				{
					if (positions[j] != null &&
						Vector3.Distance(currentPos, positions[j].position) < 0.1f &&
						!occupiedPositions[j])
					{
						// Враг уже на своей позиции, резервируем её
						enemyPositions[enemy] = j;
						occupiedPositions[j] = true;
						enemiesInPlace.Add(enemy);
						placed = true;
						break;
					}
				}

				if (!placed)
				{
					// Враг не на позиции, добавляем в список для перемещения
					enemiesToMove.Add(enemy);
				}
			}

			// Назначаем позиции врагам, которые нужно переместить
			int currentPosition = 1; // Начинаем с позиции 1, позиция 0 зарезервирована для игрока

			foreach (Enemy enemy in enemiesToMove)
			{
				// Ищем свободную позицию
				int foundPosition = FindFreePosition(currentPosition);

				if (foundPosition == -1)
				{
					// Если не нашли свободную, ищем с начала
					foundPosition = FindFreePosition(1);
				}

				// With more enemies than usable spots, the extra enemies get no assignment and
				// GetPositionForEnemy returns the cell centre for them.
				if (foundPosition != -1)
				{
					enemyPositions[enemy] = foundPosition;
					occupiedPositions[foundPosition] = true;

					if (!enemy.IsMoving)
					{
						enemy.transform.DOMove(positions[foundPosition].position, 0.3f)
								 .SetEase(Ease.OutQuad);
					}

					// Следующая позиция для поиска
					currentPosition = foundPosition + 1;
				}
			}
		}

		// Вспомогательный метод для поиска свободной позиции
		private int FindFreePosition(int startIndex = 1)
		{
			// Ищем со startIndex до конца
			for (int i = startIndex; i < positions.Length; i++)
			{
				if (!occupiedPositions[i] && positions[i] != null)
				{
					return i;
				}
			}

			// Если не нашли, ищем с начала (кроме позиции 0, она для игрока)
			for (int i = 1; i < startIndex; i++)
			{
				if (!occupiedPositions[i] && positions[i] != null)
				{
					return i;
				}
			}

			return -1; // Нет свободных позиций
		}


		// ОСНОВНОЙ метод для получения позиции врага
		public Vector3 GetPositionForEnemy(Enemy enemy)
		{
			if (enemy == null || positions == null || positions.Length == 0)
			{
				return transform.position;
			}

			// Если враг уже имеет назначенную позицию, возвращаем её
			if (enemyPositions.ContainsKey(enemy))
			{
				int positionIndex = enemyPositions[enemy];
				if (positionIndex < positions.Length && positions[positionIndex] != null)
				{
					return positions[positionIndex].position;
				}
			}

			// Если нет позиции (что не должно происходить), возвращаем центр клетки
			return transform.position;
		}

		// ОСНОВНОЙ метод для получения позиции при входе на клетку
		public Vector3 GetTargetPositionForNewEnemy()
		{
			// Если позиции не заданы
			if (positions == null || positions.Length == 0)
			{
				return transform.position;
			}

			// Проверяем, есть ли на клетке игрок
			bool playerInCell = isPlayerOnCell;
			int enemiesCount = enemiesOnCell.Count;

			// Если клетка пустая и нет игрока - занимаем позицию 0
			if (enemiesCount == 0 && !playerInCell)
			{
				if (positions[0] != null)
				{
					return positions[0].position;
				}
			}
			else
			{
				// Если есть другие персонажи - ищем свободную позицию начиная с 1
				for (int i = 1; i < positions.Length; i++)
				{
					if (!occupiedPositions[i] && positions[i] != null)
					{
						return positions[i].position;
					}
				}
			}

			// Если нет свободной позиции, возвращаем центр без изменений позиций
			return transform.position;
		}

		// Метод для получения точки, к которой должен двигаться враг
		public Vector3 GetMovementTargetForEnemy(Enemy enemy)
		{
			if (positions == null || positions.Length == 0)
			{
				return transform.position;
			}

			bool playerInCell = isPlayerOnCell;
			int enemiesCount = enemiesOnCell.Count;

			// Если враг уже на клетке и имеет назначенную позицию, возвращаем её
			if (enemiesOnCell.Contains(enemy) && enemyPositions.ContainsKey(enemy))
			{
				int positionIndex = enemyPositions[enemy];
				if (positionIndex < positions.Length && positions[positionIndex] != null)
				{
					return positions[positionIndex].position;
				}
			}

			// Если клетка пустая и нет игрока - позиция 0
			if (enemiesCount == 0 && !playerInCell)
			{
				if (positions[0] != null)
				{
					return positions[0].position;
				}
				return transform.position;
			}

			// Иначе ищем свободную позицию начиная с 1
			for (int i = 1; i < positions.Length; i++)
			{
				if (!occupiedPositions[i] && positions[i] != null)
				{
					return positions[i].position;
				}
			}

			return transform.position;
		}

		public void OnPlayerEnter()
		{
			isPlayerOnCell = true;
			ReassignAllPositions();
		}

		public void OnPlayerExit()
		{
			isPlayerOnCell = false;

			// Скрываем кнопку повтора при выходе с клетки
			if (cellEvent != null)
			{
				cellEvent.HideReplayButton();
			}

			ReassignAllPositions();
		}

		// Метод для получения позиции любого персонажа
		public Vector3 GetPositionForCharacter(MonoBehaviour character)
		{
			// Если это игрок
			if (character is Player)
			{
				return transform.position;
			}

			// Если это враг
			Enemy enemy = character as Enemy;
			if (enemy != null)
			{
				return GetPositionForEnemy(enemy);
			}

			// По умолчанию возвращаем центр
			return transform.position;
		}


		// Проверка, можно ли добавить еще одного врага
		public bool CanAddEnemy()
		{
			return enemiesOnCell.Count < 4; // Максимум 4 врага на клетке
		}

		// Получение количества врагов на клетке
		public int GetEnemiesCount()
		{
			return enemiesOnCell.Count;
		}

		// Проверка, есть ли на клетке враги
		public bool HasEnemies()
		{
			return enemiesOnCell.Count > 0;
		}

		// Методы для управления состоянием клетки
		public void SetHasTreasure(bool hasTreasure)
		{
			this.hasTreasure = hasTreasure;
			if (hasTreasure && !HasEnemies())
			{
				type = CellType.Treasure;
			}
		}

		public void SetHasEvent(bool hasEvent)
		{
			this.hasEvent = hasEvent;
			if (hasEvent && !HasEnemies())
			{
				type = CellType.Event;
			}
		}




		/// <summary>
		/// Runs both directly from TriggerCellEvents and as an onPlayerEnter listener; the isLocked
		/// check stops the second run from charging keys again.
		/// </summary>
		public void UnlockAllConnectionsOnThisCell()
		{
			Player player = GameManager.Instance.player;
			ResourcesSystem resourceSystem = ResourcesSystem.Instance;

			if (resourceSystem == null || resourceSystem.Keys <= 0)
				return;

			// Candidates are collected first and checked again before paying, because each unlock
			// lowers Keys and can make a later connection unaffordable.
			List<GraphConnection> connectionsForCell = GraphManager.Instance.GetConnectionsForCell(this);
			List<GraphConnection> unlockedConnections = new List<GraphConnection>();

			foreach (GraphConnection connection in connectionsForCell)
			{

				// Проверяем, что это locked соединение, оно заблокировано и у игрока достаточно ключей
				if (connection.connectionType == ConnectionType.Locked &&
					connection.isLocked &&
					resourceSystem.Keys >= connection.requiredKeys)
				{
					unlockedConnections.Add(connection);
				}
			}


			// Затем выполняем разблокировку и удаление ключей
			foreach (GraphConnection connection in unlockedConnections)
			{
				// Дополнительная проверка перед разблокировкой
				if (connection.connectionType == ConnectionType.Locked &&
					connection.isLocked &&
					resourceSystem.Keys >= connection.requiredKeys)
				{
					// Разблокируем соединение
					connection.isLocked = false;
					// An unlocked link becomes two-way whatever direction it had before locking.
					connection.connectionType = ConnectionType.Bidirectional;

					// Удаляем ключи ОДИН РАЗ за соединение
					resourceSystem.RemoveKeys(connection.requiredKeys);

					// Запускаем событие при разблокировке
					UnlockEvent?.Invoke();
					needUnlockSound = true;

					// Обновляем визуализацию
					GraphManager.Instance.UpdateConnectionVisualization(connection);
				}
			}



			// The sound plays once per call, however many links were opened.
			if (needUnlockSound)
			{
				SoundSystem.Instance.UnlockDoorSound();
				needUnlockSound = false;
			}
		}




		// Метод для получения смещенной позиции при нескольких персонажах
		public Vector3 GetDistributedPosition(int index, int totalCharacters)
		{
			if (totalCharacters <= 1)
			{
				return transform.position; // Один персонаж - центр
			}

			// Радиус смещения (можно настроить)
			float radius = 0.3f;

			// Равномерное распределение по кругу
			float angle = index * (360f / totalCharacters) * Mathf.Deg2Rad;
			Vector3 offset = new Vector3(
				Mathf.Cos(angle) * radius,
				0f,
				Mathf.Sin(angle) * radius
			);

			return transform.position + offset;
		}

		private void OnValidate()
		{
		}

		// Метод для визуализации направления в редакторе
		private void OnDrawGizmosSelected()
		{
			if (!showDirectionInEditor)
				return;

			// Цвет линии направления
			Gizmos.color = directionColor;

			Vector3 cellPosition = transform.position;

			// Получаем ПРОТИВОПОЛОЖНОЕ направление для стрелки
			Vector3 arrowDirection = GetOppositeDirectionVector(spawnDirection);

// Начальная точка (чуть дальше от клетки в противоположном направлении)
			Vector3 startPoint = cellPosition + arrowDirection * (arrowLength * 1.5f);

// Конечная точка (у клетки, указывая на неё)
			Vector3 endPoint = cellPosition - arrowDirection * 0.2f;

// Рисуем линию
			Gizmos.DrawLine(startPoint, endPoint);

			// Рисуем наконечник стрелки
			DrawArrowHead(startPoint, endPoint);
		}

		private Vector3 GetOppositeDirectionVector(Direction direction)
		{
			switch (direction)
			{
				case Direction.North: return -Vector3.forward;
				case Direction.NorthEast: return -(Vector3.forward + Vector3.right).normalized;
				case Direction.East: return -Vector3.right;
				case Direction.SouthEast: return -(Vector3.back + Vector3.right).normalized;
				case Direction.South: return -Vector3.back;
				case Direction.SouthWest: return -(Vector3.back + Vector3.left).normalized;
				case Direction.West: return -Vector3.left;
				case Direction.NorthWest: return -(Vector3.forward + Vector3.left).normalized;
				default: return -Vector3.forward;
			}
		}

		private void DrawArrowHead(Vector3 start, Vector3 end)
		{
			Vector3 direction = (end - start).normalized;

			// Horizontal perpendicular in the XZ plane; the arrow head lies flat on the board.
			Vector3 right = new Vector3(-direction.z, 0, direction.x);

			// Линия 1: от конечной точки к левой задней точке
			Vector3 point1 = end;
			// The base lies back along the line, so the tip sits at end and points along it.
			Vector3 point2 = end - direction * arrowHeadSize + right * arrowHeadSize * 0.5f;
			Gizmos.DrawLine(point1, point2);

			// Линия 2: от конечной точки к правой задней точке
			Vector3 point3 = end;
			Vector3 point4 = end - direction * arrowHeadSize - right * arrowHeadSize * 0.5f;
			Gizmos.DrawLine(point3, point4);

			// Линия 3: соединяем две задние точки (образуется треугольник)
			Gizmos.DrawLine(point2, point4);
		}
	}
}
