/// <summary>
/// Game action for loading a scene via Game Action system
/// </summary>
public class LoadSceneGA : GameAction
{
    public string SceneName { get; set; }
    /// <summary>
    /// The overlay is on by default.
    /// </summary>
    public bool UseOverlay { get; set; } = true;

    public LoadSceneGA(string sceneName, bool useOverlay = true)
    {
        SceneName = sceneName;
        UseOverlay = useOverlay;
    }
}
