/*
 * Spawns an intrigue card view from a prefab, passes it the card data and continue callback, and
 * starts its centre presentation; returns null when either spawn point is unassigned.
 */
using UnityEngine;

public class IntrigueCardViewCreator : Singleton<IntrigueCardViewCreator>
{
    [SerializeField] private IntrigueCardView intrigueCardViewPrefab;
    [SerializeField] private Transform intrigueCardSpawnPoint;
    [SerializeField] private Transform centerScreenSpawnPoint;

    public IntrigueCardView CreateIntrigueCardView( IntrigueCardData intrigueCard, System.Action onContinueCallback)
    {
        if (centerScreenSpawnPoint == null || intrigueCardSpawnPoint == null)
        {
            Debug.LogError("Spawn points are not set in IntrigueCardViewCreator!");
            return null;
        }
        IntrigueCardView intrigueCardView = Instantiate(intrigueCardViewPrefab);
        
        intrigueCardView.Setup(intrigueCard);
        intrigueCardView.OnContinue = onContinueCallback; 
        // Centre scale is 1.5 × the centre point's localScale, e.g. (1,1,1) becomes (1.5,1.5,1.5);
        // the card spawn point gives the resting position and scale.
        intrigueCardView.ShowInCenter(centerScreenSpawnPoint.position, centerScreenSpawnPoint.localScale * 1.5f, intrigueCardSpawnPoint.position, intrigueCardSpawnPoint.localScale);
        return intrigueCardView;
    }
}
