using DG.Tweening;
using UnityEngine;

/// <summary>
/// Builds an enemy's battle view from the enemy prefab and its EnemyData; the view grows in from
/// nothing.
/// </summary>
public class EnemyViewCreator : Singleton<EnemyViewCreator>
{
    [SerializeField] private EnemyView enemyViewPrefab;
    [SerializeField] private float appearDuration = 0.25f;

    public EnemyView CreateEnemyView(EnemyData enemyData, Vector3 position, Quaternion rotation)
    {
        EnemyView enemyView = Instantiate(enemyViewPrefab, position, rotation);
        enemyView.transform.localScale = Vector3.zero;
        enemyView.transform.DOScale(enemyViewPrefab.transform.localScale, appearDuration);
        enemyView.Setup(enemyData);
        return enemyView;
    }
}
