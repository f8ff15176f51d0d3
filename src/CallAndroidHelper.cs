using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The bridge to the app's Android side (the Java activity). CallAndroid sends a command code to
/// the activity's "CallAndroid" method; the activity answers, when it does, by
/// UnitySendMessage("CallAndroidHelper", "OnAndroidMessage", reply), the reply starting with the
/// code it answers ("200", or "200,..."), which runs the callback given with that code. Off a
/// device the engine's Android bridge stands in for the activity and answers each code with itself.
/// </summary>
public class CallAndroidHelper : MonoSingleton<CallAndroidHelper>
{
	/// <summary>
	/// Display texts by label key (trick and attribute names); a key without an entry keeps its name.
	/// </summary>
	public Dictionary<string, string> translates = new Dictionary<string, string>();

	readonly Dictionary<string, Action<string>> callbacks = new Dictionary<string, Action<string>>();

	public void CallAndroid(string code, Action<string> cb = null)
	{
		if (cb != null)
			callbacks[code] = cb;
		else
			callbacks.Remove(code);
		CallActivity("CallAndroid", code);
	}

	/// <summary>
	/// Hands the exit over to the Android side (its exit screen).
	/// </summary>
	public void CallAndroidExit()
	{
		CallActivity("CallAndroidExit");
	}

	/// <summary>
	/// Makes sure the translation table is set up. Its entries (the Android layer's label texts) are
	/// not part of this source, so it stays empty and every label keeps its own name.
	/// </summary>
	public void InitTrans()
	{
		if (translates == null)
			translates = new Dictionary<string, string>();
	}

	/// <summary>
	/// A reply of the Android side (UnitySendMessage).
	/// </summary>
	public void OnAndroidMessage(string reply)
	{
		string code = reply.Split(',')[0];
		Action<string> cb;
		if (callbacks.TryGetValue(code, out cb))
		{
			callbacks.Remove(code);
			cb(reply);
		}
	}

	void CallActivity(string method, params object[] args)
	{
		try
		{
			using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			using (AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				if (activity != null)
					activity.Call(method, args);
			}
		}
		catch (Exception e)
		{
			Debug.Log("CallAndroidHelper: " + method + " not sent: " + e.Message);
		}
	}
}
