/*
 * Saves and loads a run in PlayerPrefs, with one JSON record per slot under a fixed prefix plus
 * the slot number. SaveGame copies the hero, stats, potions, deck and decision markers from
 * GlobalGameManager and DecisionManager into a SaveData, storing potions and cards by asset name
 * and only when the registry knows them. LoadGame parses a slot, makes it current, resolves names
 * back through GameDataRegistry and writes the results into GlobalGameManager. The current slot
 * number has its own PlayerPrefs key and is restored in Awake.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.SceneManagement;

/// <summary>
/// JsonUtility reads and writes public fields by name, so a renamed field no longer matches records
/// already stored.
/// </summary>
[System.Serializable]
public class SaveData
{
    public int saveSlot;
    public string campaignName;
    public string scenarioName;
    /// <summary>
    /// Written as yyyy-MM-dd HH:mm:ss; SaveSlotButton parses it back for display.
    /// </summary>
    public string saveDateTime;
    
    /// <summary>
    /// Hero asset name, looked up again through the registry on load.
    /// </summary>
    public string heroId;
    
    public int health;
    public int maxHealth;
    public int sanity;
    public int maxSanity;
    public int strength;
    public int agility;
    public int intelligence;
    public int willpower;
    public int eloquence;
    
    public List<PotionSaveData> potions = new List<PotionSaveData>();
    
    public List<string> cardDeck = new List<string>();
    
    public List<DecisionMarkerSaveData> decisionMarkers = new List<DecisionMarkerSaveData>();
}

[System.Serializable]
public class PotionSaveData
{
    /// <summary>
    /// PotionData asset name; on load, a fresh potion is spent down to currentCharges.
    /// </summary>
    public string potionId;
    public int currentCharges;
    
    public PotionSaveData(string id, int charges)
    {
        potionId = id;
        currentCharges = charges;
    }
}

[System.Serializable]
public class DecisionMarkerSaveData
{
    public string markerKey;
    public int value;
    
    public DecisionMarkerSaveData(string key, int val)
    {
        markerKey = key;
        value = val;
    }
}

public class SaveSystem : Singleton<SaveSystem>
{
    private const string SAVE_SLOT_PREFIX = "SaveSlot_";
    private const string CURRENT_SLOT_KEY = "CurrentSaveSlot";
    
    /// <summary>
    /// Slot that SaveGame writes to and that LoadGame(-1) reads; 0 on a first run.
    /// </summary>
    public int CurrentSaveSlot { get; private set; }

    protected override void Awake()
    {
        base.Awake();
        LoadCurrentSlot();
    }
    private void LoadCurrentSlot()
    {
        CurrentSaveSlot = PlayerPrefs.GetInt(CURRENT_SLOT_KEY, 0);
    }

    /// <summary>
    /// Persisted at once, so the choice survives a restart even if nothing is saved.
    /// </summary>
    public void SetCurrentSlot(int slot)
    {
        CurrentSaveSlot = slot;
        PlayerPrefs.SetInt(CURRENT_SLOT_KEY, slot);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Empty arguments fall back to a fixed campaign name and the active scene's name; any earlier
    /// record in the slot is overwritten.
    /// </summary>
    public void SaveGame(string campaignName = "", string scenarioName = "")
    {
        if (GlobalGameManager.Instance == null)
        {
            Debug.LogError("GlobalGameManager not found!");
            return;
        }

        // A run with no hero passes and is saved with an empty heroId; a hero the registry does
        // not know stops the save before anything is written.
        if (GlobalGameManager.Instance.Hero != null && !GameDataRegistry.Instance.HeroExists(GlobalGameManager.Instance.Hero.name))
        {
            Debug.LogError($"Cannot save - hero '{GlobalGameManager.Instance.Hero.name}' not found in registry!");
            return;
        }

        SaveData saveData = new SaveData
        {
            saveSlot = CurrentSaveSlot,
            campaignName = string.IsNullOrEmpty(campaignName) ? GetCurrentCampaign() : campaignName,
            scenarioName = string.IsNullOrEmpty(scenarioName) ? GetCurrentScenario() : scenarioName,
            saveDateTime = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
            
            heroId = GlobalGameManager.Instance.Hero?.name ?? "",
            health = GlobalGameManager.Instance.Health,
            maxHealth = GlobalGameManager.Instance.MaxHealth,
            sanity = GlobalGameManager.Instance.Sanity,
            maxSanity = GlobalGameManager.Instance.MaxSanity,
            strength = GlobalGameManager.Instance.Strength,
            agility = GlobalGameManager.Instance.Agility,
            intelligence = GlobalGameManager.Instance.Intelligence,
            willpower = GlobalGameManager.Instance.Willpower,
            eloquence = GlobalGameManager.Instance.Eloquence
        };

        saveData.potions.Clear();
        // Potions whose data the registry does not know by name are skipped with a warning, so
        // stored ids are names the registry knew at save time.
        foreach (Potion potion in GlobalGameManager.Instance.Potions)
        {
            if (potion.Data != null && GameDataRegistry.Instance.PotionExists(potion.Data.name))
            {
                saveData.potions.Add(new PotionSaveData(potion.Data.name, potion.CurrentCharges));
            }
            else
            {
                Debug.LogWarning($"Potion data not found in registry: {potion.Data?.name}");
            }
        }

        saveData.cardDeck.Clear();
        // Deck cards get the same registry filter; a null card is skipped too.
        foreach (CardData card in GlobalGameManager.Instance.CurrentDeck)
        {
            if (card != null && GameDataRegistry.Instance.CardExists(card.name))
            {
                saveData.cardDeck.Add(card.name);
            }
            else
            {
                Debug.LogWarning($"Card data not found in registry: {card?.name}");
            }
        }

        // Without a DecisionManager the record keeps its initial empty marker list.
        if (DecisionManager.Instance != null)
        {
            saveData.decisionMarkers = DecisionManager.Instance.GetMarkersForSave();
        }

        // PlayerPrefs.Save writes the record to disk now rather than at quit.
        string json = JsonUtility.ToJson(saveData, true);
        PlayerPrefs.SetString($"{SAVE_SLOT_PREFIX}{CurrentSaveSlot}", json);
        PlayerPrefs.Save();
        
        Debug.Log($"Game saved in slot {CurrentSaveSlot}");
    }
    
    /// <summary>
    /// Pass -1 to load the current slot. Returns false and changes nothing when the slot has no
    /// record or its JSON does not parse.
    /// </summary>
    public bool LoadGame(int slot = -1)
    {
        if (slot == -1) 
        {
            slot = CurrentSaveSlot;
        }
        
        string key = $"{SAVE_SLOT_PREFIX}{slot}";
        
        if (!PlayerPrefs.HasKey(key))
        {
            Debug.LogWarning($"No save data found in slot {slot}");
            return false;
        }
        
        string json = PlayerPrefs.GetString(key);
        SaveData saveData = JsonUtility.FromJson<SaveData>(json);
        
        if (saveData == null)
        {
            Debug.LogError($"Failed to parse save data from slot {slot}");
            return false;
        }
        
        // The current slot switches only after the JSON parses. Failures before this point leave
        // the current slot as it was, and a failed hero lookup switches it back.
        int previousSlot = CurrentSaveSlot;
        SetCurrentSlot(slot);
        
        if (GlobalGameManager.Instance != null)
        {
            GlobalGameManager.Instance.SaveSlot = CurrentSaveSlot;
        }
        
        if (GlobalGameManager.Instance != null)
        {
            HeroData hero = LoadHeroData(saveData.heroId);
            if (hero != null)
            {
                GlobalGameManager.Instance.Hero = hero;
                Debug.Log($"Loaded hero: {hero.Name}");
            }
            else
            {
                Debug.LogError($"Failed to load hero data for ID: {saveData.heroId}");
                SetCurrentSlot(previousSlot);
                GlobalGameManager.Instance.SaveSlot = previousSlot;
                return false;
            }
            
            // Stats come straight from the record with no clamping, so a saved health above
            // maxHealth loads as it is.
            GlobalGameManager.Instance.Health = saveData.health;
            GlobalGameManager.Instance.MaxHealth = saveData.maxHealth;
            GlobalGameManager.Instance.Sanity = saveData.sanity;
            GlobalGameManager.Instance.MaxSanity = saveData.maxSanity;
            GlobalGameManager.Instance.Strength = saveData.strength;
            GlobalGameManager.Instance.Agility = saveData.agility;
            GlobalGameManager.Instance.Intelligence = saveData.intelligence;
            GlobalGameManager.Instance.Willpower = saveData.willpower;
            GlobalGameManager.Instance.Eloquence = saveData.eloquence;
            
            // Lists are cleared and refilled in place, so a reference kept elsewhere, such as the
            // one PotionSystem.Start takes, sees the loaded contents. Entries the registry no
            // longer resolves are dropped without a message.
            GlobalGameManager.Instance.Potions.Clear();
            foreach (var potionSave in saveData.potions)
            {
                PotionData potionData = LoadPotionData(potionSave.potionId);
                if (potionData != null)
                {
                    Potion potion = new Potion(potionData);
                    // A new Potion starts full, so charges are spent down to the saved count.
                    while (potion.CurrentCharges > potionSave.currentCharges)
                    {
                        // With three starting charges and a saved count of 1, Use runs until
                        // CurrentCharges reaches 1, twice if each call spends one; a saved count
                        // at or above the start spends none.
                        potion.Use();
                    }
                    GlobalGameManager.Instance.Potions.Add(potion);
                }
            }
            
            GlobalGameManager.Instance.CurrentDeck.Clear();
            foreach (var cardId in saveData.cardDeck)
            {
                CardData cardData = LoadCardData(cardId);
                if (cardData != null)
                {
                    GlobalGameManager.Instance.CurrentDeck.Add(cardData);
                }
            }
            
            // Saved markers are applied only when a DecisionManager exists.
            if (DecisionManager.Instance != null)
            {
                DecisionManager.Instance.LoadMarkers(saveData.decisionMarkers);
            }
            
            GlobalGameManager.Instance.SaveSlot = slot;
            
            Debug.Log($"Game loaded successfully for hero: {GlobalGameManager.Instance.Hero.Name}");
            return true;
        }
        
        return false;
    }

    /// <summary>
    /// Removes the slot's record; the current slot number stays as it is.
    /// </summary>
    public void DeleteSave(int slot)
    {
        PlayerPrefs.DeleteKey($"{SAVE_SLOT_PREFIX}{slot}");
        PlayerPrefs.Save();
        Debug.Log($"Save data deleted from slot {slot}");
    }

    public bool SaveExists(int slot)
    {
        return PlayerPrefs.HasKey($"{SAVE_SLOT_PREFIX}{slot}");
    }

    /// <summary>
    /// Null for an empty slot; otherwise the parsed record, with no names resolved and no game
    /// state changed.
    /// </summary>
    public SaveData GetSaveInfo(int slot)
    {
        string key = $"{SAVE_SLOT_PREFIX}{slot}";
        if (!PlayerPrefs.HasKey(key)) 
        {
            return null;
        }
        
        string json = PlayerPrefs.GetString(key);
        return JsonUtility.FromJson<SaveData>(json);
    }

    /// <summary>
    /// Only slots 0 to 9 are scanned; a record under a higher number is not listed.
    /// </summary>
    public List<int> GetAllSaveSlots()
    {
        List<int> slots = new List<int>();
        for (int i = 0; i < 10; i++) // Предположим до 10 слотов
        {
            if (SaveExists(i))
            {
                slots.Add(i);
            }
        }
        return slots;
    }
    /// <summary>
    /// Inspector context-menu dump of slots 0 to 9 to the console.
    /// </summary>
    [ContextMenu("ShowSaveData")]
    public void ShowSaveData()
    {
        Debug.Log("=== SAVE DATA DEBUG INFO ===");
        
        for (int i = 0; i < 10; i++)
        {
            if (SaveExists(i))
            {
                SaveData saveData = GetSaveInfo(i);
                if (saveData != null)
                {
                    Debug.Log($"=== Slot {i} ===");
                    Debug.Log($"Campaign: {saveData.campaignName}");
                    Debug.Log($"Scenario: {saveData.scenarioName}");
                    Debug.Log($"Save Date: {saveData.saveDateTime}");
                    Debug.Log($"Hero: {saveData.heroId}");
                    Debug.Log($"Health: {saveData.health}/{saveData.maxHealth}");
                    Debug.Log($"Sanity: {saveData.sanity}/{saveData.maxSanity}");
                    Debug.Log($"Stats: STR={saveData.strength}, AGI={saveData.agility}, INT={saveData.intelligence}, WIL={saveData.willpower}, ELO={saveData.eloquence}");
                    Debug.Log($"Potions: {saveData.potions.Count}");
                    Debug.Log($"Deck: {saveData.cardDeck.Count} cards");
                    Debug.Log($"Decision Markers: {saveData.decisionMarkers.Count}");
                    
                    foreach (var potion in saveData.potions)
                    {
                        Debug.Log($"  - {potion.potionId}: {potion.currentCharges} charges");
                    }
                    foreach (var marker in saveData.decisionMarkers)
                    {
                        Debug.Log($"  - {marker.markerKey}: {marker.value}");
                    }
                }
            }
            else
            {
                Debug.Log($"Slot {i}: EMPTY");
            }
        }
        Debug.Log("=== END SAVE DATA ===");
    }
    
    /// <summary>
    /// Each of the three loaders logs and returns null when the registry is missing; callers treat
    /// null as a failed lookup.
    /// </summary>
    private HeroData LoadHeroData(string heroId)
    {
        if (GameDataRegistry.Instance != null)
        {
            return GameDataRegistry.Instance.GetHero(heroId);
        }
        Debug.LogError("GameDataRegistry not available!");
        return null;
    }

    private PotionData LoadPotionData(string potionId)
    {
        if (GameDataRegistry.Instance != null)
        {
            return GameDataRegistry.Instance.GetPotion(potionId);
        }
        Debug.LogError("GameDataRegistry not available!");
        return null;
    }

    private CardData LoadCardData(string cardId)
    {
        if (GameDataRegistry.Instance != null)
        {
            return GameDataRegistry.Instance.GetCard(cardId);
        }
        Debug.LogError("GameDataRegistry not available!");
        return null;
    }
    
    /// <summary>
    /// Fixed campaign name used whenever SaveGame gets none.
    /// </summary>
    private string GetCurrentCampaign()
    {
        return "Masquerade of the Dead";
    }
    
    /// <summary>
    /// Scene active at save time, stored as scenarioName.
    /// </summary>
    private string GetCurrentScenario()
    {
        return SceneManager.GetActiveScene().name;
    }
}
