/*
 * Turns mouse clicks on cells into animated, step-by-step movement of the player along a path from
 * Pathfinder, limited by the player's current movement points. Update does nothing until
 * Initialize is called. After that, each frame it either clears the preview because an event,
 * story card, deck view or reward window is open, or, on the player's turn while idle, handles
 * clicks and redraws the preview line to the hovered cell. A click starts FollowPathSmoothly,
 * which walks cell by cell, spending movementCost per step, firing cell enter and event hooks, and
 * running combat on enemy cells. It stops early on events or when points run out.
 * StopMovementImmediately and SetMovementBlocked cancel a walk in progress.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace graphtest
{
    /// <summary>
    /// Управляет перемещением игрока по игровому полю
    /// </summary>
    public class PlayerMovement : MonoBehaviour
    {
        /// <summary>Ссылка на компонент игрока</summary>
        private Player player;
        /// <summary>Линия для отображения маршрута движения</summary>
        [SerializeField] private LineRenderer pathRenderer;
        /// <summary>Количество очков движения, требуемых для перемещения на одну клетку</summary>
        public int movementCost = 1; 
        /// <summary>Флаг активного движения игрока</summary>
        private bool isMoving = false;
        /// <summary>Статическое свойство состояния движения</summary>
        public static bool IsMoving { get; private set; }
        /// <summary>Текущая корутина перемещения</summary>
        private Coroutine currentMovementCoroutine;
        /// <summary>Флаг инициализации компонента</summary>
        private bool isInitialized = false;
        /// <summary>Длительность анимации поворота фигуры</summary>
        [SerializeField] private float rotationDuration = 0.3f;
        /// <summary>Тип ease-эффекта для анимации поворота</summary>
        [SerializeField] private Ease rotationEase = Ease.OutBack;
        /// <summary>Флаг использования прямого направления для поворота</summary>
        [SerializeField] private bool useForwardDirection = true;
        /// <summary>Угол дополнительного поворота фигуры по оси Y</summary>
        [Header("MovementRotation")]
        [SerializeField] private float angleOffset = 0f;

        /// <summary>
        /// Инициализация компонента при запуске
        /// </summary>
        private void Start()
        {
            // The Player component is expected on the same GameObject; the other methods use it
            // directly.
            player = GetComponent<Player>();

            if (pathRenderer != null)
            {
                // Zero positions hide the preview line until a path is first drawn.
                pathRenderer.positionCount = 0;
            }
        }

        /// <summary>
        /// Инициализация системы перемещения игрока
        /// </summary>
        public void Initialize()
        {
            // Until this is called, Update returns at once, so no input, preview or IsMoving sync
            // happens.
            isInitialized = true;
        }

        /// <summary>
        /// Основной метод обновления, обрабатывающий ввод и предварительный просмотр пути
        /// </summary>
        private void Update()
        {
            if (!isInitialized) return;
            // The static IsMoving mirrors this instance's flag once per frame, so other code
            // reading it can see a value up to one frame old.
            IsMoving = isMoving;

            bool isDeckViewActive = player.deckViewUI != null && player.deckViewUI.IsDeckViewActive();
            bool isRewardActive = player.rewardUI != null && player.rewardUI.IsRewardActive();

            // Open overlays and menus (the pause menu sets IsInMenus) take precedence over turn
            // and input: the preview is cleared every frame while any of them is shown.
            if ((Singleton<EventStateManager>.Instance != null && (Singleton<EventStateManager>.Instance.IsEventActive || Singleton<EventStateManager>.Instance.IsInMenus)) ||
            (Singleton<StoryManager>.Instance != null && Singleton<StoryManager>.Instance.IsShowingCard()) ||
            isDeckViewActive ||
            isRewardActive)
            {
                ClearPathPreview();
                return;
            }

            // Outside the player's turn, or while a walk runs, clicks and preview are ignored, so
            // a second click cannot start a parallel walk coroutine.
            if (!Singleton<GameManager>.Instance.isPlayerTurn || isMoving)
            {
                return;
            }

            // GetMouseButtonDown is true only on the frame the left button goes down, so holding
            // it does not re-issue moves.
            if (Input.GetMouseButtonDown(0))
            {
                HandleCellClick();
            }

            UpdatePathPreview();
        }

        /// <summary>
        /// Обрабатывает клик по клетке для перемещения игрока
        /// </summary>
        private void HandleCellClick()
        {
            if (Singleton<EventStateManager>.Instance != null && Singleton<EventStateManager>.Instance.IsEventActive)
            {
                return;
            }

            // Only the first collider hit counts, and it must carry a Cell, so any other collider
            // in front of a cell swallows the click.
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;

            if (Physics.Raycast(ray, out hit))
            {
                Cell clickedCell = hit.collider.GetComponent<Cell>();
                if (clickedCell != null)
                {
                    MoveToCell(clickedCell);
                }
            }
        }

        /// <summary>
        /// Инициирует перемещение игрока на указанную клетку
        /// </summary>
        /// <param name="targetCell">Целевая клетка для перемещения</param>
        private void MoveToCell(Cell targetCell)
        {
            bool isDeckViewActive = player.deckViewUI != null && player.deckViewUI.IsDeckViewActive();
            bool isRewardActive = player.rewardUI != null && player.rewardUI.IsRewardActive();

            if (isDeckViewActive || isRewardActive)
            {
                return;
            }

            if (Singleton<EventStateManager>.Instance != null && Singleton<EventStateManager>.Instance.IsEventActive)
            {
                return;
            }

            // The walk skips path[0] and needs more than one cell, so a one-cell path, such as one
            // to the cell the player already stands on, starts nothing.
            List<Cell> path = Pathfinder.FindPath(player.currentCell, targetCell, player.currentMovementPoints);

            if (path != null && path.Count > 1)
            {
                // Killing tweens on the transform stops any leftover move tween before the new
                // walk begins.
                transform.DOKill();
                currentMovementCoroutine = StartCoroutine(FollowPathSmoothly(path));
            }
        }

        /// <summary>
        /// Корутина для плавного перемещения по заданному пути
        /// </summary>
        /// <param name="path">Список клеток для движения</param>
        private IEnumerator FollowPathSmoothly(List<Cell> path)
        {
            isMoving = true;

            // The starting cell gets OnPlayerExit once, before the first step; later cells get
            // OnPlayerEnter as they are reached.
            Cell previousCell = player.currentCell;

            if (previousCell != null)
            {
                previousCell.OnPlayerExit();
            }

            for (int i = 1; i < path.Count; i++)
            {
                // Checked before every step, so an event or story card that starts mid-walk ends
                // the walk before the next move.
                if ((Singleton<EventStateManager>.Instance != null && Singleton<EventStateManager>.Instance.IsEventActive) ||
                    (Singleton<StoryManager>.Instance != null && Singleton<StoryManager>.Instance.IsShowingCard()))
                {
                    Debug.Log("Движение прервано из-за начала события");
                    break;
                }

                Cell nextCell = path[i];
                // currentCell is advanced after every step, so this looks up the edge from the
                // cell just reached to the next one.
                GraphConnection connection = Pathfinder.GetConnection(player.currentCell, nextCell);

                if (connection != null)
                {
                    // An edge that cannot be crossed in this direction ends the walk where the
                    // player stands, with no points spent on it.
                    if (!connection.CanTraverse(player.currentCell, nextCell))
                    {
                        break;
                    }

                    // Runs before the move tween, so a one-way edge that becomes two-way is
                    // unlocked and redrawn as the player starts across it.
                    HandleConnectionPassage(connection, player.currentCell, nextCell);
                }

                RotateFigureTowards(nextCell.transform.position);
                if (player.playerAS != null)
                {
                    // Random.Range with int arguments excludes the upper bound, so any step clip
                    // from index 0 to Count-1 can be picked.
                    player.playerAS.PlayOneShot(player.heroData.Steps[Random.Range(0, player.heroData.Steps.Count)]);
                }
                Vector3 targetPosition = nextCell.transform.position;
                // WaitForCompletion pauses the coroutine until this step's tween ends; SetLink
                // ties the tween to this GameObject so it is killed if the object is destroyed.
                yield return transform.DOMove(targetPosition, player.movementDuration).SetEase(Ease.OutQuad).SetLink(gameObject).WaitForCompletion();

                // Cell and points change only after the animation. With movementCost 2 and 3
                // points, the first step leaves 1 and the second clamps to 0, which ends the walk
                // below.
                player.currentCell = nextCell;
                player.ConsumeMovementPoints(movementCost);
                nextCell.OnPlayerEnter();

                if (nextCell.HasEnemies())
                {
                    // Combat runs to the end before the cell's events fire, and the walk stops on
                    // that cell even if points remain.
                    yield return StartCoroutine(Singleton<EnemyManager>.Instance.HandleCombatOnCell(nextCell));
                    nextCell.TriggerCellEvents();
                    break;
                }

                nextCell.TriggerCellEvents();

                // The cell's own events may have opened an event or story card, so this is checked
                // again after them, along with points being used up.
                if ((Singleton<EventStateManager>.Instance != null && Singleton<EventStateManager>.Instance.IsEventActive) ||
                    (Singleton<StoryManager>.Instance != null && Singleton<StoryManager>.Instance.IsShowingCard()) ||
                    !isMoving || 
                    player.currentMovementPoints <= 0)
                {
                    break;
                }
            }

            // Reached after every break as well as at the path's end, so the flag, handle and
            // preview reset however the walk finishes.
            isMoving = false;
            currentMovementCoroutine = null;
            ClearPathPreview();
        }

        /// <summary>
        /// Поворачивает фигуру игрока в сторону целевой позиции
        /// </summary>
        /// <param name="targetPosition">Целевая позиция для поворота</param>
        private void RotateFigureTowards(Vector3 targetPosition)
        {
            if (player == null || player.PlayerFigure == null) return;

            Transform figureTransform = player.PlayerFigure.transform;

            // The direction is flattened to the horizontal plane, so the figure only turns about
            // Y. A target straight above or below gives zero, and the turn is skipped.
            Vector3 direction = targetPosition - transform.position;
            direction.y = 0;

            if (direction == Vector3.zero) return;

            direction.Normalize();

            // The look vector runs from the figure to a point one unit past the root in the move
            // direction, so a figure offset from the root still turns toward where the root is
            // heading.
            Quaternion lookRotation = Quaternion.LookRotation(transform.position + direction - figureTransform.position, Vector3.up);

            if (!useForwardDirection)
            {
                // With the flag off, the facing is turned 180 degrees, and angleOffset is added on
                // top. For example, angleOffset 90 with the flag off gives 270 extra degrees about
                // Y.
                lookRotation *= Quaternion.Euler(0, 180, 0);
            }

            lookRotation *= Quaternion.Euler(0, angleOffset, 0);

            // DOLocalRotate works in the parent's space, so the world rotation is converted first;
            // the figure Player.Initialize instantiates is parented under the player.
            Quaternion localRotation = Quaternion.Inverse(figureTransform.parent.rotation) * lookRotation;

            // Killing the previous rotation tween keeps successive turns from fighting, and
            // RotateMode.Fast takes the shortest way round.
            figureTransform.DOKill();
            figureTransform.DOLocalRotate(localRotation.eulerAngles, rotationDuration, RotateMode.Fast).SetEase(rotationEase).SetLink(figureTransform.gameObject);
        }

        /// <summary>
        /// Обрабатывает логику прохода через соединение (одностороннее/двухстороннее)
        /// </summary>
        /// <param name="connection">Соединение для обработки</param>
        /// <param name="from">Клетка начала перехода</param>
        /// <param name="to">Клетка окончания перехода</param>
        private void HandleConnectionPassage(GraphConnection connection, Cell from, Cell to)
        {
            if (connection == null) return;

            // Only the two becomes-bidirectional types change when crossed: they are unlocked and
            // redrawn, and all other types pass through untouched.
            if (connection.connectionType == ConnectionType.AtoB_BecomesBidirectional ||
                connection.connectionType == ConnectionType.BtoA_BecomesBidirectional)
            {
                connection.Unlock();
                if (GraphManager.Instance != null)
                {
                    GraphManager.Instance.UpdateConnectionVisualization(connection);
                }
            }
        }

        /// <summary>
        /// Немедленно останавливает текущее движение игрока
        /// </summary>
        public void StopMovementImmediately()
        {
            // Stopping the coroutine from outside skips its own end-of-walk reset, so this method
            // clears isMoving, the handle and the preview itself. A step cut mid-tween leaves the
            // player between cells with currentCell still the previous cell.
            if (currentMovementCoroutine != null)
            {
                StopCoroutine(currentMovementCoroutine);
            }

            transform.DOKill();

            if (player != null && player.PlayerFigure != null)
            {
                player.PlayerFigure.transform.DOKill();
            }

            isMoving = false;
            currentMovementCoroutine = null;

            ClearPathPreview();
        }

        /// <summary>
        /// Блокирует или разблокирует возможность движения
        /// </summary>
        /// <param name="blocked">True для блокировки, False для разблокировки</param>
        public void SetMovementBlocked(bool blocked)
        {
            // Only blocking during a walk has an effect here; false, or true while idle, changes
            // nothing, and Player's own movement block flag is not touched.
            if (blocked && isMoving)
            {
                StopMovementImmediately();
            }
        }

        /// <summary>
        /// Обновляет предварительный просмотр пути до корсора мыши
        /// </summary>
        private void UpdatePathPreview()
        {
            if (Singleton<EventStateManager>.Instance != null && Singleton<EventStateManager>.Instance.IsEventActive)
            {
                ClearPathPreview();
                return;
            }

            if (pathRenderer == null || isMoving) return;

            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;

            if (Physics.Raycast(ray, out hit))
            {
                Cell hoveredCell = hit.collider.GetComponent<Cell>();
                if (hoveredCell != null)
                {
                    // The same arguments as in MoveToCell, so the drawn line matches the path a
                    // click on this cell would follow.
                    List<Cell> path = Pathfinder.FindPath(player.currentCell, hoveredCell, player.currentMovementPoints);
                    if (path != null)
                    {
                        DrawPathPreview(path);
                    }
                    else
                    {
                        ClearPathPreview();
                    }
                }
                else
                {
                    ClearPathPreview();
                }
            }
            else
            {
                ClearPathPreview();
            }
        }

        /// <summary>
        /// Отображает пути движения игрока
        /// </summary>
        /// <param name="path">Путь для отображения</param>
        private void DrawPathPreview(List<Cell> path)
        {
            pathRenderer.positionCount = path.Count;
            for (int i = 0; i < path.Count; i++)
            {
                // Raised 0.1 units so the line draws just above the cell surfaces.
                pathRenderer.SetPosition(i, path[i].transform.position + Vector3.up * 0.1f);
            }
            // Only the destination cell's marker is shown; the previous one is hidden when the
            // hovered destination changes.
            GameObject newTargetSprite = path[path.Count - 1].targetSprite;
            if (_targetSprite != null && _targetSprite != newTargetSprite)
            {
                _targetSprite.SetActive(false);
            }
            _targetSprite = newTargetSprite;
            _targetSprite.SetActive(true);
        }

        /// <summary>Целевой спрайт которая отображается в клетке на которую игрок переместится</summary>
        GameObject _targetSprite;

        /// <summary>
        /// Очищает предварительный просмотр пути движения
        /// </summary>
        private void ClearPathPreview()
        {
            if (pathRenderer != null)
            {
                pathRenderer.positionCount = 0;
            }

            // The reference is kept after hiding, so DrawPathPreview can compare against it and
            // switch markers next time.
            if(_targetSprite != null)
            {
                _targetSprite.SetActive(false);
            }
        }
    }
}
