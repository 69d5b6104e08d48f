/*
 * Asset data for a story card. It holds the display name, sprite, description and objective as
 * plain and localized text, plus narration, a progress counter toward RequiredProgress, a
 * completion event and the evidence needed to finish the card early. Only the progress values
 * change at run time, through SetProgress and AdvanceProgress.
 */
using UnityEngine;
using UnityEngine.Localization;

[CreateAssetMenu(menuName = "Data/StoryCards/NewStoryCard")]
public class StoryCardData : ScriptableObject
{
    [field: SerializeField] public string CardName { get; private set; } // Оставим string для обратной совместимости
    [field: SerializeField] public LocalizedString LocalizedCardName { get; private set; }
    [field: SerializeField] public Sprite Image { get; private set; }
    
    [field: SerializeField] public string Description { get; private set; } // Оставим string для обратной совместимости
    [field: SerializeField] public LocalizedString DescriptionLocalized { get; private set; } // Локализованное описание
    [field: SerializeField] public LocalizedAudioClip NarrationLocalized { get; private set; } // Локализованное аудио

    [field: SerializeField] public string ObjectiveText { get; private set; } // Оставим string для обратной совместимости
    [field: SerializeField] public LocalizedString ObjectiveLocalized { get; private set; } // Локализованное задание

    [field: SerializeField] public int CurrentProgress { get; private set; } = 0;
    [field: SerializeField] public int RequiredProgress { get; private set; }
    
    [field: SerializeField] public EventCardData CompletionEvent { get; private set; }

    /// <summary>
    /// At 0, evidence cannot complete the card; PhaseManager and StoryCardUI act on it only when it
    /// is above 0.
    /// </summary>
    [field: SerializeField] public int RequiredEvidence { get; private set; } = 0;
    
    public void SetProgress(int current, int required)
    {
        CurrentProgress = current;
        RequiredProgress = required;
    }
    
    public void AdvanceProgress(int amount = 1)
    {
        // Capped at RequiredProgress, so 4 of 5 plus 3 gives 5. A negative amount lowers the value
        // with no floor.
        CurrentProgress = Mathf.Min(CurrentProgress + amount, RequiredProgress);
    }
}
