// Stand-in for UnityEngine.SceneManagement (Unity engine is not available here): scenes are built by the
// builders the host registers with Engine.RegisterScene; an async load or unload happens on the next frame.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { Engine.LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Engine.LoadScene(sceneName, mode); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { return Engine.QueueScene(sceneName, mode); }
        public static AsyncOperation UnloadSceneAsync(string sceneName) { return Engine.QueueScene(sceneName, null); }
    }
}
