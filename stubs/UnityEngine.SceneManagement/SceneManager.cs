// Stand-in for Unity's SceneManager, Scene and SceneUtility (not the engine): scenes are pieces of code the host registers by
// name (standing in for the scene files) and a build-settings list of paths; single and additive loads, done at the start of
// the next frame as in Unity, and unloads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Loading goes in two steps: LoadSceneAsync checks the name against the registered builders
    /// and queues a closure in pending, and the host's RunPending call runs it. Load then, in
    /// single mode, destroys the root objects of every loaded scene, creates a fresh SceneData, and
    /// runs the builder with buildingScene pointing at it and Awake held back. Only after that is
    /// the scene marked loaded and its operation completed. Reset clears all of this state and
    /// restores the untitled active scene.
    /// </summary>
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    internal sealed class SceneData
    {
        static int nextHandle = 1;
        internal readonly int handle = nextHandle++;
        internal string name;
        internal bool isLoaded;
    }

    public struct Scene
    {
        readonly SceneData data;
        internal Scene(SceneData data) { this.data = data; }

        public string name { get { return data?.name; } }
        public string path { get { return SceneManager.PathOf(name); } }
        public int buildIndex { get { return SceneManager.BuildIndexOf(name); } }
        public bool isLoaded { get { return data != null && data.isLoaded; } }
        public int handle { get { return data?.handle ?? 0; } }
        public bool IsValid() { return data != null; }

        public GameObject[] GetRootGameObjects()
        {
            SceneData d = data;
            return GameObject.all.Where(g => g.sceneData == d && g.transform.parent == null && !g.isAsset).ToArray();
        }

        public static bool operator ==(Scene a, Scene b) { return a.data == b.data; }
        public static bool operator !=(Scene a, Scene b) { return a.data != b.data; }
        public override bool Equals(object other) { return other is Scene s && s == this; }
        public override int GetHashCode() { return handle; }
    }

    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static readonly List<string> buildPaths = new List<string>();
        internal static readonly List<SceneData> loaded = new List<SceneData>();
        internal static readonly List<Action> pending = new List<Action>();
        internal static SceneData dontDestroyScene = new SceneData { name = "DontDestroyOnLoad", isLoaded = true };
        internal static SceneData activeSceneData = Untitled();
        internal static SceneData buildingScene;

        static SceneData Untitled()
        {
            var scene = new SceneData { name = "", isLoaded = true };
            loaded.Add(scene);
            return scene;
        }

        public static int sceneCountInBuildSettings { get { return buildPaths.Count; } }

        internal static string PathOf(string name)
        {
            return buildPaths.FirstOrDefault(p => Path.GetFileNameWithoutExtension(p) == name) ?? "";
        }

        internal static int BuildIndexOf(string name)
        {
            return buildPaths.FindIndex(p => Path.GetFileNameWithoutExtension(p) == name);
        }

        static string NameOf(int buildIndex)
        {
            return buildIndex >= 0 && buildIndex < buildPaths.Count ? Path.GetFileNameWithoutExtension(buildPaths[buildIndex]) : null;
        }

        public static Scene GetActiveScene() { return new Scene(activeSceneData); }

        /// <summary>
        /// Only a loaded scene whose name matches exactly is found here; Unity also accepts a scene
        /// path, which this stub never matches.
        /// </summary>
        public static Scene GetSceneByName(string name) { return new Scene(loaded.FirstOrDefault(s => s.name == name)); }

        public static void LoadScene(string sceneName) { LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { LoadSceneAsync(sceneName, mode); }
        public static void LoadScene(int sceneBuildIndex) { LoadSceneAsync(NameOf(sceneBuildIndex), LoadSceneMode.Single); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { LoadSceneAsync(NameOf(sceneBuildIndex), mode); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(NameOf(sceneBuildIndex), LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) { return LoadSceneAsync(NameOf(sceneBuildIndex), mode); }

        /// <summary>Queues the load for the start of the next frame; the operation is done once the scene's objects are awake.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            string name = sceneName == null ? null : Path.GetFileNameWithoutExtension(sceneName);
            if (name == null || !builders.ContainsKey(name))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            var op = new AsyncOperation();
            pending.Add(() => Load(name, mode, op));
            return op;
        }

        static void Load(string name, LoadSceneMode mode, AsyncOperation op)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData s in loaded.ToArray()) Unload(s);
            }
            var scene = new SceneData { name = name };
            loaded.Add(scene);
            if (mode == LoadSceneMode.Single || activeSceneData == null) activeSceneData = scene;
            SceneData outer = buildingScene;
            buildingScene = scene;
            try
            {
                using (new AwakeSuspension())
                {
                    builders[name]();
                }
            }
            finally
            {
                buildingScene = outer;
            }
            scene.isLoaded = true;
            op.Complete();
        }

        static void Unload(SceneData scene)
        {
            foreach (GameObject g in GameObject.all.ToArray())
            {
                if (g.sceneData == scene && g.transform.parent == null && !g.isAsset) g.DestroyTree();
            }
            scene.isLoaded = false;
            loaded.Remove(scene);
            if (activeSceneData == scene) activeSceneData = loaded.FirstOrDefault();
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            SceneData d = loaded.FirstOrDefault(s => s.handle == scene.handle);
            // Unlike Unity, which refuses to unload the last loaded scene and returns null, this
            // stub queues the unload anyway; when that scene was active, the active scene becomes
            // null.
            if (d == null) return null;
            var op = new AsyncOperation();
            pending.Add(() => { Unload(d); op.Complete(); });
            return op;
        }

        internal static void RunPending()
        {
            Action[] work = pending.ToArray();
            pending.Clear();
            foreach (Action a in work) a();
        }

        internal static void Reset()
        {
            builders.Clear();
            buildPaths.Clear();
            loaded.Clear();
            pending.Clear();
            dontDestroyScene = new SceneData { name = "DontDestroyOnLoad", isLoaded = true };
            activeSceneData = Untitled();
            buildingScene = null;
        }
    }

    public static class SceneUtility
    {
        public static int GetBuildIndexByScenePath(string scenePath) { return SceneManager.buildPaths.IndexOf(scenePath); }

        public static string GetScenePathByBuildIndex(int buildIndex)
        {
            return buildIndex >= 0 && buildIndex < SceneManager.buildPaths.Count ? SceneManager.buildPaths[buildIndex] : "";
        }
    }
}
