// Stand-in for the Unity engine (UnityEngine.ScriptableObject): data objects that live outside the hierarchy.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public ScriptableObject() { }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            Engine.AwakeAsset(so);
            return so;
        }
        public static ScriptableObject CreateInstance(string className)
        {
            Type t = Engine.FindType(className);
            return t == null ? null : CreateInstance(t);
        }
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
    }
}
