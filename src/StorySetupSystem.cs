using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands off a story event card. An end card closes the running event instead of drawing.
/// </summary>
public class StorySetupSystem : MonoBehaviour
{
    public EventCardData StartCard;
    public bool IsEndCard;

    [ContextMenu("DrawEventCard")]
    public void DrawEventCard()
    {
        // An end card never draws, so StartCard is ignored while IsEndCard is set.
        if (IsEndCard)
        {
            Singleton<EventStateManager>.Instance.EndEvent();
            return;
        }
        var drawCard = new DrawEventCardsGA(StartCard);
        ActionSystem.Instance.Perform(drawCard);
    }

    /// <summary>
    /// Both fields are overwritten before drawing, so a call without isEndCard clears an earlier
    /// end flag.
    /// </summary>
    public void TriggerEvent(EventCardData cardData, bool isEndCard = false)
    {
        StartCard = cardData;
        IsEndCard = isEndCard;
        DrawEventCard();
    }
    
    // Храним выбранные варианты в сессии
    private HashSet<string> madeChoices = new HashSet<string>();
    
    /// <summary>
    /// Отметка выбора как сделанного
    /// </summary>
    public void MarkChoiceAsMade(string choiceId)
    {
        // Null or empty ids are dropped. A repeated id is a no-op because the set holds each id
        // once.
        if (!string.IsNullOrEmpty(choiceId))
        {
            madeChoices.Add(choiceId);
            Debug.Log($"Choice marked as made in StorySetupSystem: {choiceId}");
        }
    }
    
    /// <summary>
    /// Проверка, был ли сделан выбор в этой сессии
    /// </summary>
    public bool IsChoiceMade(string choiceId)
    {
        return !string.IsNullOrEmpty(choiceId) && madeChoices.Contains(choiceId);
    }
    
    /// <summary>
    /// Сброс сделанных выборов при старте новой игры
    /// </summary>
    public void ResetAllChoices()
    {
        madeChoices.Clear();
        Debug.Log("All choice states reset in StorySetupSystem");
    }
}
