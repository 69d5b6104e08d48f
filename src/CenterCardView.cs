/*
 * Shows a story or intrigue card as a pop-up that fades and scales in on Start. Either Setup
 * overload copies the card's name, description and sprite and stores a callback. The continue
 * button fades and shrinks the card, then runs the callback and destroys the object.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CenterCardView : MonoBehaviour
{
    [Header("UI References")]

    [SerializeField] private TMP_Text titleText;
    [SerializeField] private TMP_Text descriptionText;
    [SerializeField] private Image cardImage;
    [SerializeField] private Button continueButton;
    [SerializeField] private CanvasGroup canvasGroup;

    /// <summary>
    /// Set by Setup and invoked only after the closing tween completes, just before the object is
    /// destroyed.
    /// </summary>
    private System.Action onContinue;

    void Start()
    {
        continueButton.onClick.AddListener(OnContinue);

        canvasGroup.alpha = 0;
        transform.localScale = Vector3.zero;

        canvasGroup.DOFade(1, 0.3f);
        transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack);
    }

    public void Setup(StoryCardData storyCard, System.Action onContinueCallback)
    {
        titleText.text = storyCard.CardName;
        descriptionText.text = storyCard.Description;
        cardImage.sprite = storyCard.Image;
        onContinue = onContinueCallback;
    }
    
    public void Setup(IntrigueCardData intrigueCard, System.Action onContinueCallback)
    {
        titleText.text = intrigueCard.CardName;
        descriptionText.text = intrigueCard.Description;
        cardImage.sprite = intrigueCard.Image;
        onContinue = onContinueCallback;
    }
    

    private void OnContinue()
    {
        canvasGroup.DOFade(0, 0.2f);
        // The callback and Destroy wait for the 0.2 s scale tween to finish, so the closing
        // animation plays out before the caller moves on.
        transform.DOScale(Vector3.zero, 0.2f)
            .OnComplete(() =>
            {
                onContinue?.Invoke();
                Destroy(gameObject);
            });
    }
}
