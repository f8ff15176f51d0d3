// Stand-in for the Unity engine (UnityEngine.SceneManagement): SceneManager, Scene and LoadSceneMode over the host's scene builders.
using System;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Only Single here; Unity also has Additive.
    /// </summary>
    public enum LoadSceneMode { Single = 0 }

    public struct Scene
    {
        readonly string m_Name;
        internal Scene(string name) { m_Name = name; }
        public string name { get { return m_Name; } }
    }

    public class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        internal static void RaiseSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            if (sceneLoaded != null) sceneLoaded(scene, mode);
        }

        public static Scene GetActiveScene() { return Engine.s_ActiveScene; }
        public static void LoadScene(string sceneName) { Engine.LoadScene(sceneName); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return Engine.LoadSceneAsync(sceneName); }
    }
}
