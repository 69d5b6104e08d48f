using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Keeps EnemyViews in step with the cards on the board. A new enemy takes the slot indexed by the
/// current count, so the count must stay below slots.Count.
/// </summary>
public class EnemyBoardView : MonoBehaviour
{
    // Slots for enemies
    [SerializeField] private List<Transform> slots;

    // The list of enemyViews which is updated during addition and removal of cards
    public List<EnemyView> EnemyViews { get; private set; } = new List<EnemyView>();

    // Put an enemy card on the board
    public EnemyView AddEnemy(EnemyData enemyData)
    {
        // Choose place for the card
        Transform enemySlot = slots[EnemyViews.Count];

        // Create card twin
        EnemyViewCreator creator = Singleton<EnemyViewCreator>.Instance;
        EnemyView enemyView = creator.CreateEnemyView(enemyData, enemySlot.position, enemySlot.rotation);

        // Set the card twin and slot relationship
        enemyView.transform.parent = enemySlot;

        // Add card twin to the list that reflects cards on the table 
        EnemyViews.Add(enemyView);
        return enemyView;
    }

    /// <summary>
    /// The enemy leaves the list before the shrink, so the victory check at the end sees the board
    /// without it.
    /// </summary>
    public IEnumerator RemoveEnemy(EnemyView enemyView)
    {
        // Remove card twin from the list that reflects cards on the table 
        EnemyViews.Remove(enemyView);
        // Play animation
        Tween tween = enemyView.transform.DOScale(Vector3.zero, 0.25f);
        yield return tween.WaitForCompletion();
        // Destroy card
        enemyView.SafeDestroy();
        CheckForVictory();
    }

    private void CheckForVictory()
    {
        if (EnemyViews.Count == 0)
        {
            VictoryGA victoryGA = new VictoryGA();
            Singleton<ActionSystem>.Instance.AddReaction(victoryGA);
        }
    }
}
