/*
 * Shows one card's data, forwards clicks while the card is selectable, and plays its appear and
 * fly-away animations. Initialize fills the name, description, mana cost and image, preferring
 * localized strings and falling back to the plain ones. It then sets selectability and resets the
 * highlight. Both animation methods share currentSequence, so starting one kills the other.
 * isDestroyed, set in OnDestroy, stops late callbacks from touching a destroyed object.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class CardUI : MonoBehaviour
{
    [Header("UI References")]
    [SerializeField] private Image cardImage;
    [SerializeField] private TextMeshProUGUI cardNameText;
    [SerializeField] private TextMeshProUGUI descriptionText;
    [SerializeField] private TextMeshProUGUI manaText;
    [SerializeField] private Image backgroundImage;
    [SerializeField] private Button cardButton;
    
    [Header("Selection Settings")]
    [SerializeField] private Color normalColor = Color.white;
    [SerializeField] private Color selectedColor = Color.yellow;
    
    private CardData cardData;
    private Action<CardUI> onClickCallback;
    private bool isSelectable;
    /// <summary>
    /// Only one sequence is tracked; each animation method kills the running one before replacing
    /// it.
    /// </summary>
    private Sequence currentSequence;
    private bool isDestroyed;
    
    public CardData CardData => cardData;
    
    private void Awake()
    {
        if (cardButton != null)
        {
            // Registered once here, so calling Initialize again to reuse the card adds no
            // duplicate listeners.
            cardButton.onClick.AddListener(OnCardClicked);
        }
    }
    
    public void Initialize(CardData data, bool selectable = false)
    {
        cardData = data;
        isSelectable = selectable;
        
        if (cardNameText != null)
        {
            try
            {
                // A null or empty localized reference falls back to CardName, and so does any
                // exception the lookup throws.
                cardNameText.text = data.LocalizedCardName != null && !data.LocalizedCardName.IsEmpty 
                    ? data.LocalizedCardName.GetLocalizedString() 
                    : data.CardName;
            }
            catch
            {
                cardNameText.text = data.CardName;
            }
        }
        if (descriptionText != null)
        {
            try
            {
                descriptionText.text = data.LocalizedDescription != null && !data.LocalizedDescription.IsEmpty 
                    ? data.LocalizedDescription.GetLocalizedString() 
                    : data.Description;
            }
            catch { descriptionText.text = data.Description; }
        }
        if (manaText != null) manaText.text = data.Mana.ToString();
        // Card data without an image keeps whatever sprite is already shown, so a reused card can
        // keep the previous card's picture.
        if (cardImage != null && data.Image != null) cardImage.sprite = data.Image;
        
        // SetSelectable also syncs the button's interactable state, which the plain field
        // assignment above does not.
        SetSelectable(selectable);
        Deselect();
    }
    
    public void SetSelectable(bool selectable)
    {
        isSelectable = selectable;
        if (cardButton != null)
        {
            cardButton.interactable = selectable;
        }
    }
    
    public void SetOnClickCallback(Action<CardUI> callback)
    {
        onClickCallback = callback;
    }
    
    private void OnCardClicked()
    {
        // Clicks also reach this handler from the button; this check keeps unselectable cards from
        // firing the callback.
        if (!isSelectable) return;
        
        onClickCallback?.Invoke(this);
    }
    
    public void Select()
    {
        if (backgroundImage != null)
        {
            backgroundImage.color = selectedColor;
        }
    }
    
    public void Deselect()
    {
        if (backgroundImage != null)
        {
            backgroundImage.color = normalColor;
        }
    }
    
    public Sequence AnimateAppearance(AudioClip clip, AudioSource altAS, float delay = 0f)
    {
        if (currentSequence != null && currentSequence.IsActive())
        {
            currentSequence.Kill();
        }
        
        currentSequence = DOTween.Sequence();
        
        // When destroyed, an already-killed empty sequence is returned, so callers still get a
        // non-null Sequence whose IsActive is false.
        if (isDestroyed || this == null || gameObject == null)
        {
            currentSequence.Kill();
            return currentSequence;
        }
        
        // Starting at zero scale hides the card during the stagger delay that follows.
        transform.localScale = Vector3.zero;
        
        // With delay 0.3, the card grows to 1.1 over 0.1 seconds starting at 0.3, then settles to
        // 1 over 0.05 seconds, ending at 0.45.
        currentSequence.AppendInterval(delay);
        
        currentSequence.Append(transform.DOScale(1.1f, 0.1f).SetEase(Ease.OutBack));
        
        currentSequence.Append(transform.DOScale(1f, 0.05f));
        
        currentSequence.OnPlay(() =>
        {
            // The shared UI audio source is preferred; altAS is the fallback, and with neither the
            // card appears silently.
            if (!isDestroyed && Singleton<SoundSystem>.Instance != null)
            {
                Singleton<SoundSystem>.Instance.ui_audioAS.PlayOneShot(clip);
            }
            else if (!isDestroyed && altAS != null)
            {
                altAS.PlayOneShot(clip);
            }
        });
        
        // Killing the sequence partway snaps the card to full size rather than leaving it small or
        // invisible.
        currentSequence.OnKill(() =>
        {
            if (!isDestroyed && this != null && gameObject != null)
            {
                transform.localScale = Vector3.one;
            }
        });
        
        return currentSequence;
    }
    
    public Sequence AnimateFlyToTarget(Vector3 targetPosition)
    {
        if (currentSequence != null && currentSequence.IsActive())
        {
            currentSequence.Kill();
        }
        
        currentSequence = DOTween.Sequence();
        
        if (isDestroyed || this == null || gameObject == null)
        {
            currentSequence.Kill();
            return currentSequence;
        }
        
        // The move, the shrink to half size and the fade all run together for 0.8 seconds; InBack
        // dips back slightly before travelling.
        currentSequence.Join(transform.DOMove(targetPosition, 0.8f).SetEase(Ease.InBack));
        
        currentSequence.Join(transform.DOScale(0.5f, 0.8f));
        
        CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
        if (canvasGroup == null)
        {
            // A CanvasGroup is added on demand so the fade covers the card and all its children.
            canvasGroup = gameObject.AddComponent<CanvasGroup>();
        }
        currentSequence.Join(canvasGroup.DOFade(0f, 0.8f));
        
        return currentSequence;
    }
    
    public void StopAllAnimations()
    {
        if (currentSequence != null && currentSequence.IsActive())
        {
            currentSequence.Kill();
            currentSequence = null;
        }
        
        // Also stops tweens on the transform that are not part of currentSequence.
        transform.DOKill();
    }
    
    public void SetAsDeckCard()
    {
        SetSelectable(false);
    }
    
    public void SetAsRewardCard()
    {
        SetSelectable(true);
    }
    
    private void OnDestroy()
    {
        // Set before stopping, so the OnKill callback that the stop triggers skips the transform
        // reset.
        isDestroyed = true;
        StopAllAnimations();
    }
}
