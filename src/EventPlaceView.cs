using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// The table spot where drawn event cards lie. Each new card flies onto the stack, shifted by
/// cardOffset from the one before, so earlier cards of the same event stay visible beneath it.
/// </summary>
public class EventPlaceView : MonoBehaviour
{
    [SerializeField] private Vector3 cardOffset = new Vector3(0.3f, 0f, -0.01f);
    [SerializeField] private float moveDuration = 0.25f;

    private readonly List<EventCardView> cards = new();

    /// <summary>
    /// Finishes when the card has reached its place.
    /// </summary>
    public IEnumerator AddCard(EventCardView cardView)
    {
        cards.Add(cardView);
        Vector3 targetPosition = transform.position + cardOffset * (cards.Count - 1);
        cardView.transform.DORotate(transform.rotation.eulerAngles, moveDuration);
        yield return cardView.transform.DOMove(targetPosition, moveDuration).WaitForCompletion();
    }

    /// <summary>
    /// Takes the card's view off the place and hands it back; the remaining cards stay where they
    /// lie. Null if the card has no view here.
    /// </summary>
    public EventCardView RemoveCard(EventCard card)
    {
        EventCardView cardView = cards.Find(view => view.Card == card);
        cards.Remove(cardView);
        return cardView;
    }
}
