// Stand-in for the Unity engine (Android bridge: AndroidJavaClass, AndroidJavaObject, AndroidJNI, AndroidJNIHelper): there is no device; calls do nothing and
// return defaults, except the app's activity (UnityPlayer.currentActivity), a plain stand-in: its files folder is persistentDataPath, and it answers each
// CallAndroid(code) with that code on the next frame, as UnitySendMessage("CallAndroidHelper", "OnAndroidMessage", code).
#pragma warning disable CS8981 // jvalue is the engine's own name
using System;

namespace UnityEngine
{
	public struct jvalue
	{
	}

	public class AndroidJavaObject : IDisposable
	{
		readonly string className;
		public AndroidJavaObject(string className, params object[] args) { this.className = className; }
		public void Call(string methodName, params object[] args)
		{
			if (className != "currentActivity" || methodName != "CallAndroid") return;
			Action answer = null;
			answer = () =>
			{
				EngineHost.BeforeUpdate -= answer;
				GameObject helper = GameObject.Find("CallAndroidHelper");
				if (helper != null) helper.SendMessage("OnAndroidMessage", args[0], SendMessageOptions.DontRequireReceiver);
			};
			EngineHost.BeforeUpdate += answer;
		}
		public T Call<T>(string methodName, params object[] args) { return default(T); }
		public T GetStatic<T>(string fieldName)
		{
			if (className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity") return (T)(object)new AndroidJavaObject(fieldName);
			return default(T);
		}
		public IntPtr GetRawObject() { return IntPtr.Zero; }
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
		public static string CallStringMethod(IntPtr obj, IntPtr methodID, jvalue[] args) { return Application.persistentDataPath; }
	}

	public static class AndroidJNIHelper
	{
		public static IntPtr GetMethodID(IntPtr javaClass, string methodName, string signature = "") { return IntPtr.Zero; }
	}
}
