/*
 * Enemy definition asset holding combat stats, visuals, collider geometry, an action sequence,
 * sounds and animation settings. Most values are properties with private setters, so code outside
 * the class can read them but not reassign them.
 */
using SerializeReferenceEditor;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Localization;

[CreateAssetMenu(menuName = "Data/Enemy")]
public class EnemyData : ScriptableObject
{
    [field: SerializeField] public string enemyName { get; private set; }
    [field: SerializeField] public LocalizedString localizedEnemyName { get; private set; }
    [field: SerializeField] public Sprite Image { get; private set; }
    [field: SerializeField] public int Health { get; private set; }
    [field: SerializeField] public int AttackPower { get; private set; }
    [field: SerializeField] public int MovementSpeed { get; private set; }
    [field: SerializeField] public bool isHunter { get; private set; }
    [field: SerializeField] public GameObject Figure { get; private set; }
    /// <summary>
    /// Initializers like this only give newly created assets a starting value; existing assets keep
    /// whatever was serialized, so changing a default does not update them.
    /// </summary>
    [field: SerializeField] public float AttackTextHeight { get; private set; } = 4.85f;
    
    /// <summary>
    /// Default collider size and center for new assets; each asset stores its own values once
    /// saved.
    /// </summary>
    [field: SerializeField] public Vector3 BoxColliderSize { get; private set; } = new Vector3(2.76f, 4.71f, 0.04f);
    [field: SerializeField] public Vector3 BoxColliderCenter { get; private set; } = new Vector3(0f, 0f, 0f);
    
    /// <summary>
    /// Unlike the other members, this is a public field rather than a private-set property, so
    /// other code can write it directly.
    /// </summary>
    [SerializeField] public UnityEngine.Color enemyColor = UnityEngine.Color.red;
    
    /// <summary>
    /// Starts as an empty list, so a new asset has no actions rather than a null sequence.
    /// </summary>
    [field: SerializeField] public List<EnemyActionSet> ActionSequence { get; private set; } = new List<EnemyActionSet>();
    
    [field: Space(10)]
    [field: Header("Sounds")]
    [field: SerializeField] public List<AudioClip> Steps { get; private set; }
    [field: SerializeField] public List<AudioClip> Hurt { get; private set; }
    [field: SerializeField] public List<AudioClip> SpawnSounds { get; private set; }
    [field: SerializeField] public List<AudioClip> DeathSounds { get; private set; }
    
    [field: Space(10)]
    [field: Header("Animation Settings")]
    
    [field: SerializeField] public graphtest.EnemyAppearanceSettings appearanceSettings { get; private set; } = new graphtest.EnemyAppearanceSettings();
    [field: SerializeField] public graphtest.EnemyDeathSettings deathSettings { get; private set; } = new graphtest.EnemyDeathSettings();
}
