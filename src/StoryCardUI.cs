/*
 * Displays a story card's name, description, objective and progress, and, when the card needs
 * evidence, the player's evidence against that need. Hover tweens work as in IntrigueCardUI.
 * Initialize keeps the card so that later UpdateProgress calls can refresh the evidence line,
 * which reads ResourcesSystem each time.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using UnityEngine.EventSystems;

public class StoryCardUI : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [Header("References")] 
    [SerializeField] private TMP_Text titleText;
    [SerializeField] private TMP_Text descriptionText;
    [SerializeField] private TMP_Text objectiveText;
    [SerializeField] private TMP_Text progressText;
    [SerializeField] private TMP_Text evidenceText;
    [SerializeField] private SpriteRenderer cardImage;
    
    private Vector3 originalPosition;
    private Vector3 originalScale;
    private bool isHovered = false;
    /// <summary>
    /// Null until Initialize; while it is null, UpdateProgress hides the evidence line.
    /// </summary>
    private StoryCardData currentStoryCard;

    // Start is called before the first frame update
    void Start()
    {
        originalPosition = transform.localPosition;
        originalScale = transform.localScale;

        // Offset 100 left and up like IntrigueCardUI. The hover tweens return to this shifted
        // spot.
        transform.localPosition = originalPosition + new Vector3(-1f * 100f, 1f * 100f, 0f);
        originalPosition = transform.localPosition;
    }

    public void Initialize(StoryCardData storyCard)
    {
        currentStoryCard = storyCard; 
        titleText.text = storyCard.CardName;
        descriptionText.text = storyCard.Description;
        objectiveText.text = storyCard.ObjectiveText;
        // Must come after currentStoryCard is set, because UpdateProgress reads it for the
        // evidence line.
        UpdateProgress(storyCard.CurrentProgress, storyCard.RequiredProgress);
        cardImage.sprite = storyCard.Image;
    }

    public void UpdateProgress(int current, int required)
    {
        // Shows the values as passed, for example 2/5, with no clamping here.
        progressText.text = $"{current}/{required}";
        
        if (currentStoryCard != null && currentStoryCard.RequiredEvidence > 0)
        {
            // If ResourcesSystem is missing, 0 is shown, giving "Улики: 0/3" for a card that needs
            // 3.
            int currentEvidence = Singleton<graphtest.ResourcesSystem>.Instance?.Evidence ?? 0;
            evidenceText.text = $"Улики: {currentEvidence}/{currentStoryCard.RequiredEvidence}";
            evidenceText.gameObject.SetActive(true);
        }
        else
        {
            evidenceText.gameObject.SetActive(false);
        }
    }
    
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (isHovered) return;
        isHovered = true;
        // Absolute tween targets from the stored rest pose, so interrupted hovers still settle
        // where they started.
        transform.DOLocalMove(originalPosition + Vector3.down * 80f, 0.3f);
        transform.DOScale(originalScale * 1.3f, 0.3f);
    }
    
    public void OnPointerExit(PointerEventData eventData)
    {
        if (!isHovered) return;
        isHovered = false;
        transform.DOLocalMove(originalPosition, 0.3f);
        transform.DOScale(originalScale, 0.3f);
    }
}
