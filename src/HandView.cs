using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Lays the hand's card views out in a row centred on this transform, in the order they were
/// added; each later card lies slightly in front of the one before. The row closes up when a card
/// leaves.
/// </summary>
public class HandView : MonoBehaviour
{
    [SerializeField] private float cardSpacing = 1.2f;
    [SerializeField] private float moveDuration = 0.15f;

    private readonly List<CardView> cards = new();

    /// <summary>
    /// Finishes when the card has reached its place in the row.
    /// </summary>
    public IEnumerator AddCard(CardView cardView)
    {
        cards.Add(cardView);
        yield return UpdateCardPositions(moveDuration);
    }

    /// <summary>
    /// Takes the view of this card out of the row and returns it; the caller decides what becomes
    /// of it.
    /// </summary>
    public CardView RemoveCard(Card card)
    {
        CardView cardView = cards.Find(view => view.Card == card);
        cards.Remove(cardView);
        StartCoroutine(UpdateCardPositions(moveDuration));
        return cardView;
    }

    /// <summary>
    /// Destroys every card view in the row at once, without animation. Views already destroyed by
    /// a battle cleanup are skipped.
    /// </summary>
    public void ClearHandImmediate()
    {
        foreach (CardView cardView in cards)
        {
            if (cardView != null)
            {
                Destroy(cardView.gameObject);
            }
        }
        cards.Clear();
    }

    private IEnumerator UpdateCardPositions(float duration)
    {
        float firstX = -(cards.Count - 1) * cardSpacing / 2f;
        for (int i = 0; i < cards.Count; i++)
        {
            Vector3 position = transform.position + new Vector3(firstX + i * cardSpacing, 0f, -0.01f * i);
            cards[i].transform.DOMove(position, duration);
            cards[i].transform.DORotate(transform.rotation.eulerAngles, duration);
        }
        yield return new WaitForSeconds(duration);
    }
}
