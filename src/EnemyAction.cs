using System.Collections.Generic;
using MoreMountains.Tools;
using UnityEngine;

/// <summary>
/// Base class for enemy actions
/// </summary>
public abstract class EnemyAction : ScriptableObject
{
    /// <summary>
    /// Sound clips for this action.
    /// </summary>
    public List<AudioClip> actionClips;
    
    /// <summary>
    /// Creates a game action based on this enemy action
    /// </summary>
    /// <param name="enemy">The enemy performing the action</param>
    /// <param name="hero">The hero as target</param>
    /// <param name="allEnemies">List of all enemies</param>
    /// <returns>The appropriate game action</returns>
    public abstract GameAction GetGameAction(EnemyView enemy, CombatantView hero, List<EnemyView> allEnemies);
    
    /// <summary>
    /// Gets description for UI
    /// </summary>
    /// <returns>Action description</returns>
    public abstract string GetActionDescription();
}
