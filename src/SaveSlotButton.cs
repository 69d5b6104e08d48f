/*
 * Shows one save slot in the menu: its number, and either the hero, save time and campaign read
 * through SaveSystem or a localized empty-slot text. A click reports the slot index to the menu
 * manager; SetSelected toggles the highlight.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Localization;

public class SaveSlotButton : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI slotNumberText;
    [SerializeField] private TextMeshProUGUI slotInfoText;
    [SerializeField] private Button button;
    [SerializeField] private Image selectionHighlight;
    [SerializeField] private Image emptySlotIndicator;
    [SerializeField] private LocalizedString emptySlotLogString;
    
    private int slotIndex;
    private MainMenuManager menuManager;

    public void Initialize(MainMenuManager manager, int index)
    {
        menuManager = manager;
        slotIndex = index;
        
        if (button != null)
        {
            // Clearing listeners first keeps a repeated Initialize from adding a second click
            // handler.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(OnClick);
        }
        
        UpdateUI();
    }

    public void UpdateUI()
    {
        if (slotNumberText != null)
        {
            // One-based, two digits: index 0 shows 01, index 9 shows 10.
            slotNumberText.text = $"{slotIndex + 1:00}";
        }

        // With no SaveSystem, or no record in the slot, the slot is shown as empty.
        SaveData saveData = SaveSystem.Instance?.GetSaveInfo(slotIndex);
        
        if (slotInfoText != null)
        {
            if (saveData != null)
            {
                // SaveGame writes this text with seconds; the label drops them.
                DateTime saveTime = DateTime.Parse(saveData.saveDateTime);
                slotInfoText.text = $"{saveData.heroId}\n{saveTime:yyyy-MM-dd HH:mm}\n{saveData.campaignName}";
            }
            else
            {
                slotInfoText.text = emptySlotLogString.GetLocalizedString();
            }
        }

        if (emptySlotIndicator != null)
        {
            emptySlotIndicator.gameObject.SetActive(saveData == null);
        }
    }

    private void OnClick()
    {
        menuManager?.SelectSaveSlot(slotIndex);
    }

    public void SetSelected(bool selected)
    {
        if (selectionHighlight != null)
        {
            selectionHighlight.gameObject.SetActive(selected);
        }
    }
}
