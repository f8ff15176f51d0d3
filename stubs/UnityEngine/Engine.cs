// Stand-in for the Unity engine (the player loop): the object registry, activation, messages, coroutines, Invoke, Destroy and the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static partial class Engine
    {
        const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static int s_NextId;
        internal static int NextId() { return ++s_NextId; }

        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<Component> s_Enabled = new List<Component>();
        static readonly List<MonoBehaviour> s_PendingStart = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<InvokeCall> s_Invokes = new List<InvokeCall>();
        static readonly List<KeyValuePair<Object, double>> s_DelayedDestroy = new List<KeyValuePair<Object, double>>();
        static readonly List<Object> s_PendingDestroy = new List<Object>();
        internal static int s_Suspend;   // > 0 while a scene or a copy is built: Awake/OnEnable wait for the end
        internal static bool s_InFrame;
        static bool s_EndOfFrame;
        static int s_FixedSteps;

        class InvokeCall { public MonoBehaviour target; public string method; public double time; public float rate; }

        // ---- registry and hierarchy ----
        internal static void Register(GameObject go) { s_Objects.Add(go); }
        // Removes by reference: a destroyed Object equals every other destroyed one, as in the engine.
        static void RemoveRef<T>(List<T> list, T item) where T : class
        {
            int i = list.FindIndex(x => ReferenceEquals(x, item));
            if (i >= 0) list.RemoveAt(i);
        }
        internal static List<GameObject> LiveObjects() { return s_Objects.FindAll(g => g.Live); }

        internal static void Attach(GameObject go, Component c)
        {
            c.m_GameObject = go;
            if (c is Transform) { go.m_Transform = (Transform)c; go.m_Components.Insert(0, c); }
            else go.m_Components.Add(c);
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (Object.IsNull(go)) throw new NullReferenceException("AddComponent on a destroyed GameObject");
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent asking for invalid type " + type);
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (!type.IsInstanceOfType(go.m_Transform)) ReplaceTransform(go, (Transform)Create(type));
                return go.m_Transform;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (go.GetComponent(rc.m_Type0) == null) AddComponent(go, rc.m_Type0);
            Component c = Create(type);
            Attach(go, c);
            Refresh(c);
            return c;
        }

        internal static Component Create(Type type)
        {
            try { return (Component)Activator.CreateInstance(type, true); }
            catch (TargetInvocationException e) { throw e.InnerException; }
        }

        // Swaps a GameObject's Transform for a RectTransform (as the engine does for UI objects).
        internal static void ReplaceTransform(GameObject go, Transform nt)
        {
            Transform old = go.m_Transform;
            nt.m_GameObject = go;
            nt.m_LocalRotation = old.m_LocalRotation;
            nt.m_LocalScale = old.m_LocalScale;
            nt.m_Parent = old.m_Parent;
            if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = nt;
            nt.m_Children = old.m_Children;
            foreach (Transform c in nt.m_Children) c.m_Parent = nt;
            old.m_Children = new List<Transform>();
            go.m_Components[0] = nt;
            go.m_Transform = nt;
            nt.SetLocalPosition(old.m_LocalPosition);
            old.m_Destroyed = true;
        }

        internal static List<Component> ComponentsInChildren(GameObject go, bool includeInactive)
        {
            List<Component> r = new List<Component>();
            Collect(go, includeInactive, r);
            return r;
        }
        static void Collect(GameObject go, bool includeInactive, List<Component> r)
        {
            if (!includeInactive && !go.ActiveChain) return;
            r.AddRange(go.m_Components);
            foreach (Transform t in go.m_Transform.m_Children) Collect(t.m_GameObject, includeInactive, r);
        }

        internal static List<Object> FindObjects(Type type)
        {
            List<Object> r = new List<Object>();
            foreach (GameObject go in s_Objects)
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) r.Add(go);
                else foreach (Component c in go.m_Components) if (type.IsInstanceOfType(c)) r.Add(c);
            }
            return r;
        }

        internal static GameObject FindGameObject(string name)
        {
            if (name == null) return null;
            if (name.IndexOf('/') < 0) return s_Objects.Find(g => g.name == name && g.activeInHierarchy);
            bool rootOnly = name.StartsWith("/");
            string path = name.TrimStart('/');
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash), rest = slash < 0 ? "" : path.Substring(slash + 1);
            foreach (GameObject g in s_Objects.ToArray())
            {
                if (g.name != first || !g.activeInHierarchy || (rootOnly && g.m_Transform.m_Parent != null)) continue;
                Transform t = g.m_Transform.Find(rest);
                if (t != null && t.m_GameObject.activeInHierarchy) return t.m_GameObject;
            }
            return null;
        }

        // ---- activation: Awake, OnEnable, OnDisable ----
        internal static void RefreshTree(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray()) Refresh(c);
            foreach (Transform t in go.m_Transform.m_Children.ToArray()) RefreshTree(t.m_GameObject);
        }

        internal static void Refresh(Component c)
        {
            GameObject go = c.m_GameObject;
            bool dying = c.m_Destroying || go.m_Destroying;
            if (c.m_Destroyed || (s_Suspend > 0 && !dying)) return;
            bool active = go.activeInHierarchy;
            if (active && !c.m_Awoken)
            {
                c.m_Awoken = true;
                if (c is MonoBehaviour) Call(c, "Awake");
                if (c.m_Destroyed) return;
                active = go.activeInHierarchy;
            }
            bool want = active && c.WantsEnabled && !c.m_Destroying;
            MonoBehaviour mb = c as MonoBehaviour;
            if (want && !c.m_EnableCalled)
            {
                c.m_EnableCalled = true;
                s_Enabled.Add(c);
                Hook(c, true);
                if (mb != null)
                {
                    if (!mb.m_Started) s_PendingStart.Add(mb);
                    Call(c, "OnEnable");
                }
            }
            else if (!want && c.m_EnableCalled)
            {
                c.m_EnableCalled = false;
                RemoveRef(s_Enabled, c);
                Hook(c, false);
                if (mb != null) Call(c, "OnDisable");
            }
            if (!active && mb != null) StopCoroutines(mb, co => true);
        }

        static void Hook(Component c, bool running)
        {
            try { c.EngineEnableChanged(running); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static void AwakeAsset(ScriptableObject so)
        {
            Call(so, "Awake");
            Call(so, "OnEnable");
        }

        // ---- messages by name, at any access level ----
        static readonly Dictionary<Type, Dictionary<string, List<MethodInfo>>> s_Methods = new Dictionary<Type, Dictionary<string, List<MethodInfo>>>();

        static List<MethodInfo> Methods(Type type, string name)
        {
            Dictionary<string, List<MethodInfo>> byName;
            if (!s_Methods.TryGetValue(type, out byName)) s_Methods[type] = byName = new Dictionary<string, List<MethodInfo>>();
            List<MethodInfo> list;
            if (!byName.TryGetValue(name, out list))
            {
                list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(AnyInstance))
                        if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1
                            && !list.Exists(o => o.GetParameters().Length == m.GetParameters().Length))
                            list.Add(m); // the most derived one of each parameter count, as the engine picks
                byName[name] = list;
            }
            return list;
        }

        internal static bool HasMethod(Object target, string name, int argCount)
        {
            return Methods(target.GetType(), name).Exists(m => m.GetParameters().Length == argCount);
        }

        // Calls target's method `name` (no parameter, or one taking arg); exceptions are logged as the engine does.
        // Returns false when there is no such method.
        internal static bool Call(Object target, string name, object arg, bool hasArg, out object result)
        {
            result = null;
            MethodInfo method = null;
            object[] args = null;
            foreach (MethodInfo m in Methods(target.GetType(), name))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 1 && hasArg && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg)))
                {
                    method = m; args = new[] { arg }; break;
                }
                if (ps.Length == 0 && method == null) method = m;
            }
            if (method == null) return false;
            try { result = method.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            IEnumerator routine = result as IEnumerator;
            MonoBehaviour mb = target as MonoBehaviour;
            // Any message returning IEnumerator starts a coroutine here, Awake and Update
            // included; Unity accepts that for Start and some other messages, and reports an error
            // for an Update that is a coroutine.
            if (routine != null && mb != null && method.ReturnType == typeof(IEnumerator) && mb.m_GameObject != null) StartCoroutine(mb, routine);
            return true;
        }
        internal static void Call(Object target, string name) { object r; Call(target, name, null, false, out r); }
        internal static void Call(Object target, string name, object arg) { object r; Call(target, name, arg, true, out r); }

        internal static object CallByName(MonoBehaviour mb, string name, object arg, bool hasArg)
        {
            MethodInfo m = Methods(mb.GetType(), name).Find(x => x.ReturnType == typeof(IEnumerator) && x.GetParameters().Length == (hasArg ? 1 : 0));
            if (m == null) return null;
            try { return m.Invoke(mb, hasArg ? new[] { arg } : null); }
            catch (TargetInvocationException e) { throw e.InnerException; }
        }

        internal static void SendMessage(List<GameObject> targets, string name, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (GameObject go in targets)
                foreach (Component c in go.m_Components.ToArray())
                {
                    object r;
                    if (c is MonoBehaviour && !c.m_Destroyed && Call(c, name, value, value != null, out r)) received = true;
                }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            if (!mb.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { m_Owner = mb };
            co.m_Stack.Push(routine);
            s_Coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            while (!co.m_Done)
            {
                if (co.m_Stack.Count == 0) { Finish(co); return; }
                IEnumerator top = co.m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(co); return; }
                if (co.m_Done) return;
                if (!more) { co.m_Stack.Pop(); continue; }
                object y = top.Current;
                IEnumerator nested = y as IEnumerator;
                if (nested != null) { co.m_Stack.Push(nested); continue; }
                co.m_Wait = y;
                co.m_Frame = Time.s_FrameCount;
                if (y is WaitForEndOfFrame && s_InFrame && !s_EndOfFrame) co.m_Frame--;
                else if (y is WaitForFixedUpdate) co.m_Frame = s_FixedSteps;
                return;
            }
        }

        static void Finish(Coroutine co)
        {
            co.m_Done = true;
            s_Coroutines.Remove(co);
        }

        internal static void StopCoroutines(MonoBehaviour mb, Predicate<Coroutine> which)
        {
            foreach (Coroutine co in s_Coroutines.ToArray()) if (co.m_Owner == (object)mb && which(co)) Finish(co);
        }

        enum Resume { Update, EndOfFrame, Fixed }

        static void ResumeCoroutines(Resume when)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Done) continue;
                object w = co.m_Wait;
                bool ready;
                if (w is WaitForEndOfFrame) ready = when == Resume.EndOfFrame && Time.s_FrameCount > co.m_Frame;
                else if (w is WaitForFixedUpdate) ready = when == Resume.Fixed && s_FixedSteps > co.m_Frame;
                else if (when != Resume.Update || Time.s_FrameCount <= co.m_Frame) ready = false;
                else if (w is Coroutine) ready = ((Coroutine)w).m_Done;
                else if (w is AsyncOperation) ready = ((AsyncOperation)w).isDone;
                else ready = true;
                if (ready) Step(co);
            }
        }

        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour mb, string method, float time, float rate)
        {
            if (!HasMethod(mb, method, 0))
            {
                Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + method + " couldn't be called.");
                return;
            }
            s_Invokes.Add(new InvokeCall { target = mb, method = method, time = Time.s_Time + Math.Max(0f, time), rate = rate });
        }
        internal static void CancelInvoke(MonoBehaviour mb, string method)
        {
            s_Invokes.RemoveAll(i => i.target == (object)mb && (method == null || i.method == method));
        }
        static void RunInvokes()
        {
            for (int guard = 0; guard < 100000; guard++)
            {
                InvokeCall next = null;
                foreach (InvokeCall i in s_Invokes) if (i.time <= Time.s_Time && (next == null || i.time < next.time)) next = i;
                if (next == null) return;
                if (next.rate > 0f) next.time += next.rate;
                else s_Invokes.Remove(next);
                if (next.target.m_Destroyed) { s_Invokes.Remove(next); continue; }
                Call(next.target, next.method);
            }
        }

        // ---- Destroy ----
        internal static void Destroy(Object obj, float t)
        {
            if (Object.IsNull(obj)) return;
            if (t > 0f) s_DelayedDestroy.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + t));
            else if (!s_PendingDestroy.Contains(obj)) s_PendingDestroy.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            GameObject go = obj as GameObject;
            Component c = obj as Component;
            if (go != null) DestroyTree(go);
            else if (c != null)
            {
                if (c is Transform)
                {
                    Debug.LogError("Can't destroy Transform component of '" + c.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead. Destroying the transform component is not allowed.");
                    return;
                }
                if (c.m_Destroying) return;
                c.m_Destroying = true;
                Refresh(c);
                if (c.m_Awoken && c is MonoBehaviour) Call(c, "OnDestroy");
                RemoveRef(c.m_GameObject.m_Components, c);
                Forget(c);
            }
            else
            {
                if (obj is ScriptableObject) { Call(obj, "OnDisable"); Call(obj, "OnDestroy"); }
                obj.m_Destroyed = true;
            }
        }

        static void DestroyTree(GameObject go)
        {
            if (go.m_Destroying) return;
            List<GameObject> tree = new List<GameObject>();
            foreach (Component t in ComponentsInChildren(go, true)) if (t is Transform) tree.Add(t.m_GameObject);
            foreach (GameObject g in tree) g.m_Destroying = true;
            RefreshTree(go);
            foreach (GameObject g in tree)
                foreach (Component c in g.m_Components.ToArray())
                    if (c.m_Awoken && c is MonoBehaviour && !c.m_Destroyed) Call(c, "OnDestroy");
            Transform p = go.m_Transform.m_Parent;
            if (p != null) p.m_Children.Remove(go.m_Transform);
            go.m_Transform.m_Parent = null;
            foreach (GameObject g in tree)
            {
                g.m_Destroyed = true;
                RemoveRef(s_Objects, g);
                foreach (Component c in g.m_Components) Forget(c);
            }
        }

        static void Forget(Component c)
        {
            c.m_Destroyed = true;
            if (c.m_EnableCalled) { c.m_EnableCalled = false; RemoveRef(s_Enabled, c); Hook(c, false); }
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null) return;
            RemoveRef(s_PendingStart, mb);
            StopCoroutines(mb, co => true);
            CancelInvoke(mb, null);
        }

        static void ProcessDestroys()
        {
            for (int i = s_DelayedDestroy.Count - 1; i >= 0; i--)
                if (s_DelayedDestroy[i].Value <= Time.s_Time) { Object o = s_DelayedDestroy[i].Key; s_DelayedDestroy.RemoveAt(i); Destroy(o, 0f); }
            while (s_PendingDestroy.Count > 0)
            {
                Object[] now = s_PendingDestroy.ToArray();
                s_PendingDestroy.Clear();
                foreach (Object o in now) DestroyNow(o);
            }
        }

        internal static void KeepOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component) go = ((Component)target).m_GameObject;
            if (Object.IsNull(go)) return;
            if (go.m_Transform.m_Parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.m_KeepOnLoad = true;
        }

        // ---- the frame ----
        internal static event Action AfterFixedStep;

        static void Each(string message, bool engineHook, bool fixedStep)
        {
            foreach (Component c in s_Enabled.ToArray())
            {
                if (!c.m_EnableCalled) continue;
                MonoBehaviour mb = c as MonoBehaviour;
                if (message != null && mb != null && mb.m_Started) Call(c, message);
                if (!engineHook) continue;
                try { if (fixedStep) c.EngineFixedUpdate(); else c.EngineUpdate(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal static void RunFrame(float dt)
        {
            if (s_InFrame) throw new InvalidOperationException("RunFrame was called inside a frame");
            s_InFrame = true;
            try
            {
                Time.s_FrameCount++;
                Time.s_UnscaledDeltaTime = dt;
                // deltaTime is never clamped here; Unity caps it at Time.maximumDeltaTime.
                Time.s_DeltaTime = dt * Time.timeScale;
                Time.s_Time += Time.s_DeltaTime;
                Time.s_UnscaledTime += dt;

                MonoBehaviour[] starting = s_PendingStart.ToArray();
                s_PendingStart.Clear();
                foreach (MonoBehaviour mb in starting)
                {
                    if (mb.m_Destroyed || mb.m_Started || !mb.m_EnableCalled) continue;
                    mb.m_Started = true;
                    Call(mb, "Start");
                }

                double fdt = Time.fixedDeltaTime;
                // Every fixed step the frame covers runs, with no cap: a dt of 2 with a
                // fixedDeltaTime of 0.02 gives 100 FixedUpdate passes in one frame. Unity limits
                // this catch-up through Time.maximumDeltaTime.
                while (Time.s_FixedTime + fdt <= Time.s_Time + 1e-7)
                {
                    Time.s_FixedTime += fdt;
                    Time.s_InFixedStep = true;
                    try
                    {
                        foreach (Component c in s_Enabled.ToArray())
                            if (c.m_EnableCalled && c is MonoBehaviour && ((MonoBehaviour)c).m_Started) Call(c, "FixedUpdate");
                        Each(null, true, true);
                        try { if (AfterFixedStep != null) AfterFixedStep(); }
                        catch (Exception e) { Debug.LogException(e); }
                        s_FixedSteps++;
                        ResumeCoroutines(Resume.Fixed);
                    }
                    finally { Time.s_InFixedStep = false; }
                }

                EngineHost.RaiseBeforeUpdate();
                Each("Update", false, false);
                ResumeCoroutines(Resume.Update);
                RunInvokes();
                Each(null, true, false);
                Each("LateUpdate", false, false);
                s_EndOfFrame = true;
                // End-of-frame coroutines resume here, before the destroys and OnGUI; in Unity
                // they resume after OnGUI and the frame's rendering.
                ResumeCoroutines(Resume.EndOfFrame);
                s_EndOfFrame = false;
                ProcessDestroys();
                // As Unity: objects destroyed this frame are gone before the frame is drawn, then OnGUI draws.
                GUI.drawnTexts.Clear();
                // OnGUI is called once per frame here; Unity calls it several times a frame, once
                // per GUI event such as Layout and Repaint.
                Each("OnGUI", false, false);
                ProcessSceneLoads();
            }
            finally { s_InFrame = false; s_EndOfFrame = false; }
        }

        // Everything goes: live objects and prefabs, with their messages; queues are emptied.
        internal static void Reset()
        {
            s_Suspend = 0;
            s_InFrame = false;
            // OnDestroy handlers may make new objects: those go too.
            for (int pass = 0; pass < 5 && s_Objects.Count > 0; pass++)
                foreach (GameObject go in s_Objects.ToArray())
                    if (!go.m_Destroyed && go.m_Transform.m_Parent == null) DestroyNow(go);
            foreach (GameObject go in s_Objects) go.m_Destroyed = true;
            s_Objects.Clear();
            s_Enabled.Clear();
            s_PendingStart.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_DelayedDestroy.Clear();
            s_PendingDestroy.Clear();
            s_FixedSteps = 0;
            ResetScenes();
            ResetResources();
        }

        // Each live MonoBehaviour that is enabled gets the message.
        internal static void Broadcast(string message, object arg)
        {
            foreach (Component c in s_Enabled.ToArray())
                if (c.m_EnableCalled && c is MonoBehaviour) Call(c, message, arg);
        }
        internal static void Broadcast(string message)
        {
            foreach (Component c in s_Enabled.ToArray())
                if (c.m_EnableCalled && c is MonoBehaviour) Call(c, message);
        }
    }
}
