/*
 * Game action that describes an enemy animation: which enemy, which motion type, an optional sound
 * and a target position.
 */
using System;
using UnityEngine;

public class EnemyVisualActionGA : GameAction
{
    public EnemyView Enemy { get; private set; }
    public AnimationType Type { get; private set; }
    public Vector3 TargetPosition { get; private set; }
    public AudioClip Sound { get; private set; }

    public enum AnimationType
    {
        MoveForward,   
        MoveBack,       
        CastJump        
    }

    public EnemyVisualActionGA(EnemyView enemy, AnimationType type, AudioClip sound = null)
    {
        Enemy = enemy;
        Type = type;
        Sound = sound;
        // Captures the enemy's current position at construction; Vector3 is a struct, so later
        // movement of the enemy does not change TargetPosition.
        TargetPosition = enemy.transform.position;
    }

    /// <summary>
    /// This constructor always uses MoveBack with no sound and takes the position from the caller.
    /// </summary>
    public EnemyVisualActionGA(EnemyView enemy, Vector3 targetPosition)
    {
        Enemy = enemy;
        Type = AnimationType.MoveBack;
        TargetPosition = targetPosition;
        Sound = null;
    }
}
