/*
 * Presents a story card: Setup fills its texts, progress and image, ShowInCenter grows it at a
 * centre point and reveals a continue button, and clicking that button flies it to its resting
 * spot before invoking OnContinue. isInCenter spans from ShowInCenter to the click and isFlying
 * covers the flight, so hover effects apply only once the card has landed. Sound clips are picked
 * at random from the serialized lists, and canvas cameras come from the scene's CameraCards
 * object.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StoryCardView : MonoBehaviour
{
    [SerializeField] List<AudioClip> drawCardClips;
    [SerializeField] List<AudioClip> discardCardClips;
    
    [Header("3D References")]
    [SerializeField] private TMP_Text title; 
    [SerializeField] private TMP_Text description; 
    [SerializeField] private TMP_Text objectiveText;
    [SerializeField] private TMP_Text progressText;
    [SerializeField] private TMP_Text evidenceText;
    [SerializeField] private SpriteRenderer cardImage;

    [Header("UI Elements - World Space")]
    [SerializeField] private Button continueButton;
    [SerializeField] private Canvas cardCanvas;
    [SerializeField] private RectTransform buttonRectTransform;
        
    [SerializeField] private Vector3 selectionOffset = Vector3.zero;
    [SerializeField] private float selectionScale = 1.1f;
    [SerializeField] private Canvas canvas;
        
    private Vector3 originalPosition;
    private Vector3 originalScale;
    private Vector3 targetPosition;
    private Vector3 targetScale;
    /// <summary>
    /// Hover is ignored while the card is in the center or flying to its spot, so the hover tweens
    /// never fight the center animation.
    /// </summary>
    private bool isHovered = false;
    private bool isInCenter = false;
    private bool isFlying = false;
    
    private StoryCardData currentCardData;
    
    public StoryCardData CardData { get; private set; }
    public Action OnContinue { get; set; }
    
    /// <summary>
    /// Start runs after the creator has already called Setup and ShowInCenter on a fresh instance,
    /// but before the button appears 0.5 seconds later, so the click listener is in place in time.
    /// </summary>
    private void Start()
    {
        // Настроим Canvas и кнопку для World Space
        SetupCanvasWorldSpace();
        SetupButtonWorldSpace();
    }
    
    private void SetupCanvasWorldSpace()
    {
        if (cardCanvas != null)
        {
            // Используем CameraCards
            var cameraCards = FindAnyObjectByType<CameraCards>();
            Camera cameraCardsComponent = cameraCards?.GetComponent<Camera>();
            
            if (cameraCardsComponent != null)
            {
                cardCanvas.worldCamera = cameraCardsComponent;
                Debug.Log($"StoryCardView: установлена камера {cameraCardsComponent.name}");
            }
            else
            {
                Debug.LogWarning("StoryCardView: CameraCards не найден!");
            }
        }
    }
    
    private void SetupButtonWorldSpace()
    {
        if (continueButton != null)
        {
            continueButton.onClick.AddListener(OnContinueButtonClicked);
        }
    }
    public void Setup(StoryCardData storyCard)
    {
        CardData = storyCard;
        // Both properties hold the same data; the evidence display reads currentCardData, so
        // calling UpdateEvidenceDisplay before Setup does nothing.
        currentCardData = storyCard;
        title.text = storyCard.LocalizedCardName.GetLocalizedString();
        description.text = storyCard.DescriptionLocalized.GetLocalizedString();
        objectiveText.text = storyCard.ObjectiveLocalized.GetLocalizedString();
            
        UpdateProgress(storyCard.CurrentProgress, storyCard.RequiredProgress);
        
        // This sets the separate canvas field's camera; cardCanvas gets its camera later in Start.
        canvas.worldCamera = FindAnyObjectByType<CameraCards>().GetComponent<Camera>();
        
        if (cardImage != null && storyCard.Image != null)
        {
            cardImage.sprite = storyCard.Image;
        }
    }
        
    /// <summary>
    /// The card starts at zero scale at centerPosition and grows to centerScale over 0.5 s with an
    /// overshooting ease; the final pose is only stored here and used after the continue click.
    /// </summary>
    public void ShowInCenter(Vector3 centerPosition, Vector3 centerScale, Vector3 finalPosition, Vector3 finalScale)
    {
        isInCenter = true;
        targetPosition = finalPosition;
        targetScale = finalScale;
            
        // Перемещаем в центр экрана
        transform.position = centerPosition;
        transform.localScale = Vector3.zero;
            
        // Анимация появления в центре
        transform.DOScale(centerScale, 0.5f).SetEase(Ease.OutBack)
            .OnComplete(() => {
                ShowContinueButton();
            });
        
        // Random.Range with integers excludes its upper bound, so with three clips the index is 0,
        // 1 or 2.
        Singleton<SoundSystem>.Instance.ui_audioAS.PlayOneShot(drawCardClips[
            UnityEngine.Random.Range(0, drawCardClips.Count)]);
    }
        
    private void ShowContinueButton()
    {
        if (continueButton != null)
        { 
            continueButton.gameObject.SetActive(true);
        }
    }
        
    /// <summary>
    /// With a RectTransform assigned, the button shrinks over 0.2 s before deactivating; otherwise
    /// it is hidden at once.
    /// </summary>
    private void HideContinueButton()
    {
        if (continueButton != null)
        {
            if (buttonRectTransform != null)
            {
                // Анимация уменьшения кнопки
                buttonRectTransform.DOScale(Vector3.zero, 0.2f)
                    .OnComplete(() => {
                        continueButton.gameObject.SetActive(false);
                    });
            }
            else
            {
                continueButton.gameObject.SetActive(false);
            }
        }
    }
        
    public void OnContinueButtonClicked()
    {
        // Clearing isInCenter first makes repeat clicks, including SimulateContinueClick, return
        // here, so the card cannot start a second flight.
        if (!isInCenter) return;
            
        isInCenter = false;
        Singleton<GameMenuManager>.Instance.ButtonClick();
        Singleton<SoundSystem>.Instance.StopNarrator();
        // Скрываем кнопку с анимацией
        HideContinueButton();
        
        AnimateToTargetPosition();
        
        Singleton<SoundSystem>.Instance.ui_audioAS.PlayOneShot(discardCardClips[
            UnityEngine.Random.Range(0, discardCardClips.Count)]);
    }
        
    /// <summary>
    /// Move and scale run joined over 0.8 s; the callback runs only after both finish, so
    /// OnContinue fires once the card has landed.
    /// </summary>
    private void AnimateToTargetPosition()
    {
        isFlying = true;
        Sequence sequence = DOTween.Sequence();
        
        sequence.Append(transform.DOMove(targetPosition, 0.8f).SetEase(Ease.OutBack));
        sequence.Join(transform.DOScale(targetScale, 0.8f).SetEase(Ease.OutBack));
        
        sequence.OnComplete(() => {
            // The resting pose is saved only after landing, and hover offsets from it.
            originalPosition = transform.localPosition;
            originalScale = transform.localScale;
            isFlying = false;
            
            OnContinue?.Invoke();
        });
    }
        
    /// <summary>
    /// For current 2 and required 5 the text reads "2/5"; the evidence count is refreshed on every
    /// call as well.
    /// </summary>
    public void UpdateProgress(int current, int required)
    {
        if (progressText != null)
        {
            progressText.text = $"{current}/{required}";
        }
        UpdateEvidenceDisplay();
    }

    public void UpdateEvidenceDisplay()
    {
        if (evidenceText != null && currentCardData != null)
        {
            // A RequiredEvidence of zero or less hides the evidence text; otherwise it shows the
            // player's evidence against it, using 0 when ResourcesSystem has no instance, e.g.
            // "0/3".
            if (currentCardData.RequiredEvidence > 0)
            {
                int current = Singleton<graphtest.ResourcesSystem>.Instance?.Evidence ?? 0;
                evidenceText.text = $"{current}/{currentCardData.RequiredEvidence}";
                evidenceText.gameObject.SetActive(true);
            }
            else
            {
                evidenceText.gameObject.SetActive(false);
            }
        }
    }
        
    /// <summary>
    /// Unity calls this when the pointer enters the card's collider. Hover lifts by selectionOffset
    /// from the saved local position and scales by selectionScale, e.g. (1,1,1) becomes
    /// (1.1,1.1,1.1) with the default 1.1.
    /// </summary>
    private void OnMouseEnter()
    {
        if (isHovered || isInCenter || isFlying) return;
        if (!CanInteract()) return;
        
        isHovered = true;
        
        transform.DOLocalMove(originalPosition + selectionOffset, 0.3f);
        transform.DOScale(originalScale * selectionScale, 0.3f);
    }
        
    /// <summary>
    /// Exit checks neither isFlying nor CanInteract, so a started hover eases back to the saved
    /// pose even if an event or menu opened meanwhile.
    /// </summary>
    private void OnMouseExit()
    {
        if (!isHovered || isInCenter) return;
            
        isHovered = false;
            
        transform.DOLocalMove(originalPosition, 0.3f);
        transform.DOScale(originalScale, 0.3f);
    }
        
    [ContextMenu("Simulate Continue Click")]
    public void SimulateContinueClick()
    {
        OnContinueButtonClicked();
    }
    
    /// <summary>
    /// Interaction is refused when no EventStateManager exists, an event is active, or a menu is
    /// open.
    /// </summary>
    private bool CanInteract()
    {
        return Singleton<EventStateManager>.Instance != null && !Singleton<EventStateManager>.Instance.IsEventActive &&
               !Singleton<EventStateManager>.Instance.IsInMenus;
    }
    
    /// <summary>
    /// Removes the listener that SetupButtonWorldSpace added.
    /// </summary>
    private void OnDestroy()
    {
        if (continueButton != null)
        {
            continueButton.onClick.RemoveListener(OnContinueButtonClicked);
        }
    }
    
    /// <summary>
    /// Repeats the lookup from SetupCanvasWorldSpace without logging, leaving cardCanvas's camera
    /// unchanged when no CameraCards camera is found.
    /// </summary>
    public void UpdateCamera()
    {
        if (cardCanvas != null)
        {
            var cameraCards = FindAnyObjectByType<CameraCards>();
            Camera cameraCardsComponent = cameraCards?.GetComponent<Camera>();
            
            if (cameraCardsComponent != null)
            {
                cardCanvas.worldCamera = cameraCardsComponent;
            }
        }
    }
}
