/*
 * Keeps the ids of choices that have been made in a set on the singleton, so later code can ask
 * whether a given id was chosen. The reset clears every id at once.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChoiceStateManager : Singleton<ChoiceStateManager>
{
    private HashSet<string> madeChoices = new HashSet<string>();

    public void MarkChoiceAsMade(string choiceId)
    {
        // Null or empty ids are ignored here and always report false below. Adding an id twice
        // leaves the set unchanged.
        if (!string.IsNullOrEmpty(choiceId))
        {
            madeChoices.Add(choiceId);
            Debug.Log($"Choice marked as made: {choiceId}");
        }
    }

    public bool IsChoiceMade(string choiceId)
    {
        return !string.IsNullOrEmpty(choiceId) && madeChoices.Contains(choiceId);
    }

    public void ResetAllChoices()
    {
        madeChoices.Clear();
        Debug.Log("All choice states reset");
    }
}
