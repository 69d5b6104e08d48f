using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The enemies' turn; EnemiesToAct stays null unless the caller names the enemies.
/// </summary>
public class EnemyTurnGA : GameAction
{
    /// <summary>
    /// Public field holding the caller's list as passed, not a copy.
    /// </summary>
    public List<EnemyView> EnemiesToAct;

    public EnemyTurnGA()
    {
    }

    public EnemyTurnGA(List<EnemyView> enemies)
    {
        EnemiesToAct = enemies;
    }
}
