/*
 * Tracks event cards in a hand and a discard pile, driven by two game actions whose performers are
 * attached while enabled. Drawing wraps the card data in a new EventCard, adds it to the hand,
 * creates its view at the draw pile point and waits for the place view to take it. Discarding all
 * takes each hand card's view back from the place view, animates it to the discard pile point,
 * destroys it, and then empties the hand.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class EventCardSystem : Singleton<EventCardSystem>                        // сбор ивента для передачи данных в ивент 
{
    [SerializeField] private EventPlaceView eventPlaceView;
    [SerializeField] private Transform drawPilePoint;
    [SerializeField] private Transform discardPilePoint;      

    private readonly List<EventCard> drawPile = new();
    private readonly List<EventCard> discardPile = new();
    private readonly List<EventCard> hand = new();

    //тестовое без таймлайна
    public int testIndex = 1;

    private void OnEnable()
    {
        ActionSystem.AttachPerformer<DrawEventCardsGA>(DrawCardsPerformer);
        ActionSystem.AttachPerformer<DiscardAllEventCardsGA>(DiscardAllCardsPerformer);
    }

    private void OnDisable()
    {
        ActionSystem.DetachPerformer<DrawEventCardsGA>();
        ActionSystem.DetachPerformer<DiscardAllEventCardsGA>();
    }

    private IEnumerator DrawCardsPerformer(DrawEventCardsGA drawCardsGA)
    {
        yield return DrawCard(drawCardsGA.ECData);
    }

    private IEnumerator DiscardAllCardsPerformer(DiscardAllEventCardsGA discardAllCardsGA)
    {
        // The hand is cleared only after this loop, because changing the list while foreach walks
        // it would throw.
        foreach (var card in hand)
        {
            var ecView = eventPlaceView.RemoveCard(card);
            // Each discard is awaited in turn, so cards leave one after another rather than all at
            // once.
            yield return DiscardCard(ecView);
        }
        hand.Clear();
    }


    private IEnumerator DrawCard(EventCardData newCard)
    {
        EventCard card = new EventCard(newCard);

        hand.Add(card);

        EventCardView cardView = Singleton<EventCardViewCreator>.Instance.CreateEventCardView(
            card, drawPilePoint, drawPilePoint.position, drawPilePoint.rotation);

        yield return eventPlaceView.AddCard(cardView);
    }

    private IEnumerator DiscardCard(EventCardView cardView)
    {
        discardPile.Add(cardView.Card);

        cardView.transform.DOScale(Vector3.zero, 0.15f);
        // The scale and move tweens share the same 0.15-second length, so waiting on the move
        // alone also covers the shrink before the object is destroyed.
        var tween = cardView.transform.DOMove(discardPilePoint.position, 0.15f);

        yield return tween.WaitForCompletion();
        Destroy(cardView.gameObject);
    }
}
