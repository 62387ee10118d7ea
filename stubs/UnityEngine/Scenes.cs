// Stand-in for the Unity engine's scene manager, not the engine: scenes are made by the builders the
// host registers in Engine.SceneBuilders; loads and unloads take effect at the start of the next frame.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        readonly Engine.SceneData data;
        internal Scene(Engine.SceneData data) { this.data = data; }
        public string name => data?.name;
        public bool isLoaded => data != null && data.loaded;
    }

    public class AsyncOperation : YieldInstruction { }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        internal static void RaiseLoaded(Scene scene, LoadSceneMode mode) => sceneLoaded?.Invoke(scene, mode);
        internal static void ClearEvents() => sceneLoaded = null;

        public static int sceneCount => Engine.scenes.Count;
        public static Scene GetSceneAt(int index) => new Scene(Engine.scenes[index]);

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Engine.LoadScene(sceneName, mode);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            Engine.LoadScene(sceneName, mode);
            return new AsyncOperation();
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            Engine.UnloadScene(sceneName);
            return new AsyncOperation();
        }
    }
}
