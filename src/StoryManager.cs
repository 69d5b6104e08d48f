/*
 * Runs the story, intrigue and contact card decks as a singleton. Story and intrigue cards are
 * drawn from the front of their serialized lists and shown one at a time through a queue of show
 * actions. Each show blocks the game, and the card view's continue callback reaches
 * OnCardShowComplete, which runs the next queued action or, once the queue is empty, unblocks play
 * in OnAllCardsShown. Finishing a story card or resolving an intrigue card may first play an event
 * card through ActionSystem, and waits until EventStateManager reports no active event before
 * drawing the next card. Contact cards cycle between a shuffled deck and a discard pile that
 * refills it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using graphtest;
using UnityEngine.Localization;

public class StoryManager : Singleton<StoryManager>
{
    /// <summary>
    /// Story and intrigue cards are drawn from index 0, so their inspector order is their draw
    /// order; only the contact deck is ever shuffled by this class.
    /// </summary>
    [Header("Decks")]
    [SerializeField] private List<StoryCardData> storyDeck = new List<StoryCardData>();
    [SerializeField] private List<IntrigueCardData> intrigueDeck = new List<IntrigueCardData>();
    [SerializeField] private List<EventCardData> contactDeck = new List<EventCardData>();       // Основная колода контактов
    [SerializeField] private List<EventCardData> contactDiscardPile = new List<EventCardData>(); // Стопка сброса контактов

    [Header("Current Cards")]
    [SerializeField] private StoryCardData currentStoryCard;
    [SerializeField] private IntrigueCardData currentIntrigueCard;

    /// <summary>
    /// Views of the cards now on screen. CleanupPreviousCards and the discard methods destroy their
    /// GameObjects.
    /// </summary>
    private StoryCardView currentStoryCardView;
    private IntrigueCardView currentIntrigueCardView;

    /// <summary>
    /// Pending card shows, each drawing one card. The next one is dequeued only when
    /// OnCardShowComplete runs, either from the shown card's continue callback or from an early
    /// return in a draw method.
    /// </summary>
    private Queue<System.Action> cardShowQueue = new Queue<System.Action>();
    /// <summary>
    /// True while a dequeued card is on screen. DrawNewStoryCard, DrawNewIntrigueCard and
    /// ResolveCurrentIntrigue do nothing while it is set.
    /// </summary>
    private bool isShowingCard = false;
    /// <summary>
    /// Set while a story completion event plays and cleared when that event ends; it is read only
    /// through IsWaitingForCompletionEvent.
    /// </summary>
    private bool waitingForCompletionEvent = false;
    /// <summary>
    /// Lets InitializeDecks run only once. Nothing in this class resets it, so later calls are
    /// skipped even if the decks have changed.
    /// </summary>
    private bool areDecksInitialized = false;
    /// <summary>
    /// Starts true. It becomes false when InitializeDecks finds the intrigue deck empty, or when an
    /// intrigue draw is attempted on an empty deck.
    /// </summary>
    private bool hasIntrigueCards = true;

    private void Start()
    {
        // Subscribes so that evidence changes refresh the progress shown on the current story
        // card; OnDestroy removes the same handler.
        if (ResourcesSystem.Instance != null)
        {
            ResourcesSystem.Instance.OnEvidenceChanged += UpdateStoryCardEvidenceDisplay;
        }
    }

    private void OnDestroy()
    {
        if (ResourcesSystem.Instance != null)
        {
            ResourcesSystem.Instance.OnEvidenceChanged -= UpdateStoryCardEvidenceDisplay;
        }
    }

    // === DECK INITIALIZATION ===
    public void InitializeDecks()
    {
        // Queues the intrigue card ahead of the story card. Example with both decks filled: the
        // intrigue card shows first, its continue runs the story draw, and the story card's
        // continue finds the queue empty and calls OnAllCardsShown.
        if (areDecksInitialized)
        {
            Debug.Log("Decks already initialized, skipping");
            return;
        }

        Debug.Log("=== STORY MANAGER INITIALIZING DECKS ===");

        // Removes leftover views and queued shows so setup starts from an empty queue; card data
        // and decks are left as they are.
        CleanupPreviousCards();

        // Check if intrigue deck has cards at start
        hasIntrigueCards = intrigueDeck.Count > 0;
        
        // First show intrigue card if available
        if (hasIntrigueCards)
        {
            EnqueueCardShow(() => DrawNextIntrigueCard());
        }
        else
        {
            Debug.Log("Intrigue deck is empty - skipping intrigue cards");
        }

        // Then show story card
        if (storyDeck.Count > 0)
        {
            EnqueueCardShow(() => DrawNextStoryCard());
        }
        else
        {
            Debug.LogWarning("Story deck is empty!");
        }

        // Only the first action runs here; the rest run from continue callbacks. With both decks
        // empty, nothing is queued and OnAllCardsShown runs at once.
        ProcessNextCardInQueue();

        // Тасуем колоду контактов при инициализации
        ShuffleContactDeck();

        // Mark as initialized
        areDecksInitialized = true;

        Debug.Log("=== STORY MANAGER DECKS INITIALIZED ===");
    }

    // === МЕТОДЫ ДЛЯ ОЧИСТКИ ===
    public void ClearContactDeck()
    {
        contactDeck.Clear();
        Debug.Log("Основная колода контактов очищена");
    }
    
    public void ClearContactDiscardPile()
    {
        contactDiscardPile.Clear();
        Debug.Log("Стопка сброса контактов очищена");
    }
    
    public void ClearAllContactDecks()
    {
        // With both piles empty, the next DrawContactCard has nothing to draw or recycle and
        // returns after a warning.
        contactDeck.Clear();
        contactDiscardPile.Clear();
        Debug.Log("Все стопки колоды контактов очищены");
    }
    
    // Метод для добавления карт в колоду контактов с или без перемешивания
    public void AddCardsToContactDeck(List<EventCardData> cardsToAdd, bool shuffleAfterAdding = true)
    {
        // Cards are appended even if they are already present, so duplicates are kept. Without
        // shuffling, the new cards sit at the end and are drawn last. A null list makes AddRange
        // throw before anything is shuffled.
        contactDeck.AddRange(cardsToAdd);
        
        if (shuffleAfterAdding)
        {
            ShuffleContactDeck();
        }
        
        Debug.Log($"Добавлено {cardsToAdd.Count} карт в колоду контактов");
    }
    
    // Вспомогательные методы для отладки
    public int GetContactDeckCount()
    {
        return contactDeck.Count;
    }
    
    public int GetContactDiscardPileCount()
    {
        return contactDiscardPile.Count;
    }
    
    private bool IsInGameScene()
    {
        // True when the active scene name contains "Game" or "MOTD"; otherwise the scene is
        // searched for any GameManager.
        string sceneName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
        return sceneName.Contains("Game") ||
               sceneName.Contains("MOTD") ||
               FindObjectOfType<GameManager>() != null;
    }
    
    private void CleanupPreviousCards()
    {
        if (currentStoryCardView != null)
        {
            Destroy(currentStoryCardView.gameObject);
            currentStoryCardView = null;
        }

        if (currentIntrigueCardView != null)
        {
            Destroy(currentIntrigueCardView.gameObject);
            currentIntrigueCardView = null;
        }

        cardShowQueue.Clear();
        isShowingCard = false;
        waitingForCompletionEvent = false;
    }

    private void EnqueueCardShow(System.Action showAction)
    {
        cardShowQueue.Enqueue(showAction);
    }

    private void ProcessNextCardInQueue()
    {
        // The flag is set before the action is invoked, because the action may finish at once
        // (empty deck or missing view creator). In that case it re-enters through
        // OnCardShowComplete, which clears the flag and runs the next action.
        if (cardShowQueue.Count > 0 && !isShowingCard)
        {
            isShowingCard = true;
            var nextAction = cardShowQueue.Dequeue();
            nextAction.Invoke();
        }
        else
        {
            // An empty queue is where the game is unblocked after a run of card shows.
            isShowingCard = false;
            OnAllCardsShown();
        }
    }

    private void OnAllCardsShown()
    {
        isShowingCard = false;
        
        // В фазе Mulligan дополнительно возвращаем игровой UI
        if (PhaseManager.Instance != null && PhaseManager.Instance.GetCurrentPhase() == GamePhase.Mulligan)
        {
            if (UIManager.Instance != null)
            {
                UIManager.Instance.ShowGameUI();
                UIManager.Instance.SetEndTurnButtonInteractable(true);
            }
            
            if (EventStateManager.Instance != null)
            {
                EventStateManager.Instance.EndEvent();
            }
        }
        else if (EventStateManager.Instance != null)
        {
            EventStateManager.Instance.EndEvent();
        }
        
        Debug.Log("Все карты показаны - игра разблокирована");
    }

    private void OnCardShowComplete()
    {
        // Every continue callback and every early return in the draw and create methods ends here,
        // which moves the queue on.
        isShowingCard = false;
        ProcessNextCardInQueue();
    }

    // === STORY DECK METHODS ===
    public void CompleteCurrentStoryCard()
    {
        if (currentStoryCard == null) return;

        // The completion event is read first because DiscardCurrentStoryCard nulls
        // currentStoryCard.
        var completionEvent = currentStoryCard.CompletionEvent;
        DiscardCurrentStoryCard();

        // With a completion event, the coroutine draws the next story card after that event ends;
        // without one, the next card is drawn at once.
        if (completionEvent != null)
        {
            waitingForCompletionEvent = true;
            StartCoroutine(PlayStoryCompletionEvent(completionEvent));
        }
        else
        {
            DrawNextStoryCard();
        }
    }

    private IEnumerator PlayStoryCompletionEvent(EventCardData completionEvent)
    {
        // The game is blocked before the event is performed, so it stays blocked while the event
        // plays.
        BlockGameDuringCardShow();
        var gameAction = new DrawEventCardsGA(completionEvent);
        ActionSystem.Instance.Perform(gameAction);

        // Polls each frame until no event is active. EventStateManager.Instance must exist for the
        // whole wait.
        yield return new WaitUntil(() => !EventStateManager.Instance.IsEventActive);

        Debug.Log("Событие завершения карты истории завершено, вытягиваем следующую карту");
        waitingForCompletionEvent = false;
        DrawNextStoryCard();
    }

    public void AdvanceStoryProgress(int amount = 1)
    {
        if (currentStoryCard == null) return;

        // After AdvanceProgress, the view is refreshed, and the card completes once
        // CurrentProgress reaches RequiredProgress. For example, at 2 of 3 with amount 1, reaching
        // 3 completes the card and draws the next one.
        currentStoryCard.AdvanceProgress(amount);

        if (currentStoryCardView != null)
        {
            currentStoryCardView.UpdateProgress(currentStoryCard.CurrentProgress, currentStoryCard.RequiredProgress);
        }

        UpdateStoryCardEvidenceDisplay();

        if (currentStoryCard.CurrentProgress >= currentStoryCard.RequiredProgress)
        {
            CompleteCurrentStoryCard();
        }
    }

    private void DrawNextStoryCard()
    {
        // An empty deck still reports completion, so a queued show does not stall.
        if (storyDeck.Count == 0)
        {
            Debug.LogWarning("Story deck is empty!");
            OnCardShowComplete();
            return;
        }

        // The top card is index 0; it is removed from the deck only after narration has been
        // started.
        currentStoryCard = storyDeck[0];

        // Воспроизведение озвучки
        int narration_on = 1;
        // Narration is on when the CardNarration preference was never saved; any stored value
        // other than 1 turns it off.
        if (PlayerPrefs.HasKey("CardNarration"))
        {
            narration_on = PlayerPrefs.GetInt("CardNarration");
        }

        if (SoundSystem.Instance != null && narration_on == 1 && currentStoryCard != null && currentStoryCard.NarrationLocalized != null)
        {
            // Load errors are logged and swallowed, so the card is still removed and shown without
            // narration.
            try
            {
                if (!currentStoryCard.NarrationLocalized.IsEmpty)
                {
                    AudioClip narrationClip = currentStoryCard.NarrationLocalized.LoadAsset();
                    if (narrationClip != null)
                    {
                        SoundSystem.Instance.Narrator(narrationClip);
                    }
                    else
                    {
                        Debug.LogWarning("Failed to load AudioClip for card: " + currentStoryCard.name);
                    }
                }
            }
            catch (System.Exception ex)
            {
                Debug.LogWarning("Error loading narration for card '" + currentStoryCard.name + "': " + ex.Message);
            }
        }

        storyDeck.RemoveAt(0);
        // The game is blocked before the view is created. The evidence display is refreshed
        // afterwards so the new view shows the card's current progress.
        BlockGameDuringCardShow();
        CreateStoryCardViewInCenter();
        UpdateStoryCardEvidenceDisplay();
    }

    private void CreateStoryCardViewInCenter()
    {
        // Without a creator there is no view to call back, so completion is reported here to keep
        // the queue moving.
        if (StoryCardViewCreator.Instance == null)
        {
            Debug.LogWarning("Story card creator is missing!");
            OnCardShowComplete();
            return;
        }

        // The view's continue callback is OnStoryCardCenterContinue, which advances the show
        // queue.
        currentStoryCardView = StoryCardViewCreator.Instance.CreateStoryCardView(
            currentStoryCard,
            OnStoryCardCenterContinue
        );
    }

    private void OnStoryCardCenterContinue()
    {
        Debug.Log("Story card continue clicked");
        OnCardShowComplete();
    }

    private void DiscardCurrentStoryCard()
    {
        // The card is not returned to any deck, so a discarded story card leaves play.
        if (currentStoryCardView != null)
        {
            Destroy(currentStoryCardView.gameObject);
        }
        currentStoryCard = null;
    }

    // === INTRIGUE DECK METHODS ===
    private void DrawNextIntrigueCard()
    {
        // Running out of intrigue cards also clears hasIntrigueCards, and the game goes on with no
        // intrigue card.
        if (intrigueDeck.Count == 0)
        {
            Debug.Log("Intrigue deck is empty - all intrigue cards have been played. Continuing game without intrigue card.");
            hasIntrigueCards = false;
            // Don't show any card - just continue to next phase or let the game continue naturally
            OnCardShowComplete();
            return;
        }

        currentIntrigueCard = intrigueDeck[0];

        int narration_on = 1;
        if (PlayerPrefs.HasKey("CardNarration"))
        {
            narration_on = PlayerPrefs.GetInt("CardNarration");
        }

        // Same narration rule as story cards: on unless CardNarration is stored with a value other
        // than 1.
        if (SoundSystem.Instance != null && narration_on == 1 && currentIntrigueCard != null && currentIntrigueCard.NarrationLocalized != null)
        {
            try
            {
                if (!currentIntrigueCard.NarrationLocalized.IsEmpty)
                {
                    AudioClip narrationClip = currentIntrigueCard.NarrationLocalized.LoadAsset();
                    if (narrationClip != null)
                    {
                        SoundSystem.Instance.Narrator(narrationClip);
                    }
                    else
                    {
                        Debug.LogWarning("Failed to load AudioClip for card: " + currentIntrigueCard.name);
                    }
                }
            }
            catch (System.Exception ex)
            {
                Debug.LogWarning("Error loading narration for card '" + currentIntrigueCard.name + "': " + ex.Message);
            }
        }

        intrigueDeck.RemoveAt(0);
        BlockGameDuringCardShow();
        CreateIntrigueCardViewInCenter();
    }

    private void CreateIntrigueCardViewInCenter()
    {
        // As with story cards, a missing creator reports completion at once so the queue does not
        // stall.
        if (IntrigueCardViewCreator.Instance == null)
        {
            Debug.LogWarning("Intrigue card creator is missing!");
            OnCardShowComplete();
            return;
        }

        currentIntrigueCardView = IntrigueCardViewCreator.Instance.CreateIntrigueCardView(
            currentIntrigueCard,
            OnIntrigueCardCenterContinue
        );
    }
    public void ResolveIntrigueCard()
    {
        // With no intrigue card, and only while no card is showing, this ends an active event, or
        // runs OnAllCardsShown when no event is active.
        if (currentIntrigueCard == null)
        {
            Debug.LogWarning("Cannot resolve intrigue card - no current intrigue card.");
            
            // Если интрига не показывается, но мы все равно должны закончить событие
            if (!isShowingCard)
            {
                if (EventStateManager.Instance != null && EventStateManager.Instance.IsEventActive)
                {
                    Debug.Log("No intrigue card to resolve, but event is active. Forcing end of event.");
                    EventStateManager.Instance.EndEvent();
                }
                else
                {
                    OnAllCardsShown();
                }
            }
            return;
        }

        // The resolution event is read before DiscardCurrentIntrigueCard nulls the card.
        var resolutionEvent = currentIntrigueCard.ResolutionEvent;
        
        // A final card ends the intrigue sequence. It is discarded and play is unblocked without
        // playing its resolution event or drawing again.
        if (currentIntrigueCard.IsFinalCard)
        {
            DiscardCurrentIntrigueCard();
            OnAllCardsShown();
            return;
        }

        // Otherwise the game stays blocked through the resolution event and the next intrigue
        // draw.
        BlockGameDuringCardShow();
        DiscardCurrentIntrigueCard();

        if (resolutionEvent != null)
        {
            StartCoroutine(PlayIntrigueResolutionEvent(resolutionEvent));
        }
        else
        {
            DrawNextIntrigueCard();
        }
    }

    private IEnumerator PlayIntrigueResolutionEvent(EventCardData resolutionEvent)
    {
        var gameAction = new DrawEventCardsGA(resolutionEvent);
        ActionSystem.Instance.Perform(gameAction);

        // The next intrigue card waits until EventStateManager reports that the resolution event
        // is no longer active.
        yield return new WaitUntil(() => !EventStateManager.Instance.IsEventActive);

        Debug.Log("Intrigue resolution event completed, drawing next intrigue card");
       
        // Chaos is reset between the resolution event and the next intrigue card.
        if (ChaosManager.Instance != null)
        {
            ChaosManager.Instance.ResetChaos();
        }


        DrawNextIntrigueCard();
    }

    /// <summary>
    /// Gives other systems the same block that a card show applies: an event is started if none is
    /// active, the UI is hidden and End Turn is disabled.
    /// </summary>
    public void ForceBlockGame()
    {
        BlockGameDuringCardShow();
    }

    private void OnIntrigueCardCenterContinue()
    {
        Debug.Log("Intrigue card continue clicked");
        if (currentIntrigueCard != null)
        {
            if (ChaosManager.Instance != null)
            {
                // The dismissed intrigue card's ChaosValue becomes the chaos maximum, and then
                // current chaos is reset.
                ChaosManager.Instance.SetMaxChaos(currentIntrigueCard.ChaosValue);
                ChaosManager.Instance.ResetChaos();
            }
        }
        OnCardShowComplete();
    }

    private void DiscardCurrentIntrigueCard()
    {
        // Destroys only the view; the intrigue card is not returned to its deck.
        if (currentIntrigueCardView != null)
        {
            Destroy(currentIntrigueCardView.gameObject);
        }
        currentIntrigueCard = null;
    }

    private void EndGameFromIntrigue()
    {
        Debug.Log("GAME OVER - Final intrigue card resolved!");
    }

    // === КОЛОДА КОНТАКТОВ ===
    public void DrawContactCard()
    {
        // An empty deck is refilled from the discard pile. Only when both are empty does the draw
        // give up.
        if (contactDeck.Count == 0)
        {
            if (contactDiscardPile.Count == 0)
            {
                Debug.LogWarning("Both contact deck and discard pile are empty!");
                return;
            }
            // The discard pile is copied into a new deck list and then cleared. Example: a deck of
            // 0 and a discard of 4 give a shuffled deck of 4, and this draw then leaves 3 in the
            // deck and 1 in the discard.
            contactDeck = new List<EventCardData>(contactDiscardPile);
            contactDiscardPile.Clear();
            ShuffleContactDeck();
        }

        EventCardData card = contactDeck[0];

        // A null card is taken off the deck, so the next draw can go on.
        if (card == null)
        {
            Debug.LogError("Карта контакта NULL!");
            contactDeck.RemoveAt(0);
            return;
        }

        // A missing localized name is only logged; the card is still drawn.
        if (card.CardNameLocalized.IsEmpty)
        {
            Debug.LogError($"Карта {card.name}: CardNameLocalized пусто!");
        }

        // The card moves to the discard pile before its event starts, so it is recycled even if
        // performing the event throws.
        contactDeck.RemoveAt(0);
        contactDiscardPile.Add(card);

        // Запускаем событие
        if (EventStateManager.Instance != null)
        {
            // StartEvent receives one DrawEventCardsGA, and ActionSystem performs a second one
            // built from the same card. Without an EventStateManager, the card is discarded but no
            // event runs.
            var gameAction = new DrawEventCardsGA(card);
            Debug.Log("StarctEvent in DrawContactCard");
            EventStateManager.Instance.StartEvent(gameAction);

            try
            {
                var drawAction = new DrawEventCardsGA(card);
                ActionSystem.Instance.Perform(drawAction);
            }
            catch (System.Exception ex)
            {
                // If performing throws, the event started above is ended so that it does not stay
                // active.
                Debug.LogError($"ОШИБКА при создании карты: {ex.Message}\n{ex.StackTrace}");
                EventStateManager.Instance.EndEvent();
            }
        }
    }

    // === UTILITY METHODS ===
    public void UpdateStoryCardEvidenceDisplay()
    {
        // Refreshes only when both a story card and its view exist, so it does nothing between
        // draws.
        if (currentStoryCardView != null && currentStoryCard != null)
        {
            currentStoryCardView.UpdateProgress(currentStoryCard.CurrentProgress, currentStoryCard.RequiredProgress);
        }
    }

    /// <summary>
    /// The evidence count is ignored; progress is reread from the current story card.
    /// </summary>
    public void UpdateStoryCardEvidenceDisplay(int evidenceCount)
    {
        UpdateStoryCardEvidenceDisplay();
    }

    private void ShuffleContactDeck()
    {
        // Fisher-Yates shuffle, walking from the end. The integer Random.Range excludes its
        // maximum, so j runs from 0 to i. With 3 cards, i = 2 swaps with any of 0 to 2, then i = 1
        // swaps with 0 or 1.
        for (int i = contactDeck.Count - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            EventCardData temp = contactDeck[i];
            contactDeck[i] = contactDeck[j];
            contactDeck[j] = temp;
        }
    }

    private void BlockGameDuringCardShow()
    {
        // Если событие еще не началось, начинаем NoEvent
        if (EventStateManager.Instance != null && !EventStateManager.Instance.IsEventActive)
        {
            Debug.Log("StartEvent in BlockGameDuringCardShow");
            // An event with no action is started only when none is active, so an event that is
            // already running is not replaced.
            EventStateManager.Instance.StartEvent(null);
        }

        if (UIManager.Instance != null)
        {
            // OnAllCardsShown restores the UI and the End Turn button only in the Mulligan phase.
            UIManager.Instance.HideGameUI();
            UIManager.Instance.SetEndTurnButtonInteractable(false);
        }

        Debug.Log("Игра заблокирована для показа карты");
    }



    // === PUBLIC ACCESSORS ===
    public void DrawNewStoryCard()
    {
        // Ignored while a card is showing. Otherwise the next card is drawn directly rather than
        // through the queue, and its continue then finds the queue empty and calls
        // OnAllCardsShown.
        if (isShowingCard)
        {
            return;
        }

        DiscardCurrentStoryCard();
        DrawNextStoryCard();
    }

    public void DrawNewIntrigueCard()
    {
        if (isShowingCard)
        {
            return;
        }

        // Replaces the current intrigue card, even mid-sequence, with the next one in the deck.
        DiscardCurrentIntrigueCard();
        DrawNextIntrigueCard();
    }

    public void ResolveCurrentIntrigue()
    {
        // Same guard as the draw methods: no resolution while a card is on screen.
        if (isShowingCard)
        {
            return;
        }

        ResolveIntrigueCard();
    }

    public StoryCardData GetCurrentStoryCard()
    {
        return currentStoryCard;
    }

    public IntrigueCardData GetCurrentIntrigueCard()
    {
        return currentIntrigueCard;
    }

    public bool HasActiveIntrigue()
    {
        // True from an intrigue draw until that card is discarded.
        return currentIntrigueCard != null;
    }

    public bool IsShowingCard()
    {
        return isShowingCard;
    }

    public bool IsWaitingForCompletionEvent()
    {
        return waitingForCompletionEvent;
    }
    
    public bool HasIntrigueCards()
    {
        // The flag can stay true after the last intrigue card is drawn; it turns false only when
        // the next draw finds the deck empty.
        return hasIntrigueCards;
    }
}
