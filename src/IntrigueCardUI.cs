/*
 * Displays one intrigue card's name, description, chaos value and sprite. Pointer hover tweens the
 * card 80 units down and to 1.3x scale, and leaving tweens it back. Start records the layout
 * position and scale, shifts the card, and uses the shifted spot as the hover base.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;
using UnityEngine.EventSystems;

public class IntrigueCardUI : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [Header("References")] 
    [SerializeField] private TMP_Text titleText;
    [SerializeField] private TMP_Text descriptionText;
    [SerializeField] private TMP_Text chaosValueText;
    [SerializeField] private SpriteRenderer cardImage;
    private Vector3 originalPosition;
    private Vector3 originalScale;
    /// <summary>
    /// Stops repeated enter or exit events from starting duplicate tweens.
    /// </summary>
    private bool isHovered = false;

    // Start is called before the first frame update
    void Start()
    {
        originalPosition = transform.localPosition;
        originalScale = transform.localScale;

        // Shifted 100 units left and up from its layout spot. Hover moves are relative to this
        // shifted spot.
        transform.localPosition = originalPosition + new Vector3(-1f * 100f, 1f * 100f, 0f);
        originalPosition = transform.localPosition;
    }

    public void Initialize(IntrigueCardData intrigueCard)
    {
        titleText.text = intrigueCard.CardName;
        descriptionText.text = intrigueCard.Description;
        chaosValueText.text = $"Хаос: {intrigueCard.ChaosValue}";

        cardImage.sprite = intrigueCard.Image;
    }
    
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (isHovered) return;
        isHovered = true;
        // The tweens go to absolute targets built from originalPosition and originalScale, so an
        // exit in the middle of an enter tween still lands on the rest pose.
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
