// Stand-in for the Unity engine (Instantiate and the placeholder pass): copies of objects with their fields, blanks for missing references.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static partial class Engine
    {
        static readonly Assembly s_Engine = typeof(Object).Assembly;

        internal static Object Instantiate(Object original, Transform parent, bool worldStays, bool setPose, Vector3 pos, Quaternion rot)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject src = original as GameObject;
            if (src == null && original is Component) src = ((Component)original).m_GameObject;
            if (src == null)
            {
                Object copy = (Object)CreateBlank(original.GetType());
                map[original] = copy;
                CopyFields(original, copy, original.GetType(), map);
                copy.m_Name = original.name + "(Clone)";
                if (copy is ScriptableObject) AwakeAsset((ScriptableObject)copy);
                return copy;
            }
            GameObject root;
            s_Suspend++;
            try
            {
                List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
                root = CopyTree(src, map, pairs);
                foreach (KeyValuePair<Component, Component> p in pairs) CopyFields(p.Key, p.Value, p.Key.GetType(), map);
                root.m_Name = src.m_Name + "(Clone)";
                if (setPose) { root.m_Transform.position = pos; root.m_Transform.rotation = rot; }
                if (parent != null) root.m_Transform.SetParent(parent, worldStays);
            }
            finally { s_Suspend--; }
            RefreshTree(root);
            return original is GameObject ? root : (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject dst = new GameObject(src.m_Name);
            map[src] = dst;
            dst.m_ActiveSelf = src.m_ActiveSelf;
            dst.tag = src.tag;
            dst.layer = src.layer;
            foreach (Component c in src.m_Components)
            {
                Component dc;
                if (c is Transform)
                {
                    if (c is RectTransform) ReplaceTransform(dst, (Transform)Create(typeof(RectTransform)));
                    dc = dst.m_Transform;
                }
                else { dc = Create(c.GetType()); Attach(dst, dc); }
                map[c] = dc;
                pairs.Add(new KeyValuePair<Component, Component>(c, dc));
            }
            foreach (Transform t in src.m_Transform.m_Children)
            {
                GameObject child = CopyTree(t.m_GameObject, map, pairs);
                child.m_Transform.m_Parent = dst.m_Transform;
                dst.m_Transform.m_Children.Add(child.m_Transform);
            }
            return dst;
        }

        internal static object CreateBlank(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }

        // Game scripts: their serialized fields. Stand-in (engine assembly) types: all fields not marked [NonSerialized].
        static void CopyFields(object src, object dst, Type type, Dictionary<object, object> map)
        {
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                bool engine = t.Assembly == s_Engine;
                foreach (FieldInfo f in t.GetFields(AnyInstance))
                {
                    if (f.IsNotSerialized || f.IsLiteral || (!engine && !IsSerialized(f))) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map));
                }
            }
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            return (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsNotSerialized && !f.IsInitOnly && !f.IsLiteral
                && SerializableType(f.FieldType);
        }

        static bool SerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            // Jagged arrays such as int[][] count as serialized here; Unity does not serialize
            // them.
            if (t.IsArray) return t.GetArrayRank() == 1 && SerializableType(t.GetElementType());
            // Nested lists such as List<List<int>> count as serialized here; Unity does not
            // serialize them.
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableType(t.GetGenericArguments()[0]);
            if (t.Assembly == s_Engine) return true;
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            return t.IsSerializable && !t.IsAbstract;
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            object done;
            Object o = v as Object;
            if (o != null) return map.TryGetValue(o, out done) ? done : o;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return v;
            if (t.IsValueType && (t.Assembly == s_Engine || t.Namespace == "System")) return v;
            if (!t.IsValueType && map.TryGetValue(v, out done)) return done;
            Delegate del = v as Delegate;
            if (del != null)
            {
                Delegate result = null;
                foreach (Delegate d in del.GetInvocationList())
                {
                    object target;
                    result = Delegate.Combine(result, d.Target is Object && map.TryGetValue(d.Target, out target) ? Delegate.CreateDelegate(t, target, d.Method) : d);
                }
                return result;
            }
            if (t.IsArray)
            {
                Array a = (Array)v;
                if (a.Rank != 1) return v;
                Array r = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = r;
                for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), map), i);
                return r;
            }
            if (t.IsGenericType && v is IList)
            {
                IList r = (IList)Activator.CreateInstance(t);
                map[v] = r;
                foreach (object e in (IList)v) r.Add(CopyValue(e, map));
                return r;
            }
            if (t.IsGenericType && v is IDictionary)
            {
                IDictionary r = (IDictionary)Activator.CreateInstance(t);
                map[v] = r;
                foreach (DictionaryEntry e in (IDictionary)v) r[CopyValue(e.Key, map)] = CopyValue(e.Value, map);
                return r;
            }
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return v;
            object copy = CreateBlank(t);
            if (!t.IsValueType) map[v] = copy;
            CopyFields(v, copy, t, map);
            return copy;
        }

        // The placeholder pass: each null serialized field of an engine type (UnityEngine*, TMPro) in the game's components
        // gets a blank: GameObject and component fields a new child named after the field, asset fields a new blank asset.
        // Other null serialized fields get what the engine's loading gives them: "", empty arrays and lists, new instances.
        internal static void FillPlaceholders(List<GameObject> objects)
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.m_Destroyed) continue;
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (c.GetType().Assembly != s_Engine) FillDefaults(c, 0);
                    for (Type t = c.GetType(); t != null && t.Assembly != s_Engine; t = t.BaseType)
                        foreach (FieldInfo f in t.GetFields(AnyInstance))
                        {
                            Type ft = f.FieldType;
                            if (!typeof(Object).IsAssignableFrom(ft) || ft.Assembly != s_Engine || ft.IsAbstract || ft == typeof(Object)
                                || !IsEngineNamespace(ft.Namespace) || !IsSerialized(f) || !ReferenceEquals(f.GetValue(c), null)) continue;
                            // Unity leaves such a field null. The new child or asset set here
                            // exists only in this stub.
                            object blank = Placeholder(go, f.Name, ft);
                            if (blank != null) f.SetValue(c, blank);
                        }
                }
            }
        }

        internal static void FillDefaults(object obj, int depth)
        {
            for (Type t = obj.GetType(); t != null && t.Assembly != s_Engine; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(AnyInstance))
                {
                    Type ft = f.FieldType;
                    if (!IsSerialized(f) || typeof(Object).IsAssignableFrom(ft) || ft.IsValueType) continue;
                    object v = f.GetValue(obj);
                    if (v == null)
                    {
                        if (ft == typeof(string)) v = "";
                        else if (ft.IsArray) v = Array.CreateInstance(ft.GetElementType(), 0);
                        else if (depth < 3 && !ft.IsAbstract) v = CreateBlank(ft);
                        else continue;
                        f.SetValue(obj, v);
                    }
                    if (depth < 3 && ft.Assembly != s_Engine && !(v is string) && !(v is IEnumerable)) FillDefaults(v, depth + 1);
                }
        }

        static bool IsEngineNamespace(string ns)
        {
            return ns != null && (ns == "UnityEngine" || ns.StartsWith("UnityEngine.") || ns == "TMPro");
        }

        static object Placeholder(GameObject owner, string name, Type type)
        {
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                GameObject child = new GameObject(name);
                child.m_Transform.SetParent(owner.m_Transform, false);
                if (owner.m_Transform is RectTransform) AddComponent(child, typeof(RectTransform));
                return type == typeof(GameObject) ? (object)child : AddComponent(child, type);
            }
            try
            {
                Object asset = (Object)Activator.CreateInstance(type, true);
                asset.m_Name = name;
                return asset;
            }
            catch (Exception) { return null; }
        }
    }
}
