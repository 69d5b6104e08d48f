/*
 * Kills every DOTween tween, starts unloading unused assets and forces a garbage collection before
 * a scene load.
 */
using DG.Tweening;
using UnityEngine;

public class GlobalCleanupManager : Singleton<GlobalCleanupManager>
{
    public void CleanupBeforeSceneLoad()
    {
        Debug.Log("Performing global cleanup...");

        DOTween.KillAll();
        
        Resources.UnloadUnusedAssets();
        
        System.GC.Collect();
        
        Debug.Log("Global cleanup completed");
    }
}
