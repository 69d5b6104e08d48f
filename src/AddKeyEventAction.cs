/*
 * Parameterless event action that emits an AddKeyGA, described as adding a single key.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Data/EventActions/AddKey")]
public class AddKeyEventAction : EventGameAction
{
    public override GameAction GetGameAction()
    {
        return new AddKeyGA();
    }
    
    public override string GetActionDescription()
    {
        return "Добавить 1 ключ";
    }
}
