// Stand-in for UnityEngine.SceneManagement. Not Unity's code: a load completes on the next frame
// and raises activeSceneChanged; the host sets the build scenes.
using System;
using System.IO;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        static Scene _active = new Scene { name = "", buildIndex = -1 };
        static string _pending;

        public static event UnityAction<Scene, Scene> activeSceneChanged;

        // The scenes in the build, set by the host (paths or names).
        public static string[] BuildScenes = Array.Empty<string>();

        public static Scene GetActiveScene() => _active;
        public static void LoadScene(string sceneName) => _pending = sceneName;

        internal static void CompletePendingLoad()
        {
            if (_pending == null) return;
            var previous = _active;
            _active = new Scene { name = Path.GetFileNameWithoutExtension(_pending), buildIndex = SceneUtility.GetBuildIndexByScenePath(_pending) };
            _pending = null;
            activeSceneChanged?.Invoke(previous, _active);
        }
    }

    public static class SceneUtility
    {
        // Matches a build scene by its path or by its bare name; -1 when it is not in the build.
        public static int GetBuildIndexByScenePath(string scenePath) =>
            Array.FindIndex(SceneManager.BuildScenes, s => s == scenePath || Path.GetFileNameWithoutExtension(s) == Path.GetFileNameWithoutExtension(scenePath));
    }
}
