using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace graphtest
{
    /// <summary>
    /// Основной класс игрока, управляющий основными характеристиками, перемещением и взаимодействием
    /// </summary>
    public class Player : MonoBehaviour
    {
        /// <summary>Текущее количество очков перемещения игрока</summary>
        public int currentMovementPoints;
        /// <summary>Текущая клетка, на которой находится игрок</summary>
        public Cell currentCell;
        /// <summary>Базовые очки перемещения игрока</summary>
        public int maxMovementPoints = 5;
        /// <summary>Длительность анимации перемещения игрока</summary>
        public float movementDuration = 0.5f;
        /// <summary>Текущее здоровье игрока</summary>
        public int Health = 50;
        /// <summary>Максимальное здоровье игрока</summary>
        public int MaxHealth;
        /// <summary>Данные о герое</summary>
        public HeroData heroData;
        /// <summary>Событие изменения очков перемещения</summary>
        public event Action<int, int> OnMovementPointsChanged;
        /// <summary>Игровой объект редактора</summary>
        public GameObject EditorGameObject;
        /// <summary>Игровой объект фигуры игрока</summary>
        public GameObject PlayerFigure;
        /// <summary>Колода карт игрока</summary>
        public List<CardData> deck;
        /// <summary>Представление героя</summary>
        public HeroView heroView;
        /// <summary>Источник звука игрока</summary>
        public AudioSource playerAS;

        /// <summary>
        /// Подписка на события игровых действий при активации объекта
        /// </summary>
        private void OnEnable()
        {
            // The four performers registered here pair one to one with the detaches in OnDisable,
            // so an action type added to one list must be added to the other.
            ActionSystem.AttachPerformer<AddCardsToDeckGA>(AddCardsToDeckPerformer);
            ActionSystem.AttachPerformer<ChangeMovementPointsGA>(ChangeMovementPointsPerformer);
            ActionSystem.AttachPerformer<HealPlayerGA>(HealPlayerPerformer);
            ActionSystem.AttachPerformer<RewardCardGA>(RewardCardPerformer);
        }

        /// <summary>
        /// Отписка от событий игровых действий при деактивации объекта
        /// </summary>
        private void OnDisable()
        {
            ActionSystem.DetachPerformer<AddCardsToDeckGA>();
            ActionSystem.DetachPerformer<ChangeMovementPointsGA>();
            ActionSystem.DetachPerformer<HealPlayerGA>();
            ActionSystem.DetachPerformer<RewardCardGA>();
        }

        /// <summary>
        /// Инициализация игрока - установка начального состояния, позиции и характеристик
        /// </summary>
        public void Initialize()
        {
            EditorGameObject.SetActive(false);
            if (heroData.Figure != null)
            {
                PlayerFigure = Instantiate(heroData.Figure, gameObject.transform);
            }
            // This fires OnMovementPointsChanged, so only listeners attached before Initialize see
            // the starting value.
            ResetMovementPoints();

            if (currentCell != null)
                transform.position = currentCell.transform.position;

        
            // A global hero means a run is in progress: health, stats and deck come from the saved
            // state instead of heroData.
            if (Singleton<GlobalGameManager>.Instance != null && 
                Singleton<GlobalGameManager>.Instance.Hero != null)
            {
              
                SyncWithGlobalGameManager();
            }

            else
            {
                Strenght = heroData.Strength;
                Agility = heroData.Agility;
                Intelligence = heroData.Intelligence;
                Willpower = heroData.Willpower;
                Eloquence = heroData.Eloquence;
                // A new list is built so that cards added during play never change the list held
                // by heroData.
                deck = new List<CardData>(heroData.Deck);
            }
            // This is added on every call, so calling Initialize twice makes UpdateHealth run
            // twice for each health change.
            heroView.OnHeroHealthChanged += UpdateHealth;
        }

        /// <summary>
        /// Синхронизирует характеристики игрока с глобальным менеджером игры
        /// </summary>
        public void SyncWithGlobalGameManager()
        {
            if (Singleton<GlobalGameManager>.Instance == null) return;

            Health = Singleton<GlobalGameManager>.Instance.Health;
            MaxHealth = Singleton<GlobalGameManager>.Instance.MaxHealth;
            Strenght = Singleton<GlobalGameManager>.Instance.Strength;
            Agility = Singleton<GlobalGameManager>.Instance.Agility;
            Intelligence = Singleton<GlobalGameManager>.Instance.Intelligence;
            Willpower = Singleton<GlobalGameManager>.Instance.Willpower;
            Eloquence = Singleton<GlobalGameManager>.Instance.Eloquence;

            // The deck is copied so that later deck.Add calls change the global list only through
            // SaveToGlobalGameManager.
            deck = new List<CardData>(Singleton<GlobalGameManager>.Instance.CurrentDeck);
        }

        /// <summary>
        /// Сохраняет текущие характеристики игрока в глобальный менеджер игры
        /// </summary>
        public void SaveToGlobalGameManager()
        {
            if (Singleton<GlobalGameManager>.Instance == null) return;

            Singleton<GlobalGameManager>.Instance.Health = Health;
            Singleton<GlobalGameManager>.Instance.MaxHealth = MaxHealth;
            Singleton<GlobalGameManager>.Instance.Strength = Strenght;
            Singleton<GlobalGameManager>.Instance.Agility = Agility;
            Singleton<GlobalGameManager>.Instance.Intelligence = Intelligence;
            Singleton<GlobalGameManager>.Instance.Willpower = Willpower;
            Singleton<GlobalGameManager>.Instance.Eloquence = Eloquence;
            Singleton<GlobalGameManager>.Instance.SetCurrentDeck(deck);
        }

        /// <summary>
        /// Обработчик действия изменения очков перемещения
        /// </summary>
        /// <param name="changePointsGA">Действие изменения очков перемещения</param>
        private IEnumerator ChangeMovementPointsPerformer(ChangeMovementPointsGA changePointsGA)
        {
            // The result is clamped to the range 0 to maxMovementPoints. With a max of 5, 3 + 4
            // gives 5 and 2 - 4 gives 0.
            currentMovementPoints += changePointsGA.PointsChange;
            currentMovementPoints = Mathf.Max(0, currentMovementPoints);
            currentMovementPoints = Mathf.Min(currentMovementPoints, maxMovementPoints);

            OnMovementPointsChanged?.Invoke(currentMovementPoints, maxMovementPoints);

            yield return null;
        }

        /// <summary>
        /// Сбрасывает очки перемещения до максимального значения
        /// </summary>
        public void ResetMovementPoints()
        {
            currentMovementPoints = maxMovementPoints;
            OnMovementPointsChanged?.Invoke(currentMovementPoints, maxMovementPoints);
        }

        /// <summary>
        /// Проверяет возможность перемещения на целевую клетку
        /// </summary>
        /// <param name="target">Целевая клетка</param>
        /// <returns>True если перемещение возможно, иначе false</returns>
        public bool CanMoveTo(Cell target)
        {
            if (isMovementBlocked) return false;
            if (currentMovementPoints <= 0) return false;

            // Unlike CanReachCompletely, any non-null path counts here, even one that ends before
            // the target.
            List<Cell> path = Pathfinder.FindPath(currentCell, target, currentMovementPoints);
            return path != null;
        }

        private bool isMovementBlocked = false;

        /// <summary>
        /// Обработчик действия добавления карт в колоду
        /// </summary>
        /// <param name="addCardsGA">Действие добавления карт</param>
        private IEnumerator AddCardsToDeckPerformer(AddCardsToDeckGA addCardsGA)
        {
            foreach (var card in addCardsGA.CardsToAdd)
            {
                // Null entries are skipped silently, so the deck never holds null cards from this
                // action.
                if (card != null)
                {
                    deck.Add(card);
                }
            }
            // This writes the whole player state, including health and stats, not only the deck.
            SaveToGlobalGameManager();
            yield return null;
        }

        /// <summary>
        /// Проверяет возможность полного перемещения на целевую клетку
        /// </summary>
        /// <param name="target">Целевая клетка</param>
        /// <returns>True если перемещение возможно полностью, иначе false</returns>
        public bool CanReachCompletely(Cell target)
        {
            if (isMovementBlocked || currentMovementPoints <= 0)
                return false;

            var path = Pathfinder.FindPath(currentCell, target, currentMovementPoints);

            // This succeeds only when the capped path ends exactly on the target. A path that is
            // cut short by the point budget fails.
            return path != null && path.Count > 0 && path[path.Count - 1] == target;
        }

        /// <summary>
        /// Блокирует возможность перемещения
        /// </summary>
        public void BlockMovement()
        {
            isMovementBlocked = true;
        }

        /// <summary>
        /// Разблокирует возможность перемещения
        /// </summary>
        public void UnblockMovement()
        {
            isMovementBlocked = false;
        }

        /// <summary>
        /// Обработчик действия лечения игрока
        /// </summary>
        /// <param name="healPlayerGA">Действие лечения</param>
        private IEnumerator HealPlayerPerformer(HealPlayerGA healPlayerGA)
        {
            // The route through UpdateHealth gives healing the same global write, UI refresh and
            // defeat check as damage. Healing stops at MaxHealth.
            UpdateHealth(Mathf.Min(Health + healPlayerGA.Amount, MaxHealth));
            if (Singleton<GlobalGameManager>.Instance != null)
            {
                Singleton<GlobalGameManager>.Instance.Health = Health;
            }
            yield return null;
        }

        [Header("UI Systems")]
        public DeckViewUI deckViewUI;

        private bool isDying = false;

        /// <summary>
        /// Обновляет здоровье игрока и его отображение в интерфейсе
        /// </summary>
        public void UpdateHealth(int currentHealth)
        {
            Health = currentHealth;

            if (Singleton<GlobalGameManager>.Instance != null)
            {
                Singleton<GlobalGameManager>.Instance.Health = Health;
            }

            // Only strictly negative health triggers defeat; zero health does not. The Dead
            // coroutine starts once, however many updates follow.
            if (Health < 0 && !isDying)
            {
                isDying = true;
                StartCoroutine(Dead());
            }
            Singleton<UIManager>.Instance.UpdateHealth(currentHealth, MaxHealth);
        }

        /// <summary>
        /// Запускает сценарий смерти игрока в случае впадения здоровья в отрицательные значения
        /// </summary>
        private IEnumerator Dead()
        {
            // The defeat timeline is a 1.5 s pause, a 0.75 s shrink to zero scale and a 1 s pause,
            // so DefeatGA is queued about 3.25 s after the fatal update.
            yield return new WaitForSeconds(1.5f);
            Tween scaleTween = transform.DOScale(Vector3.zero, 0.75f);
            yield return scaleTween.WaitForCompletion();
            yield return new WaitForSeconds(1f);
            DefeatGA defeatGA = new DefeatGA();
            Singleton<ActionSystem>.Instance.AddReaction(defeatGA);
        }

        /// <summary>
        /// Уменьшает очки перемещения на указанное количество
        /// </summary>
        /// <param name="amount">Количество очков для траты</param>
        public void ConsumeMovementPoints(int amount)
        {
            // There is only a lower clamp here: 1 point minus a cost of 2 leaves 0.
            currentMovementPoints = Mathf.Max(0, currentMovementPoints - amount);
            OnMovementPointsChanged?.Invoke(currentMovementPoints, maxMovementPoints);
        }

        public RewardUI rewardUI; // Ссылка на UI системы

        /// <summary>
        /// Обработчик действия награды картой
        /// </summary>
        private IEnumerator RewardCardPerformer(RewardCardGA rewardCardGA)
        {
            if (rewardUI != null)
            {
                // The callback runs when the card is picked, which is after this performer has
                // already returned. The deck and save therefore change later than the action
                // itself.
                rewardUI.ShowReward(rewardCardGA.AvailableRewards, (selectedCard) => {
                    deck.Add(selectedCard);
                    SaveToGlobalGameManager();
                }, rewardCardGA.CardsToShow);
            }
            yield return null;
        }


        [Header("Characteristics")]
        public int Strenght;
        public int Agility;
        public int Intelligence;
        public int Willpower;
        public int Eloquence;

        /// <summary>
        /// Применяет изменение характеристики
        /// </summary>
        public void ApplyCharacteristicChange(StatType stat, int amount)
        {
            // A stat value not listed here changes nothing, but the save and UI refresh below
            // still run.
            switch (stat)
            {
                case StatType.Strength:
                    Strenght += amount;
                    break;
                case StatType.Agility:
                    Agility += amount;
                    break;
                case StatType.Intelligence:
                    Intelligence += amount;
                    break;
                case StatType.Willpower:
                    Willpower += amount;
                    break;
                case StatType.Eloquence:
                    Eloquence += amount;
                    break;
            }

            // The state is saved before the UI refresh, so the global manager already holds the
            // new value when the UI reads it.
            SaveToGlobalGameManager();
            if (Singleton<UIManager>.Instance != null)
            {
                Singleton<UIManager>.Instance.UpdateCharacteristics(this);
            }
        }
    }
}
