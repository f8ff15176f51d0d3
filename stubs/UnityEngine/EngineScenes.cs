// Stand-in for the Unity engine (scene loading): scenes are built by the builders the host registered.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static partial class Engine
    {
        class PendingLoad { public string name; public AsyncOperation op; }

        static readonly Dictionary<string, Action<string>> s_Builders = new Dictionary<string, Action<string>>();
        static readonly List<PendingLoad> s_PendingLoads = new List<PendingLoad>();
        internal static Scene s_ActiveScene;

        internal static void RegisterScene(string name, Action<string> builder)
        {
            s_Builders[name] = builder;
        }


        static void ResetScenes()
        {
            s_PendingLoads.Clear();
            s_ActiveScene = default(Scene);
        }

        // During a frame the load happens at the frame's end; from the host it happens at once.
        internal static void LoadScene(string name)
        {
            if (s_InFrame) s_PendingLoads.Add(new PendingLoad { name = name });
            else DoLoad(name);
        }

        internal static AsyncOperation LoadSceneAsync(string name)
        {
            if (name == null || !s_Builders.ContainsKey(name)) { NoScene(name); return null; }
            AsyncOperation op = new AsyncOperation();
            s_PendingLoads.Add(new PendingLoad { name = name, op = op });
            return op;
        }

        // An async load reaches progress 0.9 at the end of one frame and loads at the end of a later one,
        // once allowSceneActivation is set.
        static void ProcessSceneLoads()
        {
            foreach (PendingLoad p in s_PendingLoads.ToArray())
            {
                if (p.op != null)
                {
                    if (p.op.m_Progress < 0.9f) { p.op.m_Progress = 0.9f; continue; }
                    if (!p.op.allowSceneActivation) continue;
                }
                s_PendingLoads.Remove(p);
                DoLoad(p.name);
                if (p.op != null) p.op.Complete();
            }
        }

        static void NoScene(string name)
        {
            Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
        }

        static void DoLoad(string name)
        {
            Action<string> builder;
            if (name == null || !s_Builders.TryGetValue(name, out builder)) { NoScene(name); return; }
            foreach (GameObject go in s_Objects.ToArray())
                if (!go.m_Destroyed && go.m_Transform.m_Parent == null && !go.m_IsPrefab && !go.m_KeepOnLoad) DestroyNow(go);
            Scene scene = new Scene(name);
            s_ActiveScene = scene;
            Time.s_LevelLoadTime = Time.s_Time;
            HashSet<GameObject> before = new HashSet<GameObject>(s_Objects);
            List<GameObject> fresh;
            s_Suspend++;
            try
            {
                try { builder(name); }
                catch (Exception e) { Debug.LogException(e); }
                fresh = s_Objects.FindAll(g => !before.Contains(g));
                FillPlaceholders(fresh);
                fresh = s_Objects.FindAll(g => !before.Contains(g));
            }
            finally { s_Suspend--; }
            HashSet<GameObject> freshSet = new HashSet<GameObject>(fresh);
            foreach (GameObject go in fresh)
            {
                Transform p = go.m_Transform.m_Parent;
                if (!go.m_Destroyed && (p == null || !freshSet.Contains(p.m_GameObject))) RefreshTree(go);
            }
            // Every load here replaces the scene as LoadSceneMode.Single, unlike Unity's
            // SceneManager, which can also load a scene additively.
            SceneManager.RaiseSceneLoaded(scene, LoadSceneMode.Single);
        }
    }
}
