using UnityEngine;

using System.IO;

using Prime31;

[Prefab]
public class GameEngineSharing : GameEngineSingleton<GameEngineSharing> {

	#if (UNITY_ANDROID || UNITY_IOS)

    public RenderTexture rt;

	public GameEngineSharing()
	{

	}

	public bool IsSupported()
	{
		return true;
	}

	public void ShareText(string subject, string text)
	{
		EtceteraAndroid.shareWithNativeShareIntent(text, subject, "Choose app to share with", null);
	}

	public void ShareTexture2D(string subject, string text, Texture2D texture)
	{
		var path = Path.Combine(Application.persistentDataPath, "shareImage.png");
		File.WriteAllBytes(path, texture.EncodeToPNG());

		EtceteraAndroid.shareWithNativeShareIntent(text, subject, "Choose app to share with", path);
	}
	#endif

}
