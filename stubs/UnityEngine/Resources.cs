// Stand-in for the Unity engine (UnityEngine.Resources): prefabs and assets built from Resources/<name>.json beside the program.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public class Resources
    {
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            Object asset = Engine.LoadResource(path);
            if (asset == null || systemTypeInstance.IsInstanceOfType(asset)) return asset;
            GameObject go = asset as GameObject;
            if (go != null && typeof(Component).IsAssignableFrom(systemTypeInstance)) return go.GetComponent(systemTypeInstance);
            return null;
        }
        /// <summary>
        /// Unity unloads unused assets asynchronously; this stub frees nothing and hands back an
        /// operation that is already complete.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            op.Complete();
            return op;
        }
    }

    internal static partial class Engine
    {
        static readonly Dictionary<string, Object> s_Resources = new Dictionary<string, Object>();
        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        static void ResetResources() { s_Resources.Clear(); }

        internal static Object LoadResource(string name)
        {
            Object asset;
            if (s_Resources.TryGetValue(name, out asset) && !Object.IsNull(asset)) return asset;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", name + ".json");
            if (!File.Exists(file)) return null;
            JObject json = JObject.Parse(File.ReadAllText(file));
            List<Action> refs = new List<Action>();
            if (json["$type"] != null) asset = (Object)Convert(json, typeof(Object), null, refs);
            else
            {
                GameObject root = EngineHost.CreatePrefab((string)json["name"] ?? Path.GetFileName(name));
                List<GameObject> all = new List<GameObject>();
                Build(root, json, root, all, refs);
                foreach (Action a in refs) a();
                FillPlaceholders(all);
                asset = root;
            }
            if (asset != null && string.IsNullOrEmpty(asset.m_Name)) asset.m_Name = Path.GetFileName(name);
            s_Resources[name] = asset;
            return asset;
        }

        static void Build(GameObject go, JObject json, GameObject root, List<GameObject> all, List<Action> refs)
        {
            all.Add(go);
            if (json["active"] != null) go.m_ActiveSelf = (bool)json["active"];
            foreach (JObject cj in Children(json, "components"))
            {
                Type t = FindType((string)cj["type"]);
                if (t == null || !typeof(Component).IsAssignableFrom(t)) { Debug.LogError("Resources: unknown component type " + cj["type"]); continue; }
                Component c = go.GetComponent(t);
                if (c == null || !typeof(Transform).IsAssignableFrom(t)) c = go.AddComponent(t);
                Fill(c, cj["fields"] as JObject, root, refs);
            }
            foreach (JObject ch in Children(json, "children"))
            {
                GameObject child = new GameObject((string)ch["name"] ?? "GameObject");
                child.m_Transform.SetParent(go.m_Transform, false);
                Build(child, ch, root, all, refs);
            }
        }

        static IEnumerable<JObject> Children(JObject json, string key)
        {
            JArray a = json[key] as JArray;
            if (a == null) yield break;
            foreach (JToken t in a) if (t is JObject) yield return (JObject)t;
        }

        // Sets fields (any access level) or else writable properties by name.
        static void Fill(object target, JObject fields, GameObject root, List<Action> refs)
        {
            if (fields == null) return;
            Type type = target.GetType();
            foreach (JProperty p in fields.Properties())
            {
                FieldInfo f = null;
                for (Type t = type; t != null && f == null; t = t.BaseType) f = t.GetField(p.Name, AnyInstance);
                if (f != null) { FieldInfo ff = f; Assign(p.Value, f.FieldType, v => ff.SetValue(target, v), root, refs); continue; }
                PropertyInfo pi = type.GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public);
                if (pi != null && pi.CanWrite) { Assign(p.Value, pi.PropertyType, v => pi.SetValue(target, v), root, refs); continue; }
                Debug.LogWarning("Resources: " + type.Name + " has no field " + p.Name);
            }
        }

        static void Assign(JToken token, Type type, Action<object> set, GameObject root, List<Action> refs)
        {
            JObject jo = token as JObject;
            if (jo != null && jo["$ref"] != null)
            {
                string spec = (string)jo["$ref"];
                refs.Add(() => set(Resolve(root, spec, type)));
                if (!type.IsValueType) set(null);
            }
            else set(Convert(token, type, root, refs));
        }

        static object Resolve(GameObject root, string spec, Type type)
        {
            string path = spec, typeName = null;
            int colon = spec.LastIndexOf(':');
            if (colon >= 0) { typeName = spec.Substring(colon + 1); path = spec.Substring(0, colon); }
            Transform t = root == null ? null : (path == "" || path == ".") ? root.m_Transform : root.m_Transform.Find(path);
            if (t == null) { Debug.LogError("Resources: no object at " + spec); return null; }
            if (typeName != null) return t.m_GameObject.GetComponent(typeName);
            if (typeof(Component).IsAssignableFrom(type)) return t.m_GameObject.GetComponent(type);
            return t.m_GameObject;
        }

        static object Convert(JToken tok, Type type, GameObject root, List<Action> refs)
        {
            if (tok == null || tok.Type == JTokenType.Null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            JObject jo = tok as JObject;
            if (jo != null && jo["$resource"] != null) return Resources.Load((string)jo["$resource"], typeof(Object).IsAssignableFrom(type) ? type : typeof(Object));
            if (jo != null && jo["$type"] != null)
            {
                Type t = FindType((string)jo["$type"]);
                if (t == null) { Debug.LogError("Resources: unknown type " + jo["$type"]); return null; }
                object o = CreateBlank(t);
                if (jo["name"] != null && o is Object) ((Object)o).m_Name = (string)jo["name"];
                Fill(o, jo["fields"] as JObject, root, refs);
                FillDefaults(o, 0);
                if (o is ScriptableObject) AwakeAsset((ScriptableObject)o); // as the engine: after the asset's data is read
                return o;
            }
            if (type.IsEnum) return tok.Type == JTokenType.String ? Enum.Parse(type, (string)tok, true) : Enum.ToObject(type, (long)tok);
            if (type.IsArray)
            {
                JArray ja = (JArray)tok;
                Array a = Array.CreateInstance(type.GetElementType(), ja.Count);
                for (int i = 0; i < ja.Count; i++) { int k = i; Assign(ja[i], type.GetElementType(), v => a.SetValue(v, k), root, refs); }
                return a;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                JArray ja = (JArray)tok;
                IList l = (IList)Activator.CreateInstance(type);
                Type et = type.GetGenericArguments()[0];
                for (int i = 0; i < ja.Count; i++)
                {
                    int k = i;
                    l.Add(et.IsValueType ? Activator.CreateInstance(et) : null);
                    Assign(ja[i], et, v => l[k] = v, root, refs);
                }
                return l;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                IDictionary d = (IDictionary)Activator.CreateInstance(type);
                Type[] kv = type.GetGenericArguments();
                foreach (JProperty p in jo.Properties()) d[Convert(new JValue(p.Name), kv[0], root, refs)] = Convert(p.Value, kv[1], root, refs);
                return d;
            }
            if (type.IsPrimitive || type == typeof(string) || type == typeof(decimal) || type == typeof(object)) return tok.ToObject(type);
            if (typeof(Object).IsAssignableFrom(type)) { Debug.LogWarning("Resources: a reference to " + type.Name + " needs $resource or $ref"); return null; }
            if (jo != null)
            {
                object o = CreateBlank(type);
                Fill(o, jo, root, refs);
                return o;
            }
            return tok.ToObject(type);
        }

        // A type by name: the game's assembly (Assembly-CSharp) first, then the stand-ins.
        internal static Type FindType(string name)
        {
            Type found;
            if (name == null) return null;
            if (s_Types.TryGetValue(name, out found)) return found;
            foreach (Assembly a in SearchAssemblies())
            {
                found = a.GetType(name);
                if (found == null)
                {
                    Type[] types;
                    try { types = a.GetTypes(); }
                    catch (ReflectionTypeLoadException e) { types = e.Types; }
                    foreach (Type t in types) if (t != null && t.Name == name) { found = t; break; }
                }
                if (found != null) { s_Types[name] = found; return found; }
            }
            return null;
        }

        static IEnumerable<Assembly> SearchAssemblies()
        {
            Assembly game = null;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) if (a.GetName().Name == "Assembly-CSharp") game = a;
            if (game == null) try { game = Assembly.Load("Assembly-CSharp"); } catch (Exception) { }
            if (game != null) yield return game;
            yield return s_Engine;
        }
    }
}
