/*
 * Opens a panel that lists a deck as card widgets, fading the panel in and staggering the cards'
 * appearance, and closes it with a fade-out. While it is open, player movement is blocked, a
 * raycast blocker is enabled and the game is marked as in menus; closing undoes these. isAnimating
 * gates both directions: ShowDeckView sets it and EnableCloseButtonAfterAnimation clears it once
 * every tracked sequence has finished. HideDeckViewRoutine holds it until its fade completes. The
 * close button and the input manager's inventory press both lead to HideDeckView.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
using DG.Tweening;
using graphtest;

public class DeckViewUI : MonoBehaviour
{
    /// <summary>
    /// Both clip lists must be non-empty, since ShowDeckView plays a random element of each and an
    /// empty list would throw.
    /// </summary>
    [SerializeField] private List<AudioClip> inventoryOpenClips;
    [SerializeField] private List<AudioClip> drawCardsClips;
    
    [SerializeField] private GameObject raycastblocker;
    [SerializeField] private AudioSource altAS;
    
    [Header("References")]
    public GameObject deckViewPanel;
    [SerializeField] private Transform cardsContainer;
    [SerializeField] private ScrollRect scrollRect;
    [SerializeField] private Button closeButton;
    [SerializeField] private CardUI cardPrefab;
    [SerializeField] private GridLayoutGroup gridLayout;
    [SerializeField] private TMP_Text titleText;

    [Header("Animation Settings")]
    [SerializeField] private float cardAppearanceDelay = 0.1f;
    [SerializeField] private float panelFadeDuration = 0.3f;
    /// <summary>
    /// The close button stays disabled at least this long, even if every animation ends sooner.
    /// </summary>
    [SerializeField] private float minAnimationTime = 0.5f;

    public InputManager inputManager;
    
    private CanvasGroup canvasGroup;
    private List<CardUI> spawnedCards = new List<CardUI>();
    private Player player;
    /// <summary>
    /// Holds the panel fade plus each card's appearance sequence, polled to decide when opening has
    /// finished.
    /// </summary>
    private List<Sequence> activeAnimations = new List<Sequence>();
    private bool isAnimating = false;
    private Coroutine hideCoroutine;
    
    /// <summary>
    /// Subscribed here and removed in OnDisable, so enable and disable cycles do not stack
    /// handlers.
    /// </summary>
    void OnEnable()
    {
        if (inputManager != null)
        {
            inputManager.OnInventoryPressed += HideDeckView;
        }
    }
    
    void Awake()
    {
        // Looked up once; it may be null, and each use below checks for that.
        player = FindObjectOfType<Player>();

        canvasGroup = deckViewPanel.GetComponent<CanvasGroup>();
        if (canvasGroup == null)
            canvasGroup = deckViewPanel.AddComponent<CanvasGroup>();

        closeButton.onClick.AddListener(HideDeckView);
        deckViewPanel.SetActive(false);
    }
    
    public void ShowDeckView(List<CardData> deck, string title = "Инвентарь")
    {
        // Only in-progress animations are refused; a call while the panel is open and idle clears
        // and rebuilds the cards.
        if (isAnimating) return;
        
        if (Singleton<SoundSystem>.Instance)
            Singleton<SoundSystem>.Instance.ui_audioAS.PlayOneShot(inventoryOpenClips[Random.Range(0, inventoryOpenClips.Count)]);
        else if (altAS)
            altAS.PlayOneShot(inventoryOpenClips[Random.Range(0, inventoryOpenClips.Count)]);
        
        ClearCards();
        
        if (titleText != null)
            titleText.text = title;
        
        deckViewPanel.SetActive(true);
        
        if (player != null)
            player.BlockMovement();

        if (raycastblocker)
            raycastblocker.SetActive(true);
        
        if (Singleton<EventStateManager>.Instance)
            Singleton<EventStateManager>.Instance.IsInMenus = true;
        
        closeButton.interactable = false;
        isAnimating = true;
        
        // Alpha is reset to 0 so the fade-in starts from invisible even if the panel was already
        // showing.
        canvasGroup.alpha = 0;
        Sequence panelSequence = DOTween.Sequence();
        panelSequence.Append(canvasGroup.DOFade(1f, panelFadeDuration));
        activeAnimations.Add(panelSequence);
        
        for (int i = 0; i < deck.Count; i++)
        {
            CardUI card = Instantiate(cardPrefab, cardsContainer);
            card.Initialize(deck[i], false);
            card.SetAsDeckCard();
            
            // With a 0.1 delay, card i starts at i * 0.1 seconds, so in a ten-card deck the last
            // card starts at 0.9 and finishes at 1.05.
            Sequence cardSequence = card.AnimateAppearance(drawCardsClips[Random.Range(0, drawCardsClips.Count)], altAS, i * cardAppearanceDelay);
            activeAnimations.Add(cardSequence);
            
            spawnedCards.Add(card);
        }
        
        // Jumps the list back to the top for each opening.
        scrollRect.verticalNormalizedPosition = 1f;
        
        StartCoroutine(EnableCloseButtonAfterAnimation());
    }
    
    private System.Collections.IEnumerator EnableCloseButtonAfterAnimation()
    {
        yield return new WaitForSeconds(minAnimationTime);
        
        bool allAnimationsComplete = false;
        
        // Checked once per frame; null, killed and completed sequences all count as finished.
        while (!allAnimationsComplete)
        {
            allAnimationsComplete = true;
            
            foreach (var sequence in activeAnimations.ToArray())
            {
                if (sequence != null && sequence.IsActive() && !sequence.IsComplete())
                {
                    allAnimationsComplete = false;
                    break;
                }
            }
            
            yield return null;
        }
        
        // Cleared here so the next opening starts with an empty list.
        activeAnimations.Clear();
        
        closeButton.interactable = true;
        isAnimating = false;
    }
    
    public void HideDeckView()
    {
        // The hideCoroutine check stops a second close from starting while one is fading, and a
        // closed panel has nothing to close.
        if (isAnimating || hideCoroutine != null || !deckViewPanel.activeSelf) return;
        
        hideCoroutine = StartCoroutine(HideDeckViewRoutine());
    }
    
    private System.Collections.IEnumerator HideDeckViewRoutine()
    {
        closeButton.interactable = false;
        isAnimating = true;
        
        // Opening animations are already finished by this point, because HideDeckView refuses
        // while isAnimating is set; this kill covers anything still left running.
        foreach (var sequence in activeAnimations.ToArray())
        {
            if (sequence != null && sequence.IsActive())
            {
                sequence.Kill();
            }
        }
        
        activeAnimations.Clear();
        
        foreach (CardUI card in spawnedCards)
        {
            if (card != null)
            {
                card.StopAllAnimations();
            }
        }
        
        // Waits one frame after stopping the card animations before releasing the menu state and
        // fading.
        yield return null;
        
        if (raycastblocker)
            raycastblocker.SetActive(false);

        if (Singleton<EventStateManager>.Instance)
            Singleton<EventStateManager>.Instance.IsInMenus = false;
        
        if (Singleton<GameMenuManager>.Instance)
            Singleton<GameMenuManager>.Instance.ButtonClick();
        
        Sequence hideSequence = DOTween.Sequence();
        hideSequence.Append(canvasGroup.DOFade(0f, panelFadeDuration));
        
        // Deactivating the panel, destroying the cards, unblocking movement and clearing both
        // flags happen only when the fade completes.
        hideSequence.OnComplete(() =>
        {
            deckViewPanel.SetActive(false);
            ClearCards();
            
            if (player != null)
                player.UnblockMovement();
            
            isAnimating = false;
            hideCoroutine = null;
        });
        
        // Keeps the coroutine alive until the fade finishes.
        yield return hideSequence.WaitForCompletion();
    }
    
    private void ClearCards()
    {
        foreach (CardUI card in spawnedCards)
        {
            if (card != null)
            {
                card.StopAllAnimations();
                Destroy(card.gameObject);
            }
        }
        spawnedCards.Clear();
    }
    
    /// <summary>
    /// Opens the player's deck when the panel is closed and idle, and otherwise closes it unless an
    /// animation is running.
    /// </summary>
    private void ToggleDeckView(Player player)
    {
        if (!deckViewPanel.activeSelf && !isAnimating)
        {
            ShowDeckView(player.deck, "Колода карт");
        }
        else if (!isAnimating)
        {
            HideDeckView();
        }
    }
    
    public bool IsDeckViewActive()
    {
        // Counts as active during an animation as well, which covers the closing fade.
        return deckViewPanel.activeSelf || isAnimating;
    }
    
    private void OnDisable()
    {
        // If disabled mid-open or mid-close, the routines that end the animation never run, so the
        // panel is left open and ready to be closed again.
        if (hideCoroutine != null)
        {
            StopCoroutine(hideCoroutine);
            hideCoroutine = null;
        }
        isAnimating = false;
        closeButton.interactable = true;
        
        foreach (var sequence in activeAnimations)
        {
            if (sequence != null && sequence.IsActive())
            {
                sequence.Kill();
            }
        }
        activeAnimations.Clear();

        if (inputManager != null)
        {
            inputManager.OnInventoryPressed -= HideDeckView;
        }

        // Stops any fade still running on the panel's CanvasGroup.
        canvasGroup.DOKill();
    }
}
