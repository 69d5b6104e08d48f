/*
 * Calls ActionSystem.ClearAllSubscriptions on Awake, then logs when an ActionSystem object is in
 * the scene.
 */
using UnityEngine;

public class SceneInitializer : MonoBehaviour
{
    void Awake()
    {
        ActionSystem.ClearAllSubscriptions();
        
        if (FindObjectOfType<ActionSystem>() != null)
        {
            Debug.Log("ActionSystem found and initialized");
        }
    }
}
