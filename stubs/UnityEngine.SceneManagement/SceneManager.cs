// Stand-in for UnityEngine.SceneManagement (Unity engine): scenes built by host-registered builders, Single/Additive loads, sceneLoaded/sceneUnloaded.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    internal sealed class SceneData
    {
        static int s_NextHandle;
        internal readonly int handle = ++s_NextHandle;
        internal string name;
        internal int buildIndex = -1;
        internal bool loaded;
        /// <summary>Objects in a live scene get their lifecycle; a scene is not live while its builder runs.</summary>
        internal bool live;
    }

    public struct Scene : IEquatable<Scene>
    {
        readonly SceneData m_Data;
        internal Scene(SceneData data) { m_Data = data; }
        internal SceneData Data => m_Data;

        public string name => m_Data?.name;
        public int buildIndex => m_Data?.buildIndex ?? -1;
        public bool isLoaded => m_Data != null && m_Data.loaded;
        public int handle => m_Data?.handle ?? 0;
        public bool IsValid() => m_Data != null;

        public GameObject[] GetRootGameObjects()
        {
            var d = m_Data;
            return Engine.Objects.Where(g => g.m_Scene == d && g.transform.parent == null && !g.m_Destroyed).ToArray();
        }

        public static bool operator ==(Scene a, Scene b) => a.m_Data == b.m_Data;
        public static bool operator !=(Scene a, Scene b) => a.m_Data != b.m_Data;
        public bool Equals(Scene o) => m_Data == o.m_Data;
        public override bool Equals(object o) => o is Scene s && Equals(s);
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();
        static readonly List<string> s_BuildOrder = new List<string>();
        static readonly List<SceneData> s_Loaded = new List<SceneData>();

        internal static SceneData ActiveSceneData;
        internal static SceneData BuildingScene;
        internal static SceneData DontDestroyScene;
        internal static SceneData PrefabHolder;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;

        static SceneManager() => ResetScenes();

        /// <summary>Host: registers the code that builds a scene; loading the scene by name runs it.</summary>
        public static void RegisterScene(string name, Action build)
        {
            if (!s_BuildOrder.Contains(name)) s_BuildOrder.Add(name);
            s_Builders[name] = build;
        }

        internal static void ResetScenes()
        {
            s_Loaded.Clear();
            DontDestroyScene = new SceneData { name = "DontDestroyOnLoad", loaded = true, live = true };
            PrefabHolder = new SceneData { name = "Prefabs" };
            ActiveSceneData = new SceneData { name = "Untitled", loaded = true, live = true };
            s_Loaded.Add(ActiveSceneData);
            BuildingScene = null;
            sceneLoaded = null;
            sceneUnloaded = null;
        }

        public static int sceneCount => s_Loaded.Count;
        public static Scene GetSceneAt(int index) => new Scene(s_Loaded[index]);
        public static Scene GetActiveScene() => new Scene(ActiveSceneData);
        public static Scene GetSceneByName(string name) => new Scene(s_Loaded.FirstOrDefault(s => s.name == name));

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded || !s_Loaded.Contains(scene.Data)) return false;
            ActiveSceneData = scene.Data;
            return true;
        }

        /// <summary>Loads at the start of the next frame, as Unity does.</summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => LoadSceneAsync(sceneName, mode);

        /// <summary>Null, with an error logged, for a scene no builder was registered for.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (!s_Builders.ContainsKey(sceneName))
            {
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            return new AsyncOperation(() => Load(sceneName, mode), 1);
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            // Only a scene that is not loaded is refused here. This stub therefore also unloads
            // the last loaded scene, and Unload then leaves ActiveSceneData null. Unity instead
            // refuses to unload the last loaded scene and returns null.
            if (!scene.isLoaded) return null;
            var data = scene.Data;
            return new AsyncOperation(() => Unload(data), 1);
        }

        static void Load(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (var s in s_Loaded.ToArray()) Unload(s);
            var data = new SceneData { name = sceneName, buildIndex = s_BuildOrder.IndexOf(sceneName), loaded = true };
            s_Loaded.Add(data);
            if (mode == LoadSceneMode.Single || ActiveSceneData == null) ActiveSceneData = data;
            var outer = BuildingScene;
            BuildingScene = data;
            try
            {
                s_Builders[sceneName]();
                data.live = true;
                foreach (var root in new Scene(data).GetRootGameObjects()) Engine.RefreshActive(root);
            }
            finally { BuildingScene = outer; }
            sceneLoaded?.Invoke(new Scene(data), mode);
        }

        static void Unload(SceneData data)
        {
            if (!s_Loaded.Remove(data)) return;
            foreach (var root in new Scene(data).GetRootGameObjects()) Engine.DestroyNow(root);
            data.loaded = false;
            data.live = false;
            if (ActiveSceneData == data) ActiveSceneData = s_Loaded.FirstOrDefault();
            sceneUnloaded?.Invoke(new Scene(data));
        }
    }
}
