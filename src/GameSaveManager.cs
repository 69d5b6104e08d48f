/*
 * Copies the player's state into the global game manager and then saves it; if either manager or
 * the player is missing, it silently does nothing.
 */
using graphtest;
using UnityEngine;

public class GameSaveManager : MonoBehaviour
{
    public void SaveGameProgress()
    {
        if (GlobalGameManager.Instance != null && GameManager.Instance != null && GameManager.Instance.player != null)
        {
            GameManager.Instance.player.SaveToGlobalGameManager();
            GlobalGameManager.Instance.SaveGame();
            Debug.Log("Game progress saved");
        }
    }
}
