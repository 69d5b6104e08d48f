/*
 * Keeps the battle's card piles (draw, hand, discard and burned) and moves cards between them with
 * animation and sound. OnEnable registers three coroutines as ActionSystem performers for the
 * draw, discard-all and play actions. Each performer changes the lists, then drives HandView,
 * tweens and particles and waits for them before it ends. Setup builds the draw pile from deck
 * data. A refill moves the discard pile back into the draw pile one card at a time on timers, and
 * each pile change raises its matching event so listeners can reread counts or copies.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using graphtest;

public class CardSystem : Singleton<CardSystem>
{
    [SerializeField] private HandView handView;
    [SerializeField] private Transform drawPilePoint;
    [SerializeField] private Transform discardPilePoint;
    [SerializeField] private Transform burnedPilePoint;
    
    [SerializeField] private List<AudioClip> drawCardClips;
    [SerializeField] private List<AudioClip> discardCardClips;

    [SerializeField] private FlyingCard flyingCardPrefab;
    [SerializeField] private AudioClip refillSound;
    /// <summary>
    /// Stagger between consecutive flying cards in a refill, in seconds; it also spaces out when
    /// each refilled card rejoins the draw pile.
    /// </summary>
    [SerializeField] private float refillDelay = 0.02f;
    /// <summary>
    /// Used here only in timing math: when refilled cards join the draw pile and how long the
    /// refill waits. The flight tween itself comes from FlyingCard.AnimateFlight.
    /// </summary>
    [SerializeField] private float flightDuration = 0.4f;

    /// <summary>
    /// The pile lists are created once and only mutated, never replaced; outside code gets copies
    /// through the GetXxxPile methods.
    /// </summary>
    private readonly List<Card> drawPile = new();
    private readonly List<Card> burnedPile = new();
    private readonly List<Card> discardPile = new();
    private readonly List<Card> hand = new();

    /// <summary>
    /// Each event is raised after its list changes; listeners read counts back through the getters.
    /// </summary>
    public System.Action OnDrawPileChanged;
    public System.Action OnDiscardPileChanged;
    public System.Action OnBurnedPileChanged;

    private void OnEnable()
    {
        // Registers one performer coroutine for each of DrawCardsGA, DiscardAllCardsGA and
        // PlayCardGA.
        ActionSystem.AttachPerformer<DrawCardsGA>(DrawCardsPerformer);
        ActionSystem.AttachPerformer<DiscardAllCardsGA>(DiscardAllCardsPerformer);
        ActionSystem.AttachPerformer<PlayCardGA>(PlayCardPerformer);
    }

    private void OnDisable()
    {
        // Unregisters the same three action types when the component is disabled.
        ActionSystem.DetachPerformer<DrawCardsGA>();
        ActionSystem.DetachPerformer<DiscardAllCardsGA>();
        ActionSystem.DetachPerformer<PlayCardGA>();
    }

    private void OnDestroy()
    {
        // Обеспечиваем корректную очистку ActionSystem
        ActionSystem.DetachPerformer<DrawCardsGA>();
        ActionSystem.DetachPerformer<DiscardAllCardsGA>();
        ActionSystem.DetachPerformer<PlayCardGA>();
    }

    public int GetDrawPileCount()
    {
        return drawPile.Count;
    }
    public int GetDiscardPileCount()
    {
        return discardPile.Count;
    }
    public int GetBurnedPileCount()
    {
        return burnedPile.Count;
    }

    public List<Card> GetDrawPile()
    {
        // Returns a new list on each call, so callers can iterate or change it without touching
        // the real pile; the Card objects inside are shared, not cloned.
        return new List<Card>(drawPile);
    }
    public List<Card> GetDiscardPile()
    {
        return new List<Card>(discardPile);
    }
    public List<Card> GetBurnedPile()
    {
        return new List<Card>(burnedPile);
    }

    public void Setup(List<CardData> deckData)
    {
        // Runs first to stop tweens and remove hand views before the lists are rebuilt, so views
        // from an earlier battle do not stay in the hand.
        ClearHandImmediate();
        
        drawPile.Clear();
        discardPile.Clear();
        burnedPile.Clear();

        // Creates one new Card per CardData in list order. Duplicate CardData entries give
        // separate Card objects, and an empty list leaves the draw pile empty.
        foreach (var cardData in deckData)
        {
            Card card = new Card(cardData);
            drawPile.Add(card);
        }
        
        // All three events fire so counters refresh even for piles that were already empty.
        OnDrawPileChanged?.Invoke();
        OnDiscardPileChanged?.Invoke();
        OnBurnedPileChanged?.Invoke();
    }

    public void ClearHandImmediate()
    {
        // KillAll(false) stops every running DOTween tween without jumping it to its end, so no
        // move or scale keeps acting on views about to be removed.
        DOTween.KillAll(false);
        handView.ClearHandImmediate();
        hand.Clear();
        discardPile.Clear(); // ВАЖНО: очищаем discardPile
        OnDiscardPileChanged?.Invoke();
    }

    private IEnumerator DrawCardsPerformer(DrawCardsGA drawCardsGA)
    {
        // Outside battle the action does nothing and no card moves.
        if (!MatchSetupSystem.Instance.isBattle)
        {
            yield break;
        }

        // actualAmount is what the draw pile can give right now, and notDrawnAmount is the rest.
        // For example, asking for 5 with 3 in the draw pile draws 3 and leaves 2 for after a
        // refill.
        int actualAmount = Mathf.Min(drawCardsGA.Amount, drawPile.Count);
        int notDrawnAmount = drawCardsGA.Amount - actualAmount;

        for (int i = 0; i < actualAmount; i++)
        {
            yield return DrawCard();
        }

        if (notDrawnAmount > 0)
        {
            if (discardPile.Count > 0)
            {
                // Есть карты в сбросе - перетасовываем
                yield return RefillDeckWithAnimation();
                
                // The refill has added its cards by this point, so drawPile.Count is the refilled
                // size. With 2 still owed and 4 refilled, 2 more are drawn.
                int cardsToDrawAfterRefill = Mathf.Min(notDrawnAmount, drawPile.Count);
                for (int i = 0; i < cardsToDrawAfterRefill; i++)
                {
                    yield return DrawCard();
                }
                // Reached when even the refilled pile was short; the missing cards are skipped,
                // not queued for later.
                if (cardsToDrawAfterRefill < notDrawnAmount)
                {
                    Debug.Log($"В колоде недостаточно карт. Запрошено: {drawCardsGA.Amount}, получено: {actualAmount + cardsToDrawAfterRefill}");
                }
            }
            else
            {
                // В сбросе нет карт - просто пропускаем недостающие
                Debug.Log($"Недостаточно карт в колоде. Запрошено: {drawCardsGA.Amount}, доступно: {actualAmount}");
            }
        }
    }

    private IEnumerator DiscardAllCardsPerformer(DiscardAllCardsGA discardAllCardsGA)
    {
        // The loop only removes views and never changes hand, so the foreach stays valid. Cards
        // are discarded one after another, then the list is emptied at once.
        foreach (var card in hand)
        {
            CardView cardView = handView.RemoveCard(card);
            yield return DiscardCard(cardView);
        }
        hand.Clear();
    }
    
    private IEnumerator PlayCardPerformer(PlayCardGA playCardGA)
    {
        // The card leaves both the hand list and the view before anything else, so later reactions
        // never see it in hand.
        hand.Remove(playCardGA.Card);
        CardView cardView = handView.RemoveCard(playCardGA.Card);
        // Exhaust cards go to the burned pile instead of the discard pile and skip the play sound.
        if (playCardGA.Card.CardData.Exhaust)
        {
            // Play burn animation and handle burned pile
            yield return StartCoroutine(BurnCard(cardView));
        }
        else
        {
            yield return DiscardCard(cardView);
            
            // Random.Range with int arguments excludes the maximum, so the index runs from 0 to
            // Count-1.
            SoundSystem.Instance.ui_audioAS.PlayOneShot(playCardGA.Card.cardClips[Random.Range(0, playCardGA.Card.cardClips.Count)]);
        }
        
        
        // Reactions are queued only after the card's animation has finished, and the mana cost is
        // queued before any effect.
        SpendManaGA spendManaGA = new(playCardGA.Card.Mana);
        ActionSystem.Instance.AddReaction(spendManaGA);

        // The manual effect targets exactly the one combatant chosen when the card was played.
        if (playCardGA.Card.ManualTargetEffect != null)
        {
            Effect effect = playCardGA.Card.ManualTargetEffect;
            List<CombatantView> targets = new()
            {
                playCardGA.ManualTarget
            };
            PerformEffectGA performEffectGA = new(effect, targets);
            ActionSystem.Instance.AddReaction(performEffectGA);
        }

        // Each other effect asks its own TargetMode for targets at play time and gets its own
        // PerformEffectGA.
        foreach (var autoTargetEffect in playCardGA.Card.OtherEffects)
        {
            List<CombatantView> targets = autoTargetEffect.TargetMode.GetTargets();

            PerformEffectGA performEffectGA = new(autoTargetEffect.Effect, targets);
            ActionSystem.Instance.AddReaction(performEffectGA);
        }
    }

    private IEnumerator DrawCard()
    {
        if (drawPile.Count == 0)
        {
            Debug.LogWarning("Draw pile is empty!");
            yield break;
        }
            
        Card card = drawPile.Draw();
        hand.Add(card);
        SoundSystem.Instance.ui_audioAS.PlayOneShot(drawCardClips[Random.Range(0, drawCardClips.Count)]);

        if (CardViewCreator.Instance == null || drawPilePoint == null)
        {
            Debug.LogError("CardViewCreator or DrawPilePoint is null!");
            yield break;
        }
        
        // The view is created at the draw pile point, so HandView.AddCard starts it from there.
        CardView cardView = CardViewCreator.Instance.CreateCardView(card, drawPilePoint.position, drawPilePoint.rotation);
        
        // On failure the card is put back at the end of drawPile and taken out of hand, so it is
        // not lost.
        if (cardView == null)
        {
            Debug.LogError("Failed to create CardView for: " + card.Title);
            drawPile.Add(card);
            hand.Remove(card);
            yield break;
        }

        // Raised only after a view exists, so a failed view creation sends no event.
        OnDrawPileChanged?.Invoke();
        
        yield return handView.AddCard(cardView);
    }
    
    private IEnumerator RefillDeckWithAnimation()
    {
        // With nothing to move, the caller then draws only what the draw pile holds.
        if (discardPile.Count == 0) yield break;
        
        // Звук перетасовки
        if (refillSound != null)
        {
            SoundSystem.Instance.ui_audioAS.PlayOneShot(refillSound);
        }
        
        // The copy lets the discard pile be emptied at once. While the cards fly they are in no
        // pile until their timers add them.
        var cardsToFly = new List<Card>(discardPile);
        int cardCount = cardsToFly.Count;
        discardPile.Clear();
        OnDiscardPileChanged?.Invoke();
        
        // Создаем все анимации одновременно
        var allAnimations = new List<Sequence>();
        for (int i = 0; i < cardCount; i++)
        {
            var card = cardsToFly[i];
            var flyingCard = Instantiate(flyingCardPrefab);
            
            var cardSprite = card.CardData.Image;
            flyingCard.Initialize(cardSprite, discardPilePoint.position, drawPilePoint.position);
            
            // Card i starts flying i*refillDelay seconds later and joins drawPile
            // flightDuration+0.2 seconds after that start. With refillDelay 0.02 and
            // flightDuration 0.4, card 0 joins at 0.6s and card 3 at 0.66s.
            float delay = i * refillDelay;
            var animation = flyingCard.AnimateFlight(delay);
            allAnimations.Add(animation);
            
            // Добавляем карту в колоду с тем же таймингом
            float addToDrawDelay = delay + flightDuration + 0.2f;
            // Each card gets its own timer coroutine, so the draw pile grows in discard order. The
            // wait after the loop is one refillDelay longer than the last card's add delay (4
            // cards: 0.68s against 0.66s), so every card is back before OnDrawPileChanged fires.
            StartCoroutine(AddCardToDrawPileAfterDelay(card, addToDrawDelay));
        }
        
        // Ждем завершения ВСЕЙ анимации
        yield return new WaitForSeconds((cardCount * refillDelay) + flightDuration + 0.2f);
        
        // Очищаем ВСЕХ летящих карт, а не только созданных в этой корутине
        var remainingFlyingCards = GameObject.FindObjectsOfType<FlyingCard>();
        foreach (var flyingCard in remainingFlyingCards)
        {
            if (flyingCard != null)
            {
                Destroy(flyingCard.gameObject);
            }
        }
        
        OnDrawPileChanged?.Invoke();
    }

// Вспомогательный метод для добавления карты с задержкой
    private IEnumerator AddCardToDrawPileAfterDelay(Card card, float delay)
    {
        // Appends to the end of drawPile without raising OnDrawPileChanged;
        // RefillDeckWithAnimation raises it once after all cards are back.
        yield return new WaitForSeconds(delay);
        drawPile.Add(card);
    }
    
    private IEnumerator DiscardCard(CardView cardView)
    {
        // The card enters the discard pile before its animation, so counters update as it starts
        // to move.
        discardPile.Add(cardView.Card);
        OnDiscardPileChanged?.Invoke();
        
        // The scale and the move both run for 0.15s at the same time; only the move is awaited
        // before the view is destroyed.
        cardView.transform.DOScale(Vector3.zero, 0.15f);

        SoundSystem.Instance.ui_audioAS.PlayOneShot(discardCardClips[Random.Range(0, discardCardClips.Count)]);

        Tween tween = cardView.transform.DOMove(discardPilePoint.position, 0.15f);
        yield return tween.WaitForCompletion();
        Destroy(cardView.gameObject);
    }
    
    private IEnumerator BurnCard(CardView cardView)
    {
        
        // Recorded in burnedPile first, so the restore methods can find the card while the burn is
        // still playing.
        burnedPile.Add(cardView.Card);
        OnBurnedPileChanged?.Invoke();
        
        // Play exhaust particles
        var exhaustPS = cardView.GetComponentInChildren<ParticleSystem>();
        if (exhaustPS != null)
        {
            exhaustPS.Play();
        }
        
        SoundSystem.Instance.ui_audioAS.PlayOneShot(cardView.Card.cardExhaustClips[Random.Range(0, cardView.Card.cardExhaustClips.Count)]);
        yield return new WaitForSeconds(0.5f);
        // The wrapper is hidden after 0.5s so the card vanishes while its particles keep playing
        // on the still-active root. The root is destroyed only after they stop.
        cardView.wrapper.SetActive(false);
        if (exhaustPS != null)
        {
            while (exhaustPS.isPlaying)
            {
                yield return null;
            }
        }
        else
        {
            yield return new WaitForSeconds(1);
        }
        Destroy(cardView.gameObject);
    }
    
    public void RestoreBurnedCard(Card cardToRestore)
    {
        // List.Remove returns false for a card that is not burned; then nothing moves and no event
        // fires. Otherwise the card goes to the end of the discard pile.
        if (burnedPile.Remove(cardToRestore))
        {
            discardPile.Add(cardToRestore);
            OnBurnedPileChanged?.Invoke();
            OnDiscardPileChanged?.Invoke();
        }
    }
    
    /// <summary>
    /// Removes a uniformly random burned card and returns it, or returns null when burnedPile is
    /// empty. This method places the card in no pile and raises only OnBurnedPileChanged.
    /// </summary>
    public Card RestoreRandomBurnedCard()
    {
        if (burnedPile.Count == 0)
        {
            return null;
        }
        
        int randomIndex = Random.Range(0, burnedPile.Count);
        Card restoredCard = burnedPile[randomIndex];
        burnedPile.RemoveAt(randomIndex);
        
        OnBurnedPileChanged?.Invoke();
        
        return restoredCard;
    }
    
    /// <summary>
    /// Hand cards join the discard pile instead of being dropped, and the draw and burned piles are
    /// kept. With 3 in hand and 5 in discard, discard ends with 8 cards: the old 5 first, then the
    /// 3.
    /// </summary>
    public void ForceClearHandAfterBattle()
    {
        Debug.Log($"ForceClearHandAfterBattle: рука до очистки {hand.Count} карт, discardPile: {discardPile.Count} карт, burnedPile: {burnedPile.Count} карт");
        
        // 1. Останавливаем все анимации DOTween
        DOTween.KillAll(false);
        
        // Copied before ClearHandImmediate empties hand and discard, so both end up in discard.
        var handCards = new List<Card>(hand);
        var discardCards = new List<Card>(discardPile);
        
        // 2. Очищаем представление руки
        ClearHandImmediate();
        
        // 3. Перемещаем карты из руки в сброс, а не удаляем
        discardPile.AddRange(discardCards);
        discardPile.AddRange(handCards);
        hand.Clear();
        OnDiscardPileChanged?.Invoke();
        
        Debug.Log($"ForceClearHandAfterBattle: рука очищена, discardPile: {discardPile.Count} карт, burnedPile: {burnedPile.Count} карт");
    }
    
    private void RefillDeck()
    {
        // Moves the whole discard pile to the end of the draw pile at once, in discard order, with
        // no animation.
        drawPile.AddRange(discardPile);
        discardPile.Clear();
        OnDrawPileChanged?.Invoke();
        OnDiscardPileChanged?.Invoke();
    }
}
