/*
 * Gates player input: nothing can be played while ActionSystem is performing, and hovering is off
 * during a drag.
 */
using UnityEngine;

public class Interactions : Singleton<Interactions>
{
    public bool PlayerIsDragging { get; set; }

    public bool PlayerCanInteract()
    {
        if (ActionSystem.Instance.IsPerforming)
            return false;

        return true;
    }

    public bool PlayerCanHover()
    {
        if (PlayerIsDragging)
            return false;

        return true;
    }
}
