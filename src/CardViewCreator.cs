using DG.Tweening;
using UnityEngine;

/// <summary>
/// Builds the view of a drawn card from the card prefab; the view grows in from nothing.
/// </summary>
public class CardViewCreator : Singleton<CardViewCreator>
{
    [SerializeField] private CardView cardViewPrefab;
    [SerializeField] private float appearDuration = 0.15f;

    public CardView CreateCardView(Card card, Vector3 position, Quaternion rotation)
    {
        CardView cardView = Instantiate(cardViewPrefab, position, rotation);
        cardView.transform.localScale = Vector3.zero;
        cardView.transform.DOScale(cardViewPrefab.transform.localScale, appearDuration);
        cardView.Setup(card);
        return cardView;
    }
}
