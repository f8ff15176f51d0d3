// Stand-in for the Unity engine (UnityEngine.SceneManagement): SceneManager, Scene and LoadSceneMode over the host's scene builders.
using System;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        readonly string m_Name;
        readonly int m_BuildIndex;
        internal Scene(string name, int buildIndex) { m_Name = name; m_BuildIndex = buildIndex; }
        public string name { get { return m_Name; } }
        public int buildIndex { get { return m_Name == null ? -1 : m_BuildIndex; } }
        public bool isLoaded { get { return m_Name != null; } }
    }

    public class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        internal static void RaiseSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            if (sceneLoaded != null) sceneLoaded(scene, mode);
        }

        public static Scene GetActiveScene() { return Engine.s_ActiveScene; }
        public static void LoadScene(string sceneName) { Engine.LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Engine.LoadScene(sceneName, mode); }
        public static void LoadScene(int sceneBuildIndex) { Engine.LoadScene(Engine.SceneName(sceneBuildIndex), LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return Engine.LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Engine.LoadSceneAsync(sceneName, mode); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return Engine.LoadSceneAsync(Engine.SceneName(sceneBuildIndex), LoadSceneMode.Single); }
    }
}
