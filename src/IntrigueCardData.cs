using UnityEngine;
using UnityEngine.Localization;

[CreateAssetMenu(menuName = "Data/IntrigueCards/NewIntrigueCard")]
public class IntrigueCardData : ScriptableObject
{
    [field: SerializeField] public string CardName { get; private set; } // Оставим string для обратной совместимости
    [field: SerializeField] public LocalizedString LocalizedCardName { get; private set; }
    [field: SerializeField] public Sprite Image { get; private set; }

    [field: SerializeField] public string Description { get; private set; } // Оставим string для обратной совместимости
    [field: SerializeField] public LocalizedString DescriptionLocalized { get; private set; } // Локализованное описание
    [field: SerializeField] public LocalizedAudioClip NarrationLocalized { get; private set; } // Локализованное аудио

    // Флаг для финальной карты
    [field: SerializeField] public bool IsFinalCard { get; private set; } = false;

    // Событие, которое сработает при разрешении интриги
    [field: SerializeField] public EventCardData ResolutionEvent { get; private set; }
	
    /// <summary>
    /// Shown on the intrigue card UI as its chaos number.
    /// </summary>
    [field: SerializeField] public int ChaosValue { get; private set; } = 10;
}
