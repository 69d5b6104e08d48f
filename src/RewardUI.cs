/*
 * Runs the card reward screen. ShowReward opens the panel, sets the menu flag, blocks player
 * movement and spawns a random subset of the offered cards. OnCardSelected keeps a single
 * selection. The take button flies the chosen card to deckPoint while the others fade. When the
 * animation ends, the stored callback receives the chosen CardData and HideRewardPanel fades the
 * panel out. After that fade, the spawned cards are destroyed and movement is restored. The
 * rewardCards list owns the spawned instances until ClearRewardCards runs.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class RewardUI : MonoBehaviour
{
    
    /// <summary>
    /// One clip is picked at random from each list, per opening and per card, so both lists need at
    /// least one entry.
    /// </summary>
    [SerializeField] private List<AudioClip> rewardOpenClips;
    [SerializeField] private List<AudioClip> drawCardsClips;
    [SerializeField] GameObject raycastblocker;
    [SerializeField] AudioSource altAS;
    [Header("References")]
    [SerializeField] private GameObject rewardPanel;
    [SerializeField] private Transform cardsContainer;
    [SerializeField] private Button takeRewardButton;
    [SerializeField] private CardUI cardPrefab;
    [SerializeField] private Transform deckPoint;
    [SerializeField] private ScrollRect scrollRect;

    [Header("Reward Settings")]
    [SerializeField] private int maxRewardCards = 5;
    [SerializeField] private float flyDuration = 0.8f;
    [SerializeField] private float fadeDuration = 0.5f;

    private List<CardUI> rewardCards = new List<CardUI>();
    private CardUI selectedCard;
    private CanvasGroup canvasGroup;
    /// <summary>
    /// Stored per ShowReward call; each new call replaces the previous callback.
    /// </summary>
    private System.Action<CardData> onRewardSelected;
    private graphtest.Player player;

    private void Awake()
    {
        player = FindObjectOfType<graphtest.Player>();
        canvasGroup = rewardPanel.GetComponent<CanvasGroup>();
        if (canvasGroup == null)
        {
            // Guarantees a CanvasGroup so the panel fades work.
            canvasGroup = rewardPanel.AddComponent<CanvasGroup>();
        }

        takeRewardButton.onClick.AddListener(OnTakeReward);
        // The take button stays disabled until a card is selected.
        takeRewardButton.interactable = false;
        rewardPanel.SetActive(false);
    }

    public void ShowReward(List<CardData> availableRewards, System.Action<CardData> onSelected, int offered = 0)
    {
        // A null or empty list returns before any state changes, so the panel stays closed.
        if (availableRewards == null || availableRewards.Count == 0)
        {
            Debug.LogError("No cards available for reward.");
            return;
        }

        

        Singleton<SoundSystem>.Instance.ui_audioAS.PlayOneShot(rewardOpenClips[UnityEngine.Random.Range(0, rewardOpenClips.Count)]);

        // Removes any cards left from an earlier showing before the new ones are added.
        ClearRewardCards();
        onRewardSelected = onSelected;
        rewardPanel.SetActive(true);
        raycastblocker.SetActive(true);
        // EndTurnButtonUI refuses to end the turn while this flag is set.
        EventStateManager.Instance.IsInMenus = true;
        if (player != null)
        {
            player.BlockMovement();
        }

        selectedCard = null;
        takeRewardButton.interactable = false;

        // Starts transparent and fades in over 0.3 seconds.
        canvasGroup.alpha = 0f;
        canvasGroup.DOFade(1f, 0.3f);

        // The event's offer size wins when set; else a non-positive maxRewardCards means no limit.
        // With max 5 and 8 available, 5 are picked; with max 0, all 8 show.
        int limit = offered > 0 ? offered : maxRewardCards;
        int cardsToShow = limit > 0
            ? Mathf.Min(limit, availableRewards.Count)
            : availableRewards.Count;

        List<CardData> rewardsToShow = new List<CardData>();
        // When every card is shown, the given order is kept. Otherwise cards are sampled without
        // replacement: with 8 available and 5 to show, picks come from lists of 8, 7, 6, 5 and 4,
        // so no card repeats.
        if (cardsToShow == availableRewards.Count)
        {
            rewardsToShow.AddRange(availableRewards);
        }
        else
        {
            List<CardData> remainingRewards = new List<CardData>(availableRewards);
            for (int i = 0; i < cardsToShow; i++)
            {
                if (remainingRewards.Count == 0) break;
                int randomIndex = UnityEngine.Random.Range(0, remainingRewards.Count);
                rewardsToShow.Add(remainingRewards[randomIndex]);
                remainingRewards.RemoveAt(randomIndex);
            }
        }

        for (int i = 0; i < rewardsToShow.Count; i++)
        {
            CardUI cardUI = Instantiate(cardPrefab, cardsContainer);
            cardUI.Initialize(rewardsToShow[i], true);
            cardUI.SetAsRewardCard();
            cardUI.SetOnClickCallback(OnCardSelected);

            // Appearances are staggered by 0.15 seconds: five cards start at 0, 0.15, 0.3, 0.45
            // and 0.6 seconds.
            cardUI.AnimateAppearance(drawCardsClips[UnityEngine.Random.Range(0, drawCardsClips.Count)], altAS, i * 0.15f);
            rewardCards.Add(cardUI);
        }

        if (scrollRect != null)
        {
            // A value of 1 scrolls the list to its top.
            scrollRect.verticalNormalizedPosition = 1f;
        }
    }

    private void OnCardSelected(CardUI card)
    {
        // Clicking the already selected card just selects it again; clicking another card
        // deselects the previous one.
        if (selectedCard != null && selectedCard != card)
        {
            selectedCard.Deselect();
        }

        selectedCard = card;
        selectedCard.Select();
        takeRewardButton.interactable = true;
    }

    private void OnTakeReward()
    {
        if (selectedCard == null) return;

        // The button and all cards are locked so the choice cannot change or be taken twice during
        // the animation.
        takeRewardButton.interactable = false;

        foreach (CardUI card in rewardCards)
        {
            card.SetSelectable(false);
        }

        Sequence selectedCardSequence = DOTween.Sequence();
        CanvasGroup selectedCanvasGroup = selectedCard.GetComponent<CanvasGroup>();
        if (selectedCanvasGroup == null)
        {
            selectedCanvasGroup = selectedCard.gameObject.AddComponent<CanvasGroup>();
        }

        // The selected card moves to the deck point and shrinks to zero together over flyDuration.
        selectedCardSequence.Join(selectedCard.transform.DOMove(deckPoint.position, flyDuration).SetEase(Ease.OutQuart));
        selectedCardSequence.Join(selectedCard.transform.DOScale(0f, flyDuration).SetEase(Ease.OutQuart));

        Sequence otherCardsSequence = DOTween.Sequence();

        foreach (CardUI card in rewardCards)
        {
            if (card != selectedCard)
            {
                CanvasGroup otherCanvasGroup = card.GetComponent<CanvasGroup>();
                if (otherCanvasGroup == null)
                {
                    otherCanvasGroup = card.gameObject.AddComponent<CanvasGroup>();
                }

                // The other cards shrink to 0.8 over 70 percent of fadeDuration (0.35 seconds at
                // 0.5) while fading out over the full fadeDuration.
                otherCardsSequence.Join(card.transform.DOScale(0.8f, fadeDuration * 0.7f));
                otherCardsSequence.Join(otherCanvasGroup.DOFade(0f, fadeDuration));
            }
        }

        Sequence mainSequence = DOTween.Sequence();
        mainSequence.Append(selectedCardSequence);
        // Joined, both groups run in parallel, so the whole animation lasts the longer of
        // flyDuration and fadeDuration, 0.8 seconds by default.
        mainSequence.Join(otherCardsSequence);

        mainSequence.OnComplete(() => {
            // Runs before hiding, while selectedCard and its object still exist; the cards are
            // destroyed only after the hide fade.
            onRewardSelected?.Invoke(selectedCard.CardData);
            HideRewardPanel();
        });
    }

    public void HideRewardPanel()
    {
        // The flag and the raycast blocker are released at once. The panel is deactivated, the
        // cards destroyed and movement restored only when the 0.3-second fade completes.
        EventStateManager.Instance.IsInMenus = false;
        raycastblocker.SetActive(false);

        Sequence mainSequence = DOTween.Sequence();

        GameMenuManager.Instance.ButtonClick();
        mainSequence.Append(canvasGroup.DOFade(0f, 0.3f));

        mainSequence.OnComplete(() => {
            rewardPanel.SetActive(false);
            ClearRewardCards();
            if (player != null)
            {
                player.UnblockMovement();
            }
        });
    }

    private void ClearRewardCards()
    {
        foreach (CardUI card in rewardCards)
        {
            // The check skips entries whose objects were already destroyed.
            if (card != null)
            {
                Destroy(card.gameObject);
            }
        }
        rewardCards.Clear();
    }

    public bool IsRewardActive()
    {
        // Still reports true during the fade-out, until the completion callback deactivates the
        // panel.
        return rewardPanel.activeSelf;
    }
}
