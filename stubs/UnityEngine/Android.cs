// Stand-in for the Unity engine (Android bridge: AndroidJavaClass, AndroidJavaObject, AndroidJNI, AndroidJNIHelper): there is no device; calls do nothing and return defaults.
#pragma warning disable CS8981 // jvalue is the engine's own name
using System;

namespace UnityEngine
{
	public struct jvalue
	{
		public bool z; public int i; public long j; public float f; public double d; public IntPtr l;
	}

	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { }
		public void Call(string methodName, params object[] args) { }
		public T Call<T>(string methodName, params object[] args) { return default(T); }
		public void CallStatic(string methodName, params object[] args) { }
		public T CallStatic<T>(string methodName, params object[] args) { return default(T); }
		public T Get<T>(string fieldName) { return default(T); }
		public T GetStatic<T>(string fieldName) { return default(T); }
		public void Set<T>(string fieldName, T value) { }
		public void SetStatic<T>(string fieldName, T value) { }
		public IntPtr GetRawObject() { return IntPtr.Zero; }
		public IntPtr GetRawClass() { return IntPtr.Zero; }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}

	public static class AndroidJNI
	{
		public static IntPtr FindClass(string name) { return IntPtr.Zero; }
		public static IntPtr CallObjectMethod(IntPtr obj, IntPtr methodID, jvalue[] args) { return IntPtr.Zero; }
		public static string CallStringMethod(IntPtr obj, IntPtr methodID, jvalue[] args) { return null; }
	}

	public static class AndroidJNIHelper
	{
		public static IntPtr GetMethodID(IntPtr javaClass, string methodName, string signature = "") { return IntPtr.Zero; }
	}
}
