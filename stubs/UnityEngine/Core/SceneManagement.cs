// Stand-in for UnityEngine.SceneManagement (Unity engine, not available here): single-scene loading from the Host's build list;
// a scene's objects are created by the Host's layout callback.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's AsyncOperation, this stub has no completed event and no priority, so callers
    /// can only poll isDone and progress.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    /// <summary>
    /// Unlike Unity's Scene, this stub defines no == or != operators, so two Scene values can only
    /// be compared through Equals.
    /// </summary>
    public struct Scene
    {
        internal readonly int handle;
        internal Scene(int handle) { this.handle = handle; }

        public string path => handle == SceneManager.DontDestroyHandle ? "" : SceneUtility.GetScenePathByBuildIndex(buildIndex);
        public string name => handle == SceneManager.DontDestroyHandle ? "DontDestroyOnLoad" : handle == 0 ? null : Path.GetFileNameWithoutExtension(path);
        public int buildIndex => SceneManager.buildIndexOf.TryGetValue(handle, out var i) ? i : -1;
        public bool isLoaded => handle != 0 && (handle == SceneManager.activeHandle || handle == SceneManager.DontDestroyHandle);
        public bool IsValid() => isLoaded;
        public GameObject[] GetRootGameObjects()
        {
            int h = handle;
            return Array.FindAll(GameObject.Live(), g => g.transform.parentT is null && g.sceneHandle == h);
        }
    }

    public static class SceneManager
    {
        internal const int DontDestroyHandle = -1;
        internal static int activeHandle;
        static int lastHandle;
        internal static readonly Dictionary<int, int> buildIndexOf = new Dictionary<int, int>();
        internal static readonly List<string> buildScenes = new List<string>();
        static readonly List<(int index, AsyncOperation op, int frame)> pending = new List<(int, AsyncOperation, int)>();

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static int sceneCountInBuildSettings => buildScenes.Count;

        public static Scene GetActiveScene() => new Scene(activeHandle);
        public static Scene GetSceneByName(string name)
        {
            var s = GetActiveScene();
            return s.IsValid() && (s.name == name || s.path == name) ? s : default;
        }

        /// <summary>
        /// Unlike Unity, no LoadScene or LoadSceneAsync overload takes a LoadSceneMode, so every
        /// load replaces all root objects outside DontDestroyOnLoad and sceneLoaded always reports
        /// Single.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex) => Queue(sceneBuildIndex, null);
        public static void LoadScene(string sceneName) => Queue(IndexOf(sceneName), null);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => Queue(sceneBuildIndex, new AsyncOperation());
        public static AsyncOperation LoadSceneAsync(string sceneName) => Queue(IndexOf(sceneName), new AsyncOperation());

        static int IndexOf(string scene) => buildScenes.FindIndex(p => p == scene || Path.GetFileNameWithoutExtension(p) == scene);

        static AsyncOperation Queue(int index, AsyncOperation op)
        {
            if (index < 0 || index >= buildScenes.Count)
            {
                Debug.LogError($"Scene with build index {index} couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            pending.Add((index, op, Time.frameCount));
            return op;
        }

        internal static void Reset(IList<string> scenePaths)
        {
            buildScenes.Clear();
            buildScenes.AddRange(scenePaths);
            buildIndexOf.Clear();
            buildIndexOf[DontDestroyHandle] = -1;
            activeHandle = lastHandle = 0;
            pending.Clear();
            sceneLoaded = null;
        }

        internal static void ProcessPending()
        {
            foreach (var p in pending.ToArray())
            {
                if (p.op != null)
                {
                    if (Time.frameCount <= p.frame) continue;
                    p.op.progress = 0.9f;
                    if (!p.op.allowSceneActivation) continue;
                }
                pending.Remove(p);
                LoadNow(p.index);
                if (p.op == null) continue;
                p.op.progress = 1f;
                p.op.isDone = true;
            }
        }

        internal static void LoadNow(int index, bool raiseLoaded = true)
        {
            var roots = Array.FindAll(GameObject.Live(), g => g.transform.parentT is null && g.sceneHandle != DontDestroyHandle);
            foreach (var g in roots)
                if (g.activeInHierarchy) g.Deactivate();
            foreach (var g in roots) Object.DestroyImmediate(g);
            activeHandle = ++lastHandle;
            buildIndexOf[activeHandle] = index;
            var scene = new Scene(activeHandle);
            Host.Layout(scene);
            if (raiseLoaded) RaiseLoaded(scene);
        }

        internal static void RaiseLoaded(Scene scene)
        {
            if (sceneLoaded == null) return;
            foreach (UnityAction<Scene, LoadSceneMode> handler in sceneLoaded.GetInvocationList())
            {
                try { handler(scene, LoadSceneMode.Single); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    public static class SceneUtility
    {
        public static string GetScenePathByBuildIndex(int buildIndex) =>
            buildIndex >= 0 && buildIndex < SceneManager.buildScenes.Count ? SceneManager.buildScenes[buildIndex] : "";
        public static int GetBuildIndexByScenePath(string scenePath) => SceneManager.buildScenes.IndexOf(scenePath);
    }
}
