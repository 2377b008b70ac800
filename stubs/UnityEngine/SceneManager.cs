// Stand-in for Unity's SceneManager: a load hands the scene name to the host, which switches at the end of the frame.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene(EngineLoop.ActiveSceneName); }

        public static void LoadScene(string sceneName) { EngineLoop.RequestedScene = sceneName; }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            EngineLoop.RequestedScene = sceneName;
            return new SceneLoadOperation(sceneName);
        }

        // Done once the host has switched to the scene.
        private class SceneLoadOperation : AsyncOperation
        {
            private readonly string sceneName;
            public SceneLoadOperation(string sceneName) { this.sceneName = sceneName; }
            internal override bool CheckDone() { return EngineLoop.ActiveSceneName == sceneName && EngineLoop.RequestedScene == null; }
        }
    }

    public struct Scene
    {
        private readonly string m_Name;
        public Scene(string name) { m_Name = name; }
        public string name { get { return m_Name; } }
    }
}
