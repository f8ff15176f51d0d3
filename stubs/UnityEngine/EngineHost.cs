// Stand-in for the Unity engine (the host's side): runs frames, registers scene builders, makes prefabs, pauses, quits, resets.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static float frameDeltaTime = 1f / 60f;
        public static List<string> openedURLs = new List<string>();
        public static bool quitRequested { get; internal set; }

        // SDK stand-ins subscribe to drop their state.
        public static event Action Resetting;
        // Raised each frame before the MonoBehaviour Updates (queued answers are delivered here).
        public static event Action BeforeUpdate;
        // Raised after each fixed step's FixedUpdates and engine fixed updates (physics contacts).
        internal static event Action AfterFixedStep { add { Engine.AfterFixedStep += value; } remove { Engine.AfterFixedStep -= value; } }

        internal static void RaiseBeforeUpdate()
        {
            if (BeforeUpdate == null) return;
            foreach (Action a in BeforeUpdate.GetInvocationList())
            {
                try { a(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        public static void RunFrame() { Engine.RunFrame(frameDeltaTime); }
        public static void RunFrames(int count) { for (int i = 0; i < count; i++) RunFrame(); }
        // Runs frames until that much unscaled time has passed.
        public static void RunFor(float seconds)
        {
            if (frameDeltaTime <= 0f) throw new InvalidOperationException("EngineHost.frameDeltaTime must be above 0");
            double end = Time.s_UnscaledTime + seconds - 1e-6;
            while (Time.s_UnscaledTime < end) RunFrame();
        }
        public static bool RunUntil(Func<bool> condition, int maxFrames = 600)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                RunFrame();
            }
            return condition();
        }

        public static void RegisterScene(string name, Action<string> builder) { Engine.RegisterScene(name, builder); }

        // A root that is not live: no messages, not found by Find/FindObjectOfType; Instantiate makes live copies.
        public static GameObject CreatePrefab(string name)
        {
            GameObject go = new GameObject(name);
            go.m_IsPrefab = true;
            return go;
        }

        // OnApplicationPause(paused) and OnApplicationFocus(!paused) to every enabled MonoBehaviour.
        public static void Pause(bool paused)
        {
            if (paused) { Engine.Broadcast("OnApplicationPause", true); Engine.Broadcast("OnApplicationFocus", false); }
            else { Engine.Broadcast("OnApplicationFocus", true); Engine.Broadcast("OnApplicationPause", false); }
        }

        // OnApplicationQuit to every enabled MonoBehaviour, then PlayerPrefs are saved, as the engine does on quitting.
        public static void Quit()
        {
            Engine.Broadcast("OnApplicationQuit");
            PlayerPrefs.Save();
        }

        // Destroys every object (live and prefab), empties the queues, sets Time back to 0, drops the PlayerPrefs cache
        // (the file stays), clears quitRequested and openedURLs; scene registrations stay. Then raises Resetting.
        public static void Reset()
        {
            Engine.Reset();
            Time.Reset();
            PlayerPrefs.DropCache();
            Debug.Reset();
            frameDeltaTime = 1f / 60f;
            quitRequested = false;
            openedURLs.Clear();
            if (Resetting != null) Resetting();
        }
    }
}
