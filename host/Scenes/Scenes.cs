using UnityEngine.SceneManagement;

namespace GameHost
{
    /// <summary>Registers the scene builders under the names the game's code loads.</summary>
    public static partial class Scenes
    {
        public static void RegisterAll()
        {
            SceneManager.RegisterScene("Boot", BootScene.Build);
            SceneManager.RegisterScene("Session", SessionScene.Build);
            SceneManager.RegisterScene("MainMenu", MainMenuScene.Build);
            SceneManager.RegisterScene("MOTD_NewspaperOffice", LevelScene.Build);
        }
    }
}
