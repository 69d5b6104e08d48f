/*
 * Holds the hero's run state that outlives a single battle: health and sanity with their maximums,
 * five characteristics, the deck, the potions and a save slot number. InitializeNewGame fills it
 * from a HeroData template, and during play the setters and Modify methods adjust it.
 * SyncWithPlayer pushes health, characteristics and deck onto a battle Player, and SyncFromPlayer
 * pulls them back. Sanity and potions are never copied to or from the Player, so they exist only
 * here. Saving and loading are handed to SaveSystem.
 */
using System.Collections.Generic;
using graphtest;
using UnityEngine;

public class GlobalGameManager : Singleton<GlobalGameManager>
{
    
    public List<Potion> Potions = new List<Potion>();
    public List<CardData> CurrentDeck = new List<CardData>();
    
    // Save slot tracking
    public int SaveSlot;
    
    // Player data
    public HeroData Hero;
    public int Health;
    public int MaxHealth;
    public int Sanity;
    public int MaxSanity;
    
    // Characteristics
    public int Strength;
    public int Agility;
    public int Intelligence;
    public int Willpower;
    public int Eloquence;

    protected override void Awake()
    {
        base.Awake();
        
        // Initialize SaveSlot from SaveSystem if available
        if (SaveSystem.Instance != null)
        {
            // Only runs when a SaveSystem exists; otherwise SaveSlot keeps its default of zero.
            SaveSlot = SaveSystem.Instance.CurrentSaveSlot;
        }
    }

    public void InitializeNewGame(HeroData hero)
    {
        Hero = hero;
        // Current health and sanity start at the hero's maximums. The deck is a copy, so cards
        // added or removed during the run leave hero.Deck untouched.
        MaxHealth = hero.Health;
        Health = MaxHealth;
        MaxSanity = hero.Sanity;
        Sanity = MaxSanity;
        Strength = hero.Strength;
        Agility = hero.Agility;
        Intelligence = hero.Intelligence;
        Willpower = hero.Willpower;
        Eloquence = hero.Eloquence;
        CurrentDeck = new List<CardData>(hero.Deck);
        Potions.Clear();
        // Markers and one-time choices of an earlier run in this session do not carry over.
        DecisionManager.Instance?.ResetMarkers();
        ChoiceStateManager.Instance?.ResetAllChoices();
        SaveSlot = 0; // Start fresh - this is a new game
        
        Debug.Log($"New game initialized with hero: {hero.Name}");
    }

    public void SetHero(HeroData hero)
    {
        Hero = hero;
    }

    public void SetHealth(int health)
    {
        // With MaxHealth 50, a request of 80 stores 50 and a request of -3 stores 0.
        Health = Mathf.Clamp(health, 0, MaxHealth);
    }

    public void SetMaxHealth(int maxHealth)
    {
        MaxHealth = maxHealth;
        // Lowering the maximum pulls Health down with it, so Health 30 with a new max of 20 gives
        // 20. Raising the maximum leaves Health where it was.
        Health = Mathf.Min(Health, MaxHealth);
    }

    public void SetSanity(int sanity)
    {
        Sanity = Mathf.Clamp(sanity, 0, MaxSanity);
    }

    public void SetMaxSanity(int maxSanity)
    {
        MaxSanity = maxSanity;
        Sanity = Mathf.Min(Sanity, MaxSanity);
    }

    public void SetCharacteristics(int strength, int agility, int intelligence, int willpower, int eloquence)
    {
        Strength = strength;
        Agility = agility;
        Intelligence = intelligence;
        Willpower = willpower;
        Eloquence = eloquence;
    }

    public void SetPotions(List<Potion> potions)
    {
        // The list is copied, so later changes to the caller's list do not reach Potions, while
        // the Potion objects themselves are shared.
        Potions = new List<Potion>(potions);
    }

    public void SetCurrentDeck(List<CardData> currentDeck)
    {
        CurrentDeck = new List<CardData>(currentDeck);
    }

    public void UpdatePlayerStats(int health, int maxHealth, int strength, int agility, 
                                 int intelligence, int willpower, int eloquence)
    {
        // Values are stored as given, with no clamping, so the caller must keep Health within zero
        // to MaxHealth.
        Health = health;
        MaxHealth = maxHealth;
        Strength = strength;
        Agility = agility;
        Intelligence = intelligence;
        Willpower = willpower;
        Eloquence = eloquence;
    }

    // Method to sync with Player
    public void SyncWithPlayer(Player player)
    {
        if (player == null) return;
        
        player.Health = Health;
        player.MaxHealth = MaxHealth;
        player.Strenght = Strength;
        player.Agility = Agility;
        player.Intelligence = Intelligence;
        player.Willpower = Willpower;
        player.Eloquence = Eloquence;
        // The Player gets its own copy of the deck, so cards it gains or loses in battle only come
        // back here through SyncFromPlayer. The UI is refreshed only when a UIManager exists.
        player.deck = new List<CardData>(CurrentDeck);
        
        // Update the player's UI
        if (UIManager.Instance != null)
        {
            UIManager.Instance.UpdateHealth(Health, MaxHealth);
            UIManager.Instance.UpdateCharacteristics(player);
        }
        
        Debug.Log($"Player synced with GlobalGameManager. Health: {Health}/{MaxHealth}");
    }

    // Method to sync from Player
    public void SyncFromPlayer(Player player)
    {
        if (player == null) return;
        
        Health = player.Health;
        MaxHealth = player.MaxHealth;
        Strength = player.Strenght;
        Agility = player.Agility;
        Intelligence = player.Intelligence;
        Willpower = player.Willpower;
        Eloquence = player.Eloquence;
        // Replaces the stored deck with a copy of the Player's deck, which is how deck changes
        // made in battle reach the run state.
        CurrentDeck = new List<CardData>(player.deck);
        
        Debug.Log($"GlobalGameManager synced from Player. Health: {Health}/{MaxHealth}");
    }

    public void UpdateDeck(List<CardData> newDeck)
    {
        CurrentDeck = new List<CardData>(newDeck);
    }

    public void SaveGame()
    {
        if (SaveSystem.Instance != null)
        {
            SaveSystem.Instance.SaveGame("", "");
        }
        else
        {
            Debug.LogError("SaveSystem not found!");
        }
    }

    public void LoadGame()
    {
        if (SaveSystem.Instance != null)
        {
            SaveSystem.Instance.LoadGame(-1);
        }
        else
        {
            Debug.LogError("SaveSystem not found!");
        }
    }

    // Quick methods for common operations
    public void AddPotion(Potion potion)
    {
        Potions.Add(potion);
    }

    public void RemovePotion(Potion potion)
    {
        Potions.Remove(potion);
    }

    public void AddCardToDeck(CardData card)
    {
        // A card for which Contains already returns true is skipped, so this method never adds a
        // second equal entry.
        if (!CurrentDeck.Contains(card))
        {
            CurrentDeck.Add(card);
        }
    }

    public void RemoveCardFromDeck(CardData card)
    {
        CurrentDeck.Remove(card);
    }

    // Method to modify health during gameplay
    public void ModifyHealth(int amount)
    {
        // Adds the signed amount and then clamps. Health 10 with amount -15 gives 0, and Health 45
        // with amount +10 and MaxHealth 50 gives 50.
        Health = Mathf.Clamp(Health + amount, 0, MaxHealth);
    }

    // Method to modify sanity during gameplay
    public void ModifySanity(int amount)
    {
        Sanity = Mathf.Clamp(Sanity + amount, 0, MaxSanity);
    }

    // Method to modify stats
    public void ModifyStat(StatType stat, int amount)
    {
        // Characteristics are not clamped, so negative amounts can take them below zero, and a
        // StatType not listed here changes nothing.
        switch (stat)
        {
            case StatType.Strength:
                Strength = Strength + amount;
                break;
            case StatType.Agility:
                Agility = Agility + amount;
                break;
            case StatType.Intelligence:
                Intelligence = Intelligence + amount;
                break;
            case StatType.Willpower:
                Willpower = Willpower + amount;
                break;
            case StatType.Eloquence:
                Eloquence = Eloquence + amount;
                break;
        }
    }
}
