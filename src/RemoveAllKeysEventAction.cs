/*
 * Parameterless event action that removes all keys at once through RemoveAllKeysGA.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Data/EventActions/RemoveAllKeys")]
public class RemoveAllKeysEventAction : EventGameAction
{
    public override GameAction GetGameAction()
    {
        return new RemoveAllKeysGA();
    }
    
    public override string GetActionDescription()
    {
        return "Удалить все ключи";
    }
}
