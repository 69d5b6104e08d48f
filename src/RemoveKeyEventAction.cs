/*
 * Parameterless event action that removes one key through RemoveKeyGA.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Data/EventActions/RemoveKey")]
public class RemoveKeyEventAction : EventGameAction
{
    public override GameAction GetGameAction()
    {
        return new RemoveKeyGA();
    }
    
    public override string GetActionDescription()
    {
        return "Удалить 1 ключ";
    }
}
