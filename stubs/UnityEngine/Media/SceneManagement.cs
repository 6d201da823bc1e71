// Stand-in for Unity's UnityEngine.SceneManagement: there are no scenes, so a load request is logged, kept and completed.

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        static Scene active = new Scene { name = "Main", buildIndex = 0 };
    }
}
