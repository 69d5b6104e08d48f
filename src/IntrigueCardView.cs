/*
 * Shows an intrigue card: it appears in the middle of the screen, waits for the continue button,
 * then moves to its board spot and reacts to hover. Setup fills name, description, chaos value and
 * image. ShowInCenter stores the board target, grows the card from zero and reveals the button; a
 * click while centred hides the button, tweens to the stored target and on completion records that
 * spot as the hover baseline before calling OnContinue. Start binds the canvas camera and the
 * button listener, and OnDestroy removes the listener.
 */
using System;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;

public class IntrigueCardView : MonoBehaviour
{
    #region Fields

    [SerializeField] private List<AudioClip> drawCardClips;
    [SerializeField] private List<AudioClip> discardCardClips;
    
    [Header("3D References")]
    [SerializeField] private TMP_Text title;
    [SerializeField] private TMP_Text description;
    [SerializeField] private TMP_Text chaosValueText;
    [SerializeField] private SpriteRenderer cardImage;
    
    [Header("UI Elements - World Space")]
    [SerializeField] private Button continueButton;
    [SerializeField] private Canvas cardCanvas;
    [SerializeField] private RectTransform buttonRectTransform;
    [SerializeField] private Canvas canvas;

    /// <summary>
    /// Added to the baseline local position while hovered; zero leaves the card in place.
    /// </summary>
    [SerializeField] private Vector3 selectionOffset = Vector3.zero;
    /// <summary>
    /// Multiplies the baseline scale on hover, so a baseline of 1 becomes 1.1.
    /// </summary>
    [SerializeField] private float selectionScale = 1.1f;

    /// <summary>
    /// Hover baseline; set only when the move to the target position finishes.
    /// </summary>
    private Vector3 originalPosition;
    private Vector3 originalScale;
    private Vector3 targetPosition;
    private Vector3 targetScale;
    private bool isHovered = false;
    /// <summary>
    /// True from ShowInCenter until the continue click; while set, hover is ignored and a click is
    /// accepted.
    /// </summary>
    private bool isInCenter = false;

    public IntrigueCardData CardData { get; private set; }
    public System.Action OnContinue { get; set; }

    #endregion

    #region Unity Methods

    private void Start()
    {
        SetupCanvasWorldSpace();
        SetupButtonWorldSpace();
    }

    #endregion

    #region Setup Methods

    private void SetupCanvasWorldSpace()
    {
        if (cardCanvas != null)
        {
            var cameraCards = FindAnyObjectByType<CameraCards>();
            // The null-conditional keeps a missing CameraCards from throwing here and leads to the
            // warning below.
            Camera cardsCam = cameraCards?.GetComponent<Camera>();
            
            if (cardsCam != null)
            {
                cardCanvas.worldCamera = cardsCam;
                Debug.Log($"IntrigueCardView: установлена камера {cardsCam.name}");
            }
            else
            {
                Debug.LogWarning("IntrigueCardView: CameraCards не найден!");
            }
        }
    }

    private void SetupButtonWorldSpace()
    {
        if (continueButton != null)
        {
            // Start runs once, so the listener is added once; OnDestroy removes it.
            continueButton.onClick.AddListener(OnContinueButtonClicked);
        }
    }

    public void Setup(IntrigueCardData intrigueCard)
    {
        CardData = intrigueCard;
        
        title.text = intrigueCard.LocalizedCardName.GetLocalizedString();
        description.text = intrigueCard.DescriptionLocalized.GetLocalizedString();
        chaosValueText.text =  $"{intrigueCard.ChaosValue}";
        canvas.worldCamera = FindAnyObjectByType<CameraCards>().GetComponent<Camera>();


        // Устанавливаем изображение карты
        if (cardImage != null && intrigueCard.Image != null)
        {
            cardImage.sprite = intrigueCard.Image;
        }
    }

    /// <summary>
    /// Показывает карту в центре экрана
    /// </summary>
    /// <param name="centerPosition">Позиция центра (экранные координаты)</param>
    /// <param name="centerScale">Масштаб в центре</param>
    /// <param name="finalPosition">Финальная позиция на доске</param>
    /// <param name="finalScale">Финальный масштаб</param>
    public void ShowInCenter(Vector3 centerPosition, Vector3 centerScale, Vector3 finalPosition, Vector3 finalScale)
    {
        isInCenter = true;
        // Kept for the click; nothing moves toward them until OnContinueButtonClicked runs.
        targetPosition = finalPosition;
        targetScale = finalScale;

        // Устанавливаем начальное состояние синхронно, без задержки кадра
        this.transform.position = centerPosition;
        this.transform.localScale = Vector3.zero;
        // Ease.OutBack overshoots centerScale slightly before settling, and the continue button
        // appears only once the grow finishes.
        this.transform.DOScale(centerScale, 0.5f).SetEase(Ease.OutBack).OnComplete(() => ShowContinueButton());

        // The int overload of Random.Range excludes the upper bound, so with three clips any index
        // from 0 to 2 can play.
        Singleton<SoundSystem>.Instance.ui_audioAS.PlayOneShot(drawCardClips[UnityEngine.Random.Range(0, drawCardClips.Count)]);


    }

    #endregion

    #region UI Management

    private void ShowContinueButton()
    {
        if (continueButton != null)
        {
            continueButton.gameObject.SetActive(true);
        }
    }

    private void HideContinueButton()
    {
        if (continueButton != null)
        {
            // Анимируем исчезновение кнопки
            if (buttonRectTransform != null)
            {
                // The button shrinks over 0.2 s and is switched off only after the tween ends.
                buttonRectTransform.DOScale(Vector3.zero, 0.2f).OnComplete(() =>
                {
                    continueButton.gameObject.SetActive(false);
                });
            }
            else
            {
                // Without a rect transform reference the button is switched off at once.
                continueButton.gameObject.SetActive(false);
            }
        }
    }

    #endregion

    #region Input Handling

    public void OnContinueButtonClicked()
    {
        // Clearing the flag right after this check makes any further click before the next
        // ShowInCenter do nothing.
        if (!isInCenter) return;

        isInCenter = false;
        Singleton<GameMenuManager>.Instance.ButtonClick();
        Singleton<SoundSystem>.Instance.StopNarrator();
        
        // Скрываем кнопку
        HideContinueButton();
        
        // Анимация перехода на устойчивую позицию
        AnimateToTargetPosition();

        // Same random pick as the draw sound, taken from the discard clips.
        Singleton<SoundSystem>.Instance.ui_audioAS.PlayOneShot(discardCardClips[UnityEngine.Random.Range(0, discardCardClips.Count)]);
        
    }

    private void AnimateToTargetPosition()
    {
        var sequence = DOTween.Sequence();
        
        // Анимация движения
        sequence.Append(this.transform.DOMove(targetPosition, 0.8f).SetEase(Ease.OutBack));
        // Join runs the scale alongside the move, so both take the same 0.8 s.
        sequence.Join(this.transform.DOScale(targetScale, 0.8f).SetEase(Ease.OutBack));
        
        sequence.OnComplete(() =>
        {
            // Сохраняем оригинальные позиции для анимации при наведении
            originalPosition = transform.localPosition;
            // Local values are saved even though the move tween works in world position; the hover
            // tweens use these local ones.
            originalScale = transform.localScale;
            
            // Вызываем событие завершения
            OnContinue?.Invoke();
        });
    }

    /// <summary>
    /// Публичный метод для эмуляции нажатия (для отладки)
    /// </summary>
    [ContextMenu("Simulate Continue Click")]
    public void SimulateContinueClick()
    {
        OnContinueButtonClicked();
    }

    #endregion

    #region Mouse Interaction

    private void OnMouseEnter()
    {
        // Skipped while the card waits in the centre, and when already hovered so the raise tween
        // is not restarted.
        if (isHovered || isInCenter) return;
        if (!CanInteract()) return;

        isHovered = true;
        
        transform.DOLocalMove(originalPosition + selectionOffset, 0.3f);
        transform.DOScale(originalScale * selectionScale, 0.3f);
    }

    private void OnMouseExit()
    {
        // No CanInteract check here, so a hovered card always returns when the pointer leaves.
        if (!isHovered || isInCenter) return;

        isHovered = false;
        
        transform.DOLocalMove(originalPosition, 0.3f);
        transform.DOScale(originalScale, 0.3f);
    }

    private bool CanInteract()
    {
        // Interaction needs the state manager present, no active event and no open menu.
        return Singleton<EventStateManager>.Instance != null && 
               !Singleton<EventStateManager>.Instance.IsEventActive &&
               !Singleton<EventStateManager>.Instance.IsInMenus;
    }

    #endregion

    #region Cleanup

    void OnDestroy()
    {
        // Отписка от событий
        if (continueButton != null)
        {
            continueButton.onClick.RemoveListener(OnContinueButtonClicked);
        }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Обновляет связь с камерой (для случаев, когда камера была создана позже)
    /// </summary>
    public void UpdateCamera()
    {
        // Same lookup as SetupCanvasWorldSpace, but silent when no camera is found.
        if (cardCanvas != null)
        {
            var cameraCards = FindAnyObjectByType<CameraCards>();
            Camera cardsCam = cameraCards?.GetComponent<Camera>();
            
            if (cardsCam != null)
            {
                cardCanvas.worldCamera = cardsCam;
            }
        }
    }

    #endregion
}
