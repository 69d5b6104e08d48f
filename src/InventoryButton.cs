/*
 * One component type serves four inventory buttons, selected by inventoryType. A click opens
 * DeckViewUI with the player's deck, the CardSystem draw or discard pile, or a HeroData deck. A
 * count label is kept current by polling every frame. Pile contents arrive as Card objects and are
 * converted to their CardData before display. Only the Deck variant also listens to the input
 * manager's inventory key.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InventoryButton : MonoBehaviour
{
    /// <summary>
    /// Decides both which list a click opens and which count the label shows.
    /// </summary>
    public enum InventoryType
    {
        Deck,
        DrawPile,
        DiscardPile,
        ChooseCharDeck
    }

    public InputManager inputManager;
    [SerializeField] private InventoryType inventoryType;
    [SerializeField] private graphtest.Player player;
    [SerializeField] private HeroData heroData;
    [SerializeField] private DeckViewUI deckViewUI;
    [SerializeField] private TMP_Text countText;

    private void Awake()
    {
        // Needs a Button on the same object; clicks and the Deck hotkey share one handler.
        GetComponent<Button>().onClick.AddListener(OnInventoryButtonClick);
        if (player == null)
        {
            // Falls back to the first Player found in the scene when none is assigned in the
            // inspector.
            player = FindObjectOfType<graphtest.Player>();
        }

        
    }

    private void OnEnable()
    {
        // Limited to Deck so that one hotkey press opens one view rather than one per button.
        if (inputManager != null && inventoryType == InventoryType.Deck)
        {
            inputManager.OnInventoryPressed += OnInventoryButtonClick;
        }
        // Refreshes on enable so the label is right before the first Update.
        UpdateCountText();
    }

    private void OnDisable()
    {
        if (inputManager != null && inventoryType == InventoryType.Deck)
        {
            inputManager.OnInventoryPressed -= OnInventoryButtonClick;
        }
    }

    /// <summary>
    /// Counts are polled because no change notification is used here.
    /// </summary>
    private void Update()
    {
        UpdateCountText();
    }

    private void OnInventoryButtonClick()
    {
        // Does nothing while the deck view panel is already open, so repeated presses do not
        // reload it.
        if (deckViewUI != null && !deckViewUI.deckViewPanel.activeSelf)
        {
            if (player != null || heroData != null)
            {
                switch (inventoryType)
                {
                    case InventoryType.Deck:
                        deckViewUI.ShowDeckView(player.deck, "Колода карт");
                        break;

                    case InventoryType.DrawPile:
                        List<Card> drawPileCards = CardSystem.Instance.GetDrawPile();
                        deckViewUI.ShowDeckView(CardsToCardDataList(drawPileCards), "Колода добора");
                        break;

                    case InventoryType.DiscardPile:
                        List<Card> discardPileCards = CardSystem.Instance.GetDiscardPile();
                        deckViewUI.ShowDeckView(CardsToCardDataList(discardPileCards), "Колода сброса");
                        break;
                    case InventoryType.ChooseCharDeck:
                        deckViewUI.ShowDeckView(heroData.Deck, "Deck");
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Keeps the pile's order; an empty pile yields an empty list.
    /// </summary>
    private List<CardData> CardsToCardDataList(List<Card> cards)
    {
        List<CardData> cardDataList = new List<CardData>();
        foreach (Card card in cards)
        {
            cardDataList.Add(card.CardData);
        }
        return cardDataList;
    }

    private void UpdateCountText()
    {
        // The count label is optional.
        if (countText == null) return;

        int count = 0;
        switch (inventoryType)
        {
            case InventoryType.Deck:
                // Null propagation turns a missing player, deck, CardSystem or hero into a count
                // of 0.
                count = player?.deck?.Count ?? 0;
                break;

            case InventoryType.DrawPile:
                count = CardSystem.Instance?.GetDrawPileCount() ?? 0;
                break;

            case InventoryType.DiscardPile:
                count = CardSystem.Instance?.GetDiscardPileCount() ?? 0;
                break;

            case InventoryType.ChooseCharDeck:
                count = heroData?.Deck?.Count ?? 0;
                break;
        }

        countText.text = count.ToString();
    }
}
