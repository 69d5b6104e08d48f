/*
 * Serializable description of one option on an event card. It holds the option's text, the next
 * card or end of event, action lists for immediate, success and failure outcomes, an optional
 * skill check, a hero requirement and a one-time flag.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Localization;

// Расширенный вариант CardChoice из EventCardData
[System.Serializable]
public class ExtendedCardChoice
{
    public string ChoiceLine;
    public LocalizedString ChoiceLineLocalized;
    public EventCardData NextCardData;
    public bool EndOfEvent;
    // Navigation
    public List<EventGameAction> ImmediateActions = new List<EventGameAction>();

    // Skill check
    public bool HasSkillCheck;
    public SkillType SkillType;
    public int Difficulty;
    public int RequiredMovementPoints;
    /// <summary>
    /// Like ImmediateActions and FailureActions, this list starts empty rather than null on a new
    /// instance.
    /// </summary>
    public List<EventGameAction> SuccessActions = new List<EventGameAction>();
        
    // Circumstances
    [Header("Hero Requirement")]
    public HeroData requiredHero; 
    
    // Variants
    [Header("One-time Choice Settings")]
    public bool isOneTimeChoice = false; 
    public string choiceId; // To unique identify the choice
    
    // Fail
    public List<EventGameAction> FailureActions = new List<EventGameAction>();
}
