/*
 * Event action asset that empties the contact deck through ClearContactDeckGA.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Data/EventActions/ClearContactDeck")]
public class ClearContactDeckEventAction : EventGameAction
{
    /// <summary>
    /// The field starts with text, so the fallback below is reached only when the asset's text is
    /// cleared to empty.
    /// </summary>
    [SerializeField] private string customDescription = "Очистить все карты из колоды контактов";
    
    public override GameAction GetGameAction()
    {
        return new ClearContactDeckGA();
    }
    
    public override string GetActionDescription()
    {
        if (!string.IsNullOrEmpty(customDescription))
            return customDescription;
        
        return "Очистить колоду контактов";
    }
}
