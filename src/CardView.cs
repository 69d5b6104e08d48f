using TMPro;
using UnityEngine;

/// <summary>
/// A battle card in the hand. Hovering hides the card body and shows the large preview of
/// CardViewHoverSystem. A card with a manual target is aimed with the ManualTargetSystem arrow and
/// played on the enemy it is released over; any other card is dragged and played when dropped
/// over the play area (a collider on dropAreaLayer behind the card). Nothing starts while
/// Interactions refuses input, and a card the hero has not the mana for is not played: a dragged
/// card then goes back to its place in the hand.
/// </summary>
public class CardView : MonoBehaviour
{
    [SerializeField] private TMP_Text title;
    [SerializeField] private TMP_Text description;
    [SerializeField] private TMP_Text mana;
    [SerializeField] private SpriteRenderer imageSR;
    [SerializeField] private LayerMask dropAreaLayer;
    [SerializeField] private Vector3 hoverOffset = new Vector3(0f, 2f, -1f);

    /// <summary>
    /// The visible card body; hidden while the hover preview shows and when the card burns.
    /// </summary>
    public GameObject wrapper;

    public Card Card { get; private set; }

    private Vector3 dragStartPosition;
    private Quaternion dragStartRotation;

    public void Setup(Card card)
    {
        Card = card;
        title.text = card.Title;
        description.text = card.Description;
        mana.text = card.Mana.ToString();
        imageSR.sprite = card.Image;
    }

    private void OnMouseEnter()
    {
        if (!Interactions.Instance.PlayerCanHover()) return;
        wrapper.SetActive(false);
        CardViewHoverSystem.Instance.Show(Card, transform.position + hoverOffset);
    }

    private void OnMouseExit()
    {
        if (!Interactions.Instance.PlayerCanHover()) return;
        CardViewHoverSystem.Instance.Hide();
        wrapper.SetActive(true);
    }

    private void OnMouseDown()
    {
        if (!Interactions.Instance.PlayerCanInteract()) return;
        Interactions.Instance.PlayerIsDragging = true;
        CardViewHoverSystem.Instance.Hide();
        wrapper.SetActive(true);

        if (Card.ManualTargetEffect != null)
        {
            ManualTargetSystem.Instance.StartTargeting(transform.position);
        }
        else
        {
            dragStartPosition = transform.position;
            dragStartRotation = transform.rotation;
            transform.rotation = Quaternion.identity;
            transform.position = MouseUtil.GetMousePositionInWorldSpace(-1f);
        }
    }

    private void OnMouseDrag()
    {
        // Only the card whose press was accepted follows the mouse; an aimed card stays put while
        // the arrow follows it.
        if (!Interactions.Instance.PlayerIsDragging) return;
        if (Card.ManualTargetEffect != null) return;
        transform.position = MouseUtil.GetMousePositionInWorldSpace(-1f);
    }

    private void OnMouseUp()
    {
        if (!Interactions.Instance.PlayerIsDragging) return;
        Interactions.Instance.PlayerIsDragging = false;

        bool canPay = BattleTurnManager.Instance.HasEnoughMana(Card.Mana);

        if (Card.ManualTargetEffect != null)
        {
            EnemyView target = ManualTargetSystem.Instance.EndTargeting(MouseUtil.GetMousePositionInWorldSpace(-1f));
            if (target != null && canPay)
            {
                ActionSystem.Instance.Perform(new PlayCardGA(Card, target));
            }
        }
        else if (canPay && Physics.Raycast(new Ray(transform.position, Vector3.forward), out RaycastHit hit, 10f, dropAreaLayer))
        {
            ActionSystem.Instance.Perform(new PlayCardGA(Card));
        }
        else
        {
            transform.position = dragStartPosition;
            transform.rotation = dragStartRotation;
        }
    }
}
