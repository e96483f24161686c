// Stand-in for UnityEngine.SceneManagement: scenes are rebuilt by the builder registered for their index.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public int buildIndex { get; internal set; }
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => new Scene { buildIndex = Engine.activeScene, name = Engine.SceneName(Engine.activeScene) };

        /// <summary>Loads the scene at the end of this frame.</summary>
        public static void LoadScene(int sceneBuildIndex) => Engine.RequestLoad(sceneBuildIndex);

        internal static void FireSceneLoaded(int index)
        {
            var handler = sceneLoaded;
            if (handler == null) return;
            try { handler(GetActiveScene(), LoadSceneMode.Single); }
            catch (System.Exception e) { Engine.Report(e); }
        }

        internal static void ResetState() => sceneLoaded = null;
    }
}
