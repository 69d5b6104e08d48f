/*
 * Base class for event action assets; subclasses build a GameAction, and the description defaults
 * to the concrete class name.
 */
using UnityEngine;

public abstract class EventGameAction : ScriptableObject
{
    public abstract GameAction GetGameAction();
    
    public virtual string GetActionDescription()
    {
        return GetType().Name;
    }
}
