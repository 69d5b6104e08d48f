/*
 * Event action asset that loads a named scene, optionally behind an overlay, through LoadSceneGA.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Data/EventActions/LoadScene")]
public class LoadSceneEventAction : EventGameAction
{
    [SerializeField] private string sceneName = "Level2"; // Имя сцены по умолчанию
    [SerializeField] private bool useOverlay = true; // Показывать overlay
    [SerializeField] private string customDescription = "";
    
    public override GameAction GetGameAction()
    {
        return new LoadSceneGA(sceneName, useOverlay);
    }
    
    public override string GetActionDescription()
    {
        // Custom text overrides the generated description, which otherwise names the scene to
        // load.
        if (!string.IsNullOrEmpty(customDescription))
            return customDescription;
        
        return "Загрузить сцену: " + sceneName;
    }
}
