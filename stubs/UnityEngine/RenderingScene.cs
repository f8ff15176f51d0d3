// Stand-in for the Unity engine (rendering settings and devices: Camera, Light, LensFlare, QualitySettings, RenderSettings, Screen, Font): values only.
namespace UnityEngine
{
	public enum ShadowQuality { Disable, HardOnly, All }
	public enum ShadowResolution { Low, Medium, High, VeryHigh }
	public enum ShadowProjection { CloseFit, StableFit }
	public enum LightShadows { None, Hard, Soft }

	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public float farClipPlane = 1000f;

		public float aspect { get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; } }

		/// <summary>The first enabled camera on an object tagged "MainCamera".</summary>
		public static Camera main
		{
			get
			{
				foreach (Camera c in FindObjectsOfType<Camera>())
					if (c.enabled && c.gameObject.CompareTag("MainCamera"))
						return c;
				return null;
			}
		}
	}

	public class Light : Behaviour
	{
		public LightShadows shadows;
	}

	public class LensFlare : Behaviour { }

	public static class QualitySettings
	{
		// The game's project has three levels (GameEngineQuality.QualityLevel); High by default, again after EngineHost.Reset.
		public static readonly string[] names = { "Low", "Medium", "High" };
		static int level = 2;
		static QualitySettings() { EngineHost.Resetting += () => level = 2; }
		public static ShadowQuality shadows = ShadowQuality.All;
		public static ShadowResolution shadowResolution = ShadowResolution.Medium;
		public static ShadowProjection shadowProjection = ShadowProjection.StableFit;
		public static int shadowCascades = 2;
		public static int vSyncCount = 1;
		public static int antiAliasing;

		public static int GetQualityLevel() { return level; }
		public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) { level = Mathf.Clamp(index, 0, names.Length - 1); }
	}

	public static class RenderSettings
	{
		public static bool fog;
	}

	/// <summary>A landscape phone screen of 1136 x 640 unless the host sets other values.</summary>
	public static class Screen
	{
		public static int width = 1136;
		public static int height = 640;
		// The area not covered by notches or rounded corners, in pixels; the full screen unless the host sets one (until EngineHost.Reset).
		static Rect? s_SafeArea;
		static Screen() { EngineHost.Resetting += () => s_SafeArea = null; }
		public static Rect safeArea { get { return s_SafeArea ?? new Rect(0, 0, width, height); } set { s_SafeArea = value; } }
	}

	public class Font : Object { }
}
