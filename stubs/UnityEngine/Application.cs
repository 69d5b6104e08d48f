// Stand-in for UnityEngine.Application, Screen, QualitySettings and SystemLanguage (Unity engine): data folders, quit/URL requests, a simulated screen.
using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian,
        Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish,
        Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public static class Application
    {
        static string s_DataPath;

        /// <summary>The repo's data/ folder: GAME_DATA_PATH, else found walking up from the program to a folder holding data/ and src/.</summary>
        public static string dataPath
        {
            get
            {
                // Unity gives the Assets folder in the editor or the player's data folder; here
                // the variable is read before the cache, on every call.
                var env = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (!string.IsNullOrEmpty(env)) return env;
                if (s_DataPath != null) return s_DataPath;
                for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
                    if (Directory.Exists(Path.Combine(dir.FullName, "data")) && Directory.Exists(Path.Combine(dir.FullName, "src")))
                        return s_DataPath = Path.Combine(dir.FullName, "data");
                return s_DataPath = Path.Combine(AppContext.BaseDirectory, "data");
            }
        }

        /// <summary>GAME_PERSISTENT_PATH, else a folder under the user's home; created on first use.</summary>
        public static string persistentDataPath
        {
            get
            {
                var env = Environment.GetEnvironmentVariable("GAME_PERSISTENT_PATH");
                var path = !string.IsNullOrEmpty(env) ? env
                    : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "game-standin");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// Fixed values: Unity reports isPlaying false in edit mode and isEditor true inside the
        /// editor.
        /// </summary>
        public static bool isPlaying => true;
        public static bool isEditor => false;

        /// <summary>The language of the current UI culture; the invariant culture counts as English.</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                var c = CultureInfo.CurrentUICulture;
                if (c.Equals(CultureInfo.InvariantCulture)) return SystemLanguage.English;
                while (!c.IsNeutralCulture && !c.Parent.Equals(CultureInfo.InvariantCulture)) c = c.Parent;
                return Enum.TryParse(c.EnglishName, out SystemLanguage l) ? l : SystemLanguage.Unknown;
            }
        }

        /// <summary>Sends OnApplicationQuit to the scripts on active objects, saves PlayerPrefs and records the request; the host ends the program.</summary>
        public static void Quit()
        {
            foreach (var mb in Engine.LiveBehaviours().ToList()) Engine.Invoke(mb, "OnApplicationQuit");
            PlayerPrefs.Save();
            EngineLoop.QuitRequested = true;
        }

        /// <summary>
        /// Unity opens the address in the system browser; here it is only recorded and printed.
        /// </summary>
        public static void OpenURL(string url)
        {
            EngineLoop.LastOpenedUrl = url;
            Console.WriteLine("[OpenURL] " + url);
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }

    /// <summary>A simulated 1920x1080 display offering a few common sizes.</summary>
    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;
        public static bool fullScreen
        {
            get => fullScreenMode != FullScreenMode.Windowed;
            set => fullScreenMode = value ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed;
        }

        public static Resolution[] resolutions { get; } =
            new[] { (1280, 720), (1366, 768), (1600, 900), (1920, 1080) }.Select(r => new Resolution { width = r.Item1, height = r.Item2 }).ToArray();
        public static Resolution currentResolution => new Resolution { width = 1920, height = 1080 };

        /// <summary>
        /// Takes effect at once, where Unity applies a resolution change at the end of the frame.
        /// </summary>
        public static void SetResolution(int w, int h, bool fullscreen)
        {
            width = w; height = h;
            fullScreen = fullscreen;
        }

        internal static void Reset()
        {
            width = 1920; height = 1080;
            fullScreenMode = FullScreenMode.FullScreenWindow;
        }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }
}
