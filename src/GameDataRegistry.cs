/*
 * Builds name-keyed lookup tables for the hero, potion and card assets assigned in the inspector,
 * so other code can turn a stored string id back into its asset. The tables are filled in Awake,
 * so lookups made before it runs find no dictionaries. The getters log an error and return null
 * for unknown ids, while the Exists checks answer without logging.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameDataRegistry : Singleton<GameDataRegistry>
{
    [Header("Hero Data")]
    [SerializeField] private HeroData[] allHeroes;
    
    [Header("Potion Data")]
    [SerializeField] private PotionData[] allPotions;
    
    [Header("Card Data")]
    [SerializeField] private CardData[] allCards;
    
    private Dictionary<string, HeroData> heroDictionary;
    private Dictionary<string, PotionData> potionDictionary;
    private Dictionary<string, CardData> cardDictionary;
    
    protected override void Awake()
    {
        base.Awake();
        InitializeDictionaries();
    }
    
    /// <summary>
    /// Keys are the assets' object names. Null entries and empty names are skipped, and when two
    /// assets share a name the later one in the array replaces the earlier, so the counts logged at
    /// the end can be lower than the array lengths.
    /// </summary>
    private void InitializeDictionaries()
    {
        heroDictionary = new Dictionary<string, HeroData>();
        foreach (HeroData hero in allHeroes)
        {
            if (hero != null && !string.IsNullOrEmpty(hero.name))
            {
                heroDictionary[hero.name] = hero;
                Debug.Log($"Registered hero: {hero.name}");
            }
        }
        
        potionDictionary = new Dictionary<string, PotionData>();
        foreach (PotionData potion in allPotions)
        {
            if (potion != null && !string.IsNullOrEmpty(potion.name))
            {
                potionDictionary[potion.name] = potion;
                Debug.Log($"Registered potion: {potion.name}");
            }
        }
        
        cardDictionary = new Dictionary<string, CardData>();
        foreach (CardData card in allCards)
        {
            if (card != null && !string.IsNullOrEmpty(card.name))
            {
                cardDictionary[card.name] = card;
                Debug.Log($"Registered card: {card.name}");
            }
        }
        
        Debug.Log($"GameDataRegistry initialized: {heroDictionary.Count} heroes, {potionDictionary.Count} potions, {cardDictionary.Count} cards");
    }
    
    /// <summary>
    /// A null id throws from Dictionary.ContainsKey instead of reaching the error log.
    /// </summary>
    public HeroData GetHero(string id)
    {
        if (heroDictionary.ContainsKey(id))
        {
            return heroDictionary[id];
        }
        
        Debug.LogError($"Hero with ID '{id}' not found in registry!");
        return null;
    }
    
    public PotionData GetPotion(string id)
    {
        if (potionDictionary.ContainsKey(id))
        {
            return potionDictionary[id];
        }
        
        Debug.LogError($"Potion with ID '{id}' not found in registry!");
        return null;
    }
    
    public CardData GetCard(string id)
    {
        if (cardDictionary.ContainsKey(id))
        {
            return cardDictionary[id];
        }
        
        Debug.LogError($"Card with ID '{id}' not found in registry!");
        return null;
    }
    
    /// <summary>
    /// These test an id without the error log the getters write.
    /// </summary>
    public bool HeroExists(string id) => heroDictionary.ContainsKey(id);
    public bool PotionExists(string id) => potionDictionary.ContainsKey(id);
    public bool CardExists(string id) => cardDictionary.ContainsKey(id);
    
    /// <summary>
    /// Returns the inspector arrays themselves, not copies, so they include null or unnamed entries
    /// the dictionaries skipped, and changes made by callers alter the registry's arrays.
    /// </summary>
    public HeroData[] GetAllHeroes() => allHeroes;
    public PotionData[] GetAllPotions() => allPotions;
    public CardData[] GetAllCards() => allCards;
    
    // Метод для отладки
    [ContextMenu("Debug Registry Contents")]
    public void DebugRegistryContents()
    {
        // Lists dictionary keys only, so it shows what lookups can find rather than the raw
        // arrays.
        Debug.Log("=== GAME DATA REGISTRY CONTENTS ===");
        
        Debug.Log($"Heroes ({heroDictionary.Count}):");
        foreach (var kvp in heroDictionary)
        {
            Debug.Log($"  - {kvp.Key}");
        }
        
        Debug.Log($"Potions ({potionDictionary.Count}):");
        foreach (var kvp in potionDictionary)
        {
            Debug.Log($"  - {kvp.Key}");
        }
        
        Debug.Log($"Cards ({cardDictionary.Count}):");
        foreach (var kvp in cardDictionary)
        {
            Debug.Log($"  - {kvp.Key}");
        }
        
        Debug.Log("=== END REGISTRY CONTENTS ===");
    }
}
