using System;
using System.IO;
using System.Linq;
using GameHost;
using UnityEngine;

/// <summary>
/// What every job test starts from: a fresh save folder and a clean engine, and the host's typed
/// commands to play with.
/// </summary>
public abstract class HostSession : IDisposable
{
    protected HostSession()
    {
        Environment.SetEnvironmentVariable("GAME_PERSISTENT_PATH", Path.Combine(Path.GetTempPath(), "job-" + Guid.NewGuid().ToString("N")));
        EngineLoop.Reset();
    }

    public void Dispose() => EngineLoop.Reset();

    /// <summary>Types the lines one by one and returns what they printed.</summary>
    protected static string Play(params string[] lines) => string.Concat(lines.Select(Host.Execute));

    /// <summary>Starts the game and begins a new run in slot 1 with the given hero button.</summary>
    protected static void NewGame(string heroButton = "Hero1")
    {
        Host.Start();
        Play("click NewGameButton", "click Slot01", "click SelectCharacterButton", "click " + heroButton, "click StartGameButton");
    }
}
