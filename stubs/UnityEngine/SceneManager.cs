// Stand-in for Unity's SceneManager: a load hands the scene name to the host, which switches at the end of the frame
// (an async load once its activation is allowed).
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene(EngineLoop.ActiveSceneName); }

        public static void LoadScene(string sceneName) { EngineLoop.RequestedScene = sceneName; }

        // Loading takes no time here: the scene waits at 0.9, as Unity's does, until its activation is allowed.
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            AsyncOperation operation = new AsyncOperation();
            operation.m_SceneName = sceneName;
            operation.m_Progress = 0.9f;
            EngineLoop.PendingLoad = operation;
            return operation;
        }
    }

    public struct Scene
    {
        private readonly string m_Name;
        public Scene(string name) { m_Name = name; }
        public string name { get { return m_Name; } }
    }
}
