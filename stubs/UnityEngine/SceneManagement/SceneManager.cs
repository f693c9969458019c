// Engine stand-in (not Unity's code): scenes registered by name and build index with the code that
// builds their objects (the player registers them); loads and unloads finish in a later frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    internal sealed class SceneData
    {
        static int s_nextHandle = 1;
        internal readonly int handle = s_nextHandle++;
        internal string name = "";
        internal int buildIndex = -1;
        internal bool isLoaded;
    }

    public struct Scene
    {
        internal readonly SceneData m_data;

        internal Scene(SceneData data) { m_data = data; }

        public string name { get { return m_data?.name; } }

        public int buildIndex { get { return m_data == null ? -1 : m_data.buildIndex; } }

        public bool isLoaded { get { return m_data != null && m_data.isLoaded; } }

        public int handle { get { return m_data == null ? 0 : m_data.handle; } }

        public bool IsValid() { return m_data != null; }

        public GameObject[] GetRootGameObjects() { return World.RootsOf(m_data); }

        public static bool operator ==(Scene a, Scene b) { return a.m_data == b.m_data; }

        public static bool operator !=(Scene a, Scene b) { return a.m_data != b.m_data; }

        public override bool Equals(object other) { return other is Scene s && s == this; }

        public override int GetHashCode() { return handle; }
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static event UnityAction<Scene> sceneUnloaded;

        public static int sceneCount { get { return Scenes.Loaded().Count(); } }

        public static int sceneCountInBuildSettings { get { return Scenes.BuildCount(); } }

        public static Scene GetActiveScene() { return new Scene(Scenes.Active()); }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            Scenes.SetActive(scene.m_data);
            return true;
        }

        public static Scene GetSceneAt(int index) { return new Scene(Scenes.Loaded().ElementAt(index)); }

        public static Scene GetSceneByName(string name) { return new Scene(Scenes.Loaded().FirstOrDefault(s => s.name == name)); }

        public static Scene GetSceneByBuildIndex(int buildIndex)
        {
            return new Scene(Scenes.Loaded().FirstOrDefault(s => s.buildIndex == buildIndex));
        }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

        public static void LoadScene(string sceneName, LoadSceneMode mode) { Scenes.QueueLoad(Scenes.Find(sceneName), mode); }

        public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex, LoadSceneMode.Single); }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { Scenes.QueueLoad(Scenes.Find(sceneBuildIndex), mode); }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Scenes.QueueLoad(Scenes.Find(sceneName), mode); }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single); }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) { return Scenes.QueueLoad(Scenes.Find(sceneBuildIndex), mode); }

        public static AsyncOperation UnloadSceneAsync(string sceneName) { return Scenes.QueueUnload(Scenes.Loaded().FirstOrDefault(s => s.name == sceneName)); }

        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex)
        {
            return Scenes.QueueUnload(Scenes.Loaded().FirstOrDefault(s => s.buildIndex == sceneBuildIndex));
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene) { return Scenes.QueueUnload(scene.m_data); }

        [Obsolete("Use SceneManager.UnloadSceneAsync.")]
        public static bool UnloadScene(string sceneName) { return Scenes.Unload(Scenes.Loaded().FirstOrDefault(s => s.name == sceneName)); }

        [Obsolete("Use SceneManager.UnloadSceneAsync.")]
        public static bool UnloadScene(int sceneBuildIndex) { return Scenes.Unload(Scenes.Loaded().FirstOrDefault(s => s.buildIndex == sceneBuildIndex)); }

        [Obsolete("Use SceneManager.UnloadSceneAsync.")]
        public static bool UnloadScene(Scene scene) { return Scenes.Unload(scene.m_data); }

        internal static void RaiseLoaded(SceneData scene, LoadSceneMode mode) { sceneLoaded?.Invoke(new Scene(scene), mode); }

        internal static void RaiseUnloaded(SceneData scene) { sceneUnloaded?.Invoke(new Scene(scene)); }

        internal static void ClearEvents()
        {
            sceneLoaded = null;
            sceneUnloaded = null;
        }
    }

    /// <summary>The registered scenes, the loaded ones and the loads waiting for the next frame.</summary>
    internal static class Scenes
    {
        sealed class Entry
        {
            public string name;
            public int buildIndex;
            public Action build;
        }

        sealed class Pending
        {
            public Entry entry;
            public SceneData unload;
            public LoadSceneMode mode;
            public AsyncOperation op;
        }

        static readonly List<Entry> s_registered = new List<Entry>();
        static readonly List<SceneData> s_loaded = new List<SceneData>();
        static readonly List<Pending> s_pending = new List<Pending>();
        static SceneData s_active, s_dontDestroy;

        internal static void Register(string name, int buildIndex, Action build)
        {
            // A build holds one scene per name and one per build index.
            s_registered.RemoveAll(e => e.name == name || (buildIndex >= 0 && e.buildIndex == buildIndex));
            s_registered.Add(new Entry { name = name, buildIndex = buildIndex, build = build });
        }

        internal static int BuildCount() { return s_registered.Count(e => e.buildIndex >= 0); }

        internal static IEnumerable<SceneData> Loaded() { return s_loaded.Where(s => s.isLoaded).ToArray(); }

        internal static SceneData Active()
        {
            if (s_active == null)
            {
                s_active = new SceneData { name = "Untitled", isLoaded = true };
                s_loaded.Add(s_active);
            }
            return s_active;
        }

        internal static void SetActive(SceneData scene) { s_active = scene; }

        internal static SceneData DontDestroy()
        {
            return s_dontDestroy ?? (s_dontDestroy = new SceneData { name = "DontDestroyOnLoad", isLoaded = true });
        }

        static Entry Find(Func<Entry, bool> match, string what)
        {
            Entry e = s_registered.FirstOrDefault(match);
            if (e == null) Debug.LogError("Scene '" + what + "' couldn't be loaded because it has not been added to the build settings.");
            return e;
        }

        internal static object Find(string name) { return Find(e => e.name == name, name); }

        internal static object Find(int buildIndex) { return Find(e => e.buildIndex == buildIndex, buildIndex.ToString()); }

        internal static AsyncOperation QueueLoad(object entry, LoadSceneMode mode)
        {
            if (entry == null) return null;
            Pending p = new Pending { entry = (Entry)entry, mode = mode, op = new AsyncOperation() };
            s_pending.Add(p);
            return p.op;
        }

        internal static AsyncOperation QueueUnload(SceneData scene)
        {
            // Any loaded scene can be queued for unloading here, even the only one. Unity does not
            // allow the last loaded scene to be unloaded this way.
            if (scene == null || !scene.isLoaded) return null;
            Pending p = new Pending { unload = scene, op = new AsyncOperation() };
            s_pending.Add(p);
            return p.op;
        }

        /// <summary>Carries out the loads and unloads asked for before this frame, in order.</summary>
        internal static void ProcessPending()
        {
            foreach (Pending p in s_pending.ToArray())
            {
                // Only the held operation waits here, and later entries in the queue still run on
                // this pass. In Unity, an operation held back by allowSceneActivation also holds
                // back the scene operations queued after it.
                if (!p.op.allowSceneActivation) continue;
                s_pending.Remove(p);
                if (p.unload != null) Unload(p.unload);
                else Load(p.entry, p.mode);
                p.op.Complete();
            }
        }

        static void Load(Entry entry, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (SceneData s in Loaded().ToArray()) Unload(s);
            SceneData scene = new SceneData { name = entry.name, buildIndex = entry.buildIndex, isLoaded = true };
            s_loaded.Add(scene);
            if (mode == LoadSceneMode.Single || s_active == null || !s_active.isLoaded) s_active = scene;
            World.s_building++;
            World.s_buildingScene = scene;
            try
            {
                entry.build();
            }
            finally
            {
                World.s_buildingScene = null;
                World.s_building--;
            }
            foreach (GameObject root in World.RootsOf(scene)) World.ActivateBranch(root);
            if (mode == LoadSceneMode.Single) Time.levelLoadTime = Time.time;
            SceneManager.RaiseLoaded(scene, mode);
        }

        internal static bool Unload(SceneData scene)
        {
            if (scene == null || !scene.isLoaded) return false;
            foreach (GameObject root in World.RootsOf(scene)) World.DestroyNow(root);
            scene.isLoaded = false;
            s_loaded.Remove(scene);
            if (s_active == scene) s_active = s_loaded.FirstOrDefault(s => s.isLoaded);
            SceneManager.RaiseUnloaded(scene);
            return true;
        }

        internal static void Clear()
        {
            s_loaded.Clear();
            s_pending.Clear();
            s_active = null;
            s_dontDestroy = null;
        }
    }
}
