/*
 * Shows an aiming arrow while the player picks a target, then returns the enemy found under the
 * release point.
 */
using UnityEngine;

public class ManualTargetSystem : Singleton<ManualTargetSystem>
{
    [SerializeField]
    private ArrowView arrowView;
    [SerializeField]
    private LayerMask targetLayerMask;

    public void StartTargeting(Vector3 startPosition)
    {
        arrowView.gameObject.SetActive(true);
        arrowView.SetupArrow(startPosition);
    }
    
    public EnemyView EndTargeting(Vector3 endPosition)
    {
        arrowView.gameObject.SetActive(false);

        // The ray runs along +Z from the release point for at most 10 units and only against
        // targetLayerMask. A hit without an EnemyView yields null.
        Ray ray = new Ray(endPosition, Vector3.forward);
        
        if (Physics.Raycast(ray, out RaycastHit hit, 10, targetLayerMask))
        {
            if (hit.collider == null)
                return null;
            
            if (hit.transform.TryGetComponent(out EnemyView enemyView))
                return enemyView;
        }

        return null;
    }
}
