// Stand-in for the game engine's scene manager (UnityEngine.SceneManagement). Scenes are the ones
// that the host registers with Engine.RegisterScene; a load happens at the end of the frame.
using System;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public Scene(string path, int buildIndex)
        {
            this.path = path;
            this.buildIndex = buildIndex;
        }

        public string path { get; }
        public int buildIndex { get; }
        public string name => System.IO.Path.GetFileName(path);
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static void LoadScene(string sceneName) => Engine.RequestLoad(sceneName, null);

        public static void LoadScene(int sceneBuildIndex) => Engine.RequestLoad(Engine.PathOf(sceneBuildIndex), null);

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var operation = new AsyncOperation();
            Engine.RequestLoad(sceneName, operation);
            return operation;
        }

        public static Scene GetActiveScene() => Engine.activeScene;

        internal static void Loaded(Scene scene) => sceneLoaded?.Invoke(scene, LoadSceneMode.Single);

        internal static void Reset() => sceneLoaded = null;
    }
}
