/*
 * While enabled, watches scene unloads; when an unloaded scene's name contains a fixed marker,
 * every DOTween tween is killed and a garbage collection is forced.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class SceneLifecycleManager : MonoBehaviour
{
    private void OnEnable() => SceneManager.sceneUnloaded += OnSceneUnloaded;
    private void OnDisable() => SceneManager.sceneUnloaded -= OnSceneUnloaded;

    private void OnSceneUnloaded(Scene scene)
    {
        if (scene.name.Contains("MOTD"))
        {
            DOTween.KillAll();
            System.GC.Collect();
        }
    }
}
