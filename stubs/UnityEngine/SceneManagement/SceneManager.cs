// Stand-in for the Unity engine's scene manager; the host registers each scene's builder with EngineHost.AddScene.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name => EngineHost.SceneName(buildIndex);
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { buildIndex = EngineHost.activeScene };
        /// <summary>Loads at the end of the current frame, as Unity does.</summary>
        public static void LoadScene(int sceneBuildIndex) => EngineHost.RequestLoad(sceneBuildIndex, null);
        public static void LoadScene(string sceneName) => LoadScene(EngineHost.SceneIndex(sceneName));
        /// <summary>Loads over the next frames; the operation reports isDone once the scene is built.</summary>
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            var op = new AsyncOperation();
            EngineHost.RequestLoad(sceneBuildIndex, op);
            return op;
        }
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(EngineHost.SceneIndex(sceneName));
    }
}
