/*
 * Drives the in-game HUD: movement points, keys, evidence, health, character stats and portrait,
 * plus the end-turn button. At Start it records the home positions of the movable UI elements and
 * builds the end-turn pulse tween. It then subscribes to ResourcesSystem and the GameManager's
 * player, retrying every second until each of them exists. Whenever movement points change, the
 * end-turn button's colour, pulse, shake and scale are updated, and at zero points it spawns a
 * localized popup. End-turn requests come from the button or from the InputManager's skip event
 * and are latched until SetActiveEndButton is called. HideGameUI and ShowGameUI slide the
 * registered elements away and back while fading a dim overlay.
 */
using UnityEngine;
using UnityEngine.UI;
using DamageNumbersPro;
using TMPro;
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.Localization;

namespace graphtest
{
    public class UIManager : Singleton<UIManager>
    {
        public InputManager inputManager;

        [Header("Basic UI")]
        public TextMeshProUGUI movementPointsText;
        public TextMeshProUGUI keysText;
        public TextMeshProUGUI evidenceText;
        public Button endTurnButton;

        [Header("End Turn Button Visuals")]
        [SerializeField] private RectTransform buttonRectTransform;
        [SerializeField] private Image endTurnButtonImage;
        [SerializeField] private DamageNumberGUI endTurnDN;
        [SerializeField] private LocalizedString localizedEndTurnDN;

        [SerializeField] private Color normalButtonColor = Color.white;
        [SerializeField] private Color zeroActionPointsColor = new Color(1f, 0.6f, 0.6f, 1f);
        [SerializeField] private Color pulseColor = new Color(1f, 0.4f, 0.4f, 1f);
        [SerializeField] private float pulseDuration = 0.8f;
        [SerializeField] private float pulseScale = 1.1f;
        [SerializeField] private bool enablePulseEffect = true;
        [SerializeField] private bool enableColorChange = true;
        [SerializeField] private bool enableShakeEffect = true;
        [SerializeField] private float shakeStrength = 5f;
        [SerializeField] private float shakeDuration = 0.5f;

        /// <summary>
        /// Created once with auto-kill disabled, so it can be paused and restarted many times. It
        /// is killed only in OnDestroy.
        /// </summary>
        private Sequence pulseSequence;
        private Tween shakeTween;
        /// <summary>
        /// Captured in InitializeEndTurnButtonVisuals. Every reset of the button's scale or colour
        /// returns to these values.
        /// </summary>
        private Vector3 originalButtonScale;
        private Color originalButtonColor;

        [SerializeField] private CanvasGroup screenDim;
        [Header("Event System UI")]
        [SerializeField] private List<RectTransform> gameUIElements = new List<RectTransform>();
        [SerializeField] private Vector2 hiddenUIOffset = new Vector2(0, -200f);
        [SerializeField] private float uiAnimationDuration = 0.3f;
        [SerializeField] private float dimAlpha = 0.5f;

        [Header("Animated Texts")]
        public AnimatedText animatedMovementText; 
        public AnimatedText animatedKeysText;
        public AnimatedText animatedEvidenceText;
        public AnimatedText animatedHealthText;

        [Header("TMP")]
        [SerializeField] private TMP_Text healthText;
        [SerializeField] private Slider healthSlider;

        [Header("CharacterUI")]
        [SerializeField] private Image portraitImage;
        [SerializeField] private TMP_Text strenghtText;
        [SerializeField] private TMP_Text agilityText;
        [SerializeField] private TMP_Text intelligenceText;
        [SerializeField] private TMP_Text willpowerText;
        [SerializeField] private TMP_Text eloquenceText;

        private Player player;
        private int currentMovementPoints;
        private int maxMovementPoints;

        /// <summary>
        /// Latch that blocks repeated end-turn requests after a successful one. Only
        /// SetActiveEndButton clears it.
        /// </summary>
        private bool EndTurnButtonPressed = false;

        // Словарь для хранения оригинальных позиций UI-элементов
        private Dictionary<RectTransform, Vector2> originalPositions = new Dictionary<RectTransform, Vector2>();
        /// <summary>
        /// Guards HideGameUI and ShowGameUI so each only runs when it actually changes the state.
        /// This stops the offset from being applied twice.
        /// </summary>
        private bool isUIVisible = true;

        /// <summary>
        /// Subscribes only if inputManager was assigned before enabling. OnDisable unsubscribes
        /// under the same check.
        /// </summary>
        private void OnEnable()
        {
            if (inputManager != null)
            {
                inputManager.OnSkipTurnPressed += OnEndTurnButtonClick;
            }
        }

        private void OnDisable()
        {
            if (inputManager != null)
            {
                inputManager.OnSkipTurnPressed -= OnEndTurnButtonClick;
            }
        }

        /// <summary>
        /// Positions are recorded here, before any HideGameUI call, so ShowGameUI has the true home
        /// positions to return to.
        /// </summary>
        private void Start()
        {
            foreach (var element in gameUIElements)
            {
                if (element != null)
                {
                    originalPositions[element] = element.anchoredPosition;
                }
            }

            // Registers the end-turn button as a movable element if it was not listed, so it
            // slides with the rest of the HUD.
            if (endTurnButton != null && !gameUIElements.Contains(endTurnButton.GetComponent<RectTransform>()))
            {
                AddUIElement(endTurnButton.GetComponent<RectTransform>());
            }

            InitializeEndTurnButtonVisuals();
            SubscribeToResourceEvents();
            SubscribeToPlayerEvents();
        }

        /// <summary>
        /// The Image from the Inspector is replaced by the button's own Image, and one is added if
        /// the button has none. The pulse sequence is built only when pulsing is enabled.
        /// </summary>
        private void InitializeEndTurnButtonVisuals()
        {
            if (endTurnButton != null)
            {
                endTurnButtonImage = endTurnButton.GetComponent<Image>();
                if (endTurnButtonImage == null)
                {
                    endTurnButtonImage = endTurnButton.gameObject.AddComponent<Image>();
                }

                originalButtonScale = endTurnButton.transform.localScale;
                originalButtonColor = endTurnButtonImage.color;

                if (enablePulseEffect)
                {
                    // Each half of pulseDuration tweens the colour one way, and the infinite Yoyo
                    // loop plays the sequence back and forth. It starts paused until points reach
                    // zero.
                    pulseSequence = DOTween.Sequence()
                        .Append(endTurnButtonImage.DOColor(pulseColor, pulseDuration / 2))
                        .Append(endTurnButtonImage.DOColor(zeroActionPointsColor, pulseDuration / 2))
                        .SetLoops(-1, LoopType.Yoyo)
                        .SetAutoKill(false)
                        .Pause();
                }
            }
        }

        /// <summary>
        /// Until the ResourcesSystem instance exists, this method reschedules itself every second.
        /// Once subscribed, it pushes the current totals immediately so the text is correct before
        /// any change occurs.
        /// </summary>
        private void SubscribeToResourceEvents()
        {
            if (Singleton<ResourcesSystem>.Instance != null)
            {
                Singleton<ResourcesSystem>.Instance.OnKeysChanged += UpdateKeysUI;
                Singleton<ResourcesSystem>.Instance.OnEvidenceChanged += UpdateEvidenceUI;

                UpdateKeysUI(Singleton<ResourcesSystem>.Instance.Keys);
                UpdateEvidenceUI(Singleton<ResourcesSystem>.Instance.Evidence);
            }
            else
            {
                Debug.LogWarning("ResourcesSystem instance not found. Retrying in 1 second...");
                Invoke(nameof(SubscribeToResourceEvents), 1f);
            }
        }

        /// <summary>
        /// Uses the same retry pattern for the GameManager player. The player reference is kept so
        /// OnDestroy can unsubscribe.
        /// </summary>
        private void SubscribeToPlayerEvents()
        {
            if (Singleton<GameManager>.Instance != null && Singleton<GameManager>.Instance.player != null)
            {
                player = Singleton<GameManager>.Instance.player;
                player.OnMovementPointsChanged += UpdateMovementPointsUI;

                UpdateMovementPointsUI(player.currentMovementPoints, player.maxMovementPoints);
            }
            else
            {
                Debug.LogWarning("Player not found. Retrying in 1 second...");
                Invoke(nameof(SubscribeToPlayerEvents), 1f);
            }
        }

        /// <summary>
        /// Unsubscribes from whatever was reached and kills both tweens, so neither of them runs
        /// against a destroyed button.
        /// </summary>
        private void OnDestroy()
        {
            if (Singleton<ResourcesSystem>.Instance != null)
            {
                Singleton<ResourcesSystem>.Instance.OnKeysChanged -= UpdateKeysUI;
                Singleton<ResourcesSystem>.Instance.OnEvidenceChanged -= UpdateEvidenceUI;
            }

            if (player != null)
            {
                player.OnMovementPointsChanged -= UpdateMovementPointsUI;
            }

            pulseSequence?.Kill();
            shakeTween?.Kill();
        }

        /// <summary>
        /// Writes to the TextMeshProUGUI on animatedMovementText if that is assigned, otherwise to
        /// movementPointsText. Only the current value is shown, although the maximum is stored too.
        /// </summary>
        private void UpdateMovementPointsUI(int currentPoints, int maxPoints)
        {
            currentMovementPoints = currentPoints;
            maxMovementPoints = maxPoints;

            string movementText = $"{currentPoints}";

            if (animatedMovementText != null)
            {
                animatedMovementText.GetComponent<TextMeshProUGUI>().text = movementText;
            }
            else if (movementPointsText != null)
            {
                movementPointsText.text = movementText;
            }

            UpdateEndTurnButtonVisuals(currentPoints);
        }

        /// <summary>
        /// "Zero" here means at or below 0. Colour, pulse and scale respond to any non-positive
        /// value, while the shake and popup need exactly 0.
        /// </summary>
        private void UpdateEndTurnButtonVisuals(int currentActionPoints)
        {
            if (endTurnButton == null || endTurnButtonImage == null) return;

            bool isZeroActionPoints = currentActionPoints <= 0;

            Vector3 oldpos = endTurnButton.transform.localPosition;

            if (enableColorChange)
            {
                endTurnButtonImage.color = isZeroActionPoints ? zeroActionPointsColor : originalButtonColor;
            }

            // The sequence is restarted only if it is not already playing, so repeated zero
            // updates do not reset it mid-cycle.
            if (enablePulseEffect && pulseSequence != null)
            {
                if (isZeroActionPoints)
                {
                    if (!pulseSequence.IsPlaying())
                    {
                        pulseSequence.Restart();
                    }
                }
                else
                {
                    // Pausing leaves the image at whatever mid-pulse colour it had, so the
                    // original colour is reapplied here. This overrides the colour-change step
                    // above.
                    pulseSequence.Pause();
                    endTurnButtonImage.color = originalButtonColor;
                }
            }

            if (enableShakeEffect && isZeroActionPoints && currentActionPoints == 0)
            {
                // The previous shake is completed first, putting the button back, so overlapping
                // shakes cannot leave it displaced.
                shakeTween?.Kill(true);
                oldpos = endTurnButton.transform.localPosition;
                // The position is read again after the previous shake has finished and is restored
                // on completion, because DOShakePosition can end slightly off its start.
                shakeTween = endTurnButton.transform.DOShakePosition(shakeDuration, shakeStrength)
                    .OnComplete(() => endTurnButton.transform.localPosition = oldpos);
                // Spawns a popup with the localized text each time points land exactly on 0.
                endTurnDN.SpawnGUI(buttonRectTransform, Vector2.zero, localizedEndTurnDN.GetLocalizedString());
            }

            // The button is held enlarged by pulseScale while points are not positive. For
            // example, a scale of (1,1,1) becomes (1.1,1.1,1.1).
            if (isZeroActionPoints)
            {
                endTurnButton.transform.localScale = originalButtonScale * pulseScale;
            }
            else
            {
                endTurnButton.transform.localScale = originalButtonScale;
            }
        }

        /// <summary>
        /// Same choice as for movement: the animated text's label wins over the plain field.
        /// </summary>
        private void UpdateKeysUI(int keysCount)
        {
            if (animatedKeysText != null)
            {
                animatedKeysText.GetComponent<TextMeshProUGUI>().text = $"{keysCount}";
            }
            else if (keysText != null)
            {
                keysText.text = $"{keysCount}";
            }
        }

        private void UpdateEvidenceUI(int evidenceCount)
        {
            if (animatedEvidenceText != null)
            {
                animatedEvidenceText.GetComponent<TextMeshProUGUI>().text = $"{evidenceCount}";
            }
            else if (evidenceText != null)
            {
                evidenceText.text = $"{evidenceCount}";
            }
        }

        /// <summary>
        /// Sets maxValue before value so the slider does not clamp the new value against the old
        /// maximum.
        /// </summary>
        public void UpdateHealth(int currentHealth, int maxHealth)
        {
            if (healthText != null)
            {
                healthText.text = $"{currentHealth}";
            }
            if (healthSlider != null)
            { 
                healthSlider.maxValue = maxHealth;
                healthSlider.value = currentHealth;
            }
        }

        /// <summary>
        /// Each stat label is updated only if it is assigned. The player argument is dereferenced
        /// for each assigned label, so it must not be null when any label exists.
        /// </summary>
        public void UpdateCharacteristics(Player player)
        {
            if (strenghtText != null)
            {
                strenghtText.text = $"{player.Strenght}";
            }
            if (agilityText != null)
            {
                agilityText.text = $"{player.Agility}";
            }
            if (intelligenceText != null)
            {
                intelligenceText.text = $"{player.Intelligence}";
            }
            if (willpowerText != null)
            {
                willpowerText.text = $"{player.Willpower}";
            }
            if (eloquenceText != null)
            {
                eloquenceText.text = $"{player.Eloquence}";
            }
        }

        public void SetPortrait(Sprite icon)
        {
            if (portraitImage != null)
            {
                portraitImage.sprite = icon;
            }
        }

        public void OnEndTurnButtonClick()
        {
            if (EndTurnButtonPressed)
                return;
            if (MatchSetupSystem.Instance != null)
            {
                // A turn can end only outside battle, outside menus and events, and during the
                // player phase.
                bool canEndTurn = !MatchSetupSystem.Instance.isBattle &&
                                  !EventStateManager.Instance.IsInMenus &&
                                  !EventStateManager.Instance.IsEventActive &&
                                  PhaseManager.Instance.GetCurrentPhase() == GamePhase.PlayerPhase;

                Debug.Log($"Попытка завершения хода: isBattle={MatchSetupSystem.Instance.isBattle}, " +
                         $"IsInMenus={EventStateManager.Instance.IsInMenus}, " +
                         $"IsEventActive={EventStateManager.Instance.IsEventActive}, " +
                         $"canEndTurn={canEndTurn}");

                if (canEndTurn)
                {
                    // The latch is set only after a successful request. A refused click leaves it
                    // clear so the player can try again.
                    GameManager.Instance.EndPlayerTurn();
                    EndTurnButtonPressed = true;
                }
                else
                {
                    Debug.LogWarning("Нельзя завершить ход: активен бой или событие");
                }
            }
        }

        public void SetActiveEndButton()
        {
            EndTurnButtonPressed = false;
        }

        /// <summary>
        /// Each element moves by hiddenUIOffset from wherever it is now. For example, a resting
        /// position of (0, 50) slides to (0, -150).
        /// </summary>
        public void HideGameUI()
        {
            if (!isUIVisible) return;

            if (screenDim != null)
            {
                screenDim.DOFade(dimAlpha, uiAnimationDuration);
            }

            foreach (var element in gameUIElements)
            {
                if (element != null)
                {
                    element.DOAnchorPos(element.anchoredPosition + hiddenUIOffset, uiAnimationDuration).SetEase(Ease.OutQuad);
                }
            }

            isUIVisible = false;
            Debug.Log("Game UI hidden during event");
        }

        /// <summary>
        /// Elements are returned to their recorded home positions. Any element without a recorded
        /// entry stays where it is.
        /// </summary>
        public void ShowGameUI()
        {
            if (isUIVisible) return;

            if (screenDim != null)
            {
                screenDim.DOFade(0f, uiAnimationDuration);
            }

            foreach (var element in gameUIElements)
            {
                if (element != null && originalPositions.ContainsKey(element))
                {
                    element.DOAnchorPos(originalPositions[element], uiAnimationDuration).SetEase(Ease.OutQuad);
                }
            }

            isUIVisible = true;
            Debug.Log("Game UI shown after event");
        }

        /// <summary>
        /// Duplicates are ignored. The home position recorded is the element's position at the time
        /// of the call.
        /// </summary>
        public void AddUIElement(RectTransform uiElement)
        {
            if (!gameUIElements.Contains(uiElement))
            {
                gameUIElements.Add(uiElement);
                originalPositions[uiElement] = uiElement.anchoredPosition;
            }
        }

        public void RemoveUIElement(RectTransform uiElement)
        {
            gameUIElements.Remove(uiElement);
            originalPositions.Remove(uiElement);
        }

        /// <summary>
        /// Disabling the button also stops the pulse and restores the button's original colour and
        /// scale. This clears any zero-points styling.
        /// </summary>
        public void SetEndTurnButtonInteractable(bool interactable)
        {
            if (endTurnButton != null)
            {
                endTurnButton.interactable = interactable;

                if (!interactable)
                {
                    pulseSequence?.Pause();
                    endTurnButtonImage.color = originalButtonColor;
                    endTurnButton.transform.localScale = originalButtonScale;
                }
            }
        }

        /// <summary>
        /// Delegates to GraphManager only if its instance exists.
        /// </summary>
        private void DebugCheckConnections()
        {
            if (GraphManager.Instance != null)
            {
                GraphManager.Instance.DebugCheckAllConnections();
            }
        }
    }
}
