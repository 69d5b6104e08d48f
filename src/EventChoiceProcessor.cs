/*
 * Runs a player's event choice as a coroutine. It performs the choice's immediate actions one at a
 * time, then either resolves a skill check, draws the next event card or ends the event. Each
 * action waits on ActionSystem.IsPerforming, so actions do not overlap. The branches are tried in
 * that order, so a skill check takes precedence over a next card and over the end flag.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using graphtest;

public class EventChoiceProcessor : Singleton<EventChoiceProcessor>
{
    public IEnumerator ProcessChoice(ExtendedCardChoice choice)
    {
        foreach (EventGameAction eventAction in choice.ImmediateActions)
        {
            // Null entries in the list are skipped rather than performed.
            if (eventAction != null)
            {
                GameAction gameAction = eventAction.GetGameAction();
                ActionSystem.Instance.Perform(gameAction);
                // Waiting after each Perform keeps the actions sequential; without it, the next
                // action would be performed while the previous one is still running.
                yield return new WaitUntil(() => !ActionSystem.Instance.IsPerforming);
            }
        }
        
        if (choice.HasSkillCheck)
        {
            // Waits for the whole check, including its result actions, before this coroutine
            // finishes.
            yield return StartCoroutine(ProcessSkillCheck(choice));
        }
        else if (choice.NextCardData != null)
        {
            DrawEventCardsGA nextCard = new DrawEventCardsGA(choice.NextCardData);
            // The next-card and end-of-event actions are not awaited; the coroutine ends right
            // after performing them.
            ActionSystem.Instance.Perform(nextCard);
        }
        else if (choice.EndOfEvent)
        {
            DiscardAllEventCardsGA discardCard = new DiscardAllEventCardsGA();
            ActionSystem.Instance.Perform(discardCard);
        }
    }
    
    private IEnumerator ProcessSkillCheck(ExtendedCardChoice choice)
    {
        HeroData heroData = GameManager.Instance.player.heroData;
        int skillValue = GetSkillValue(heroData, choice.SkillType);
        // The integer overload of Random.Range excludes the upper bound, so this rolls 1 to 20.
        int diceRoll = Random.Range(1, 21);
        // The check succeeds when roll plus skill meets or beats the difficulty; e.g. roll 12 plus
        // skill 3 makes 15, which passes difficulty 15 but fails 16.
        bool success = (diceRoll + skillValue) >= choice.Difficulty;
        
        Debug.Log($"Проверка {choice.SkillType}: кубик {diceRoll} + навык {skillValue} >= сложность {choice.Difficulty} = {success}");
        
        // A fixed two-second pause comes before the result actions run.
        yield return new WaitForSeconds(2f);
        
        List<EventGameAction> resultActions = success ? choice.SuccessActions : choice.FailureActions;
        
        // The result list is iterated directly, so the chosen list must be assigned; null entries
        // in it are skipped.
        foreach (EventGameAction eventAction in resultActions)
        {
            if (eventAction != null)
            {
                GameAction gameAction = eventAction.GetGameAction();
                ActionSystem.Instance.Perform(gameAction);
                yield return new WaitUntil(() => !ActionSystem.Instance.IsPerforming);
            }
        }
    }
    
    private int GetSkillValue(HeroData heroData, SkillType skillType)
    {
        switch (skillType)
        {
            case SkillType.Strength: return heroData.Strength;
            case SkillType.Agility: return heroData.Agility;
            case SkillType.Intelligence: return heroData.Intelligence;
            case SkillType.Willpower: return heroData.Willpower;
            case SkillType.Eloquence: return heroData.Eloquence;
            // Any skill type not listed counts as 0, so the check then rests on the roll alone.
            default: return 0;
        }
    }
}
