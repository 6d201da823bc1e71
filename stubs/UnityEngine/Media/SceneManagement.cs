// Stand-in for Unity's UnityEngine.SceneManagement: there are no scenes, so a load request is logged, kept and completed.
using System;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        /// <summary>The name (or build index as text) of the last scene asked for.</summary>
        public static string LastRequestedScene { get; private set; }

        static Scene active = new Scene { name = "Main", buildIndex = 0 };

        public static Scene GetActiveScene() { return active; }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex, LoadSceneMode.Single); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { Load(sceneBuildIndex.ToString(), sceneBuildIndex, mode); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Load(sceneName, -1, mode); }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Done(() => Load(sceneName, -1, mode)); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) { return Done(() => Load(sceneBuildIndex.ToString(), sceneBuildIndex, mode)); }

        static AsyncOperation Done(Action load)
        {
            load();
            AsyncOperation op = new AsyncOperation();
            op.Complete();
            return op;
        }

        static void Load(string name, int index, LoadSceneMode mode)
        {
            Debug.Log("SceneManager.LoadScene " + name);
            LastRequestedScene = name;
            Scene scene = new Scene { name = name, buildIndex = index };
            if (mode == LoadSceneMode.Single) active = scene;
        }
    }
}
