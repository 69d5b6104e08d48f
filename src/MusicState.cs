/// <summary>
/// Music mood played by MusicManager; each state has its own track pool and jingles.
/// NoMusic fades the music out.
/// </summary>
public enum MusicState
{
    Exploration,
    Mystery,
    Combat,
    Victory,
    Defeat,
    Death,
    MainMenu,
    NoMusic
}
