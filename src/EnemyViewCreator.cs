using UnityEngine;

/// <summary>
/// Builds an enemy's battle view from the enemy prefab and its EnemyData. The view appears at full
/// size: the battle setup kills every tween (CardSystem.Setup) right after the enemies are placed.
/// </summary>
public class EnemyViewCreator : Singleton<EnemyViewCreator>
{
    [SerializeField] private EnemyView enemyViewPrefab;

    public EnemyView CreateEnemyView(EnemyData enemyData, Vector3 position, Quaternion rotation)
    {
        EnemyView enemyView = Instantiate(enemyViewPrefab, position, rotation);
        enemyView.Setup(enemyData);
        return enemyView;
    }
}
