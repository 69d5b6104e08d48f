using System.Collections.Generic;
using UnityEngine;

public class EnemyTurnGA : GameAction
{
    /// <summary>
    /// Public field holding the caller's list as passed, not a copy.
    /// </summary>
    public List<EnemyView> EnemiesToAct;
    
    public EnemyTurnGA(List<EnemyView> enemies)
    {
        EnemiesToAct = enemies;
    }
}
