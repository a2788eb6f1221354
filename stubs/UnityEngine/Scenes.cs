// Stand-in for Unity's SceneManagement: a scene is built by the host's scene table (SceneBuilder),
// LoadScene replaces the scene at the end of the frame, keeping DontDestroyOnLoad objects.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        readonly string sceneName;

        internal Scene(string name) { sceneName = name; }

        public string name => sceneName ?? "";
        public string path => "Assets/Scenes/" + name + ".unity";
        public int buildIndex => SceneManager.BuildIndexOf(name);
        public bool isLoaded => sceneName != null;
        public bool IsValid() => sceneName != null;
        public int rootCount => GetRootGameObjects().Length;

        public GameObject[] GetRootGameObjects() { string n = name; return Engine.Roots().Where(g => g.scene.name == n).ToArray(); }

        public static bool operator ==(Scene a, Scene b) => a.name == b.name;
        public static bool operator !=(Scene a, Scene b) => a.name != b.name;
        public override bool Equals(object o) => o is Scene s && s == this;
        public override int GetHashCode() => name.GetHashCode();
    }

    public static class SceneManager
    {
        static string active;
        static string pending;
        static AsyncOperation pendingOp;

        /// <summary>The host's scene table: builds the named scene's objects. Set by the start.</summary>
        public static Action<string> SceneBuilder;

        /// <summary>Scene names in build order, for buildIndex; set by the start.</summary>
        public static List<string> BuildOrder = new List<string>();

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        public static int sceneCount => 1;
        public static int sceneCountInBuildSettings => BuildOrder.Count;

        internal static int BuildIndexOf(string name) => BuildOrder.IndexOf(name);

        public static Scene GetActiveScene() => new Scene(active ?? "");

        public static Scene GetSceneByName(string name) => name == active ? new Scene(active) : default;

        public static Scene GetSceneAt(int index) => GetActiveScene();

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);

        public static void LoadScene(int sceneBuildIndex) => LoadScene(BuildOrder[sceneBuildIndex]);

        /// <summary>
        /// The mode is ignored and the load always replaces the scene, while Unity's Additive mode
        /// keeps the current scene loaded.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            pending = sceneName;
            pendingOp = null;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(BuildOrder[sceneBuildIndex]);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            pending = sceneName;
            pendingOp = new AsyncOperation();
            return pendingOp;
        }

        /// <summary>
        /// Nothing is unloaded in this stub; the operation is returned already finished.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(string sceneName) { AsyncOperation op = new AsyncOperation(); op.Finish(); return op; }

        /// <summary>
        /// The active scene is not changed here, while Unity makes the given scene active.
        /// </summary>
        public static bool SetActiveScene(Scene scene) => true;

        /// <summary>Loads the scene now (the start's first load, and each pending load at a frame's end).</summary>
        public static void LoadNow(string sceneName)
        {
            Scene old = GetActiveScene();
            if (active != null)
            {
                Engine.UnloadScene();
                sceneUnloaded?.Invoke(old);
            }
            active = sceneName;
            Time.LevelLoaded();
            Engine.Build(() => SceneBuilder?.Invoke(sceneName));
            activeSceneChanged?.Invoke(old, GetActiveScene());
            sceneLoaded?.Invoke(GetActiveScene(), LoadSceneMode.Single);
        }

        internal static void ProcessPending()
        {
            if (pending == null) return;
            if (pendingOp != null && !pendingOp.allowSceneActivation) return;
            string name = pending;
            AsyncOperation op = pendingOp;
            pending = null; pendingOp = null;
            LoadNow(name);
            op?.Finish();
        }
    }
}
