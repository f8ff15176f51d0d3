/*
 * Draws a runtime IMGUI debug overlay: a toggle labelled with a smoothed frame rate opens a panel.
 * The panel sets the quality level, MSAA sample count, fog, each assigned lens flare and light
 * with its shadow mode, and the main camera's far clip plane. Update keeps a moving average of the
 * frame time that OnGUI turns into the shown FPS.
 */
using UnityEngine;

public class GameEngineRuntimeDebug : MonoBehaviour {
	/*
		For adding some debug UI at runtime
	*/
	float deltaTime = 0.0f;
	private Rect screenRect;
	private GUIStyle style;

	public LensFlare[] lensFlares;
	public Light[] lights;

	private string[] qualityLabels = new string[] { "Low", "Medium", "High" };
	private string[] antialiasingLabels = new string[] { "Off", "2x", "4x", "8x" };
	private string[] shadowLabels = new string[] { "Off", "Hard", "Soft" };

	private bool showMenu = false;
	private Rect rectFPS;
	private float fontSize = 10.0f;

	void Start() {
		int width = Screen.width;
		int height = Screen.height;

		// Integer division, so a 1125-pixel-high screen gives 28; the FPS toggle sits two font
		// heights down and the menu four, so they don't overlap.
		fontSize = height / 40;

		screenRect = new Rect( 20, fontSize * 4, width / 3, height / 3 );
		rectFPS = new Rect( 20, fontSize * 2, width / 3, fontSize );

		style = new GUIStyle();
		style.alignment = TextAnchor.UpperLeft;
		style.fontSize = (int)fontSize;
		style.normal.textColor = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
	}

	void OnGUI() {
		float fps = 1.0f / deltaTime;
		// Before the first Update deltaTime is 0, the division gives infinity, and the cap turns
		// it into 99.
		if ( fps > 99.0f ) {
			fps = 99.0f;
		}

		string text = "FPS: " + (int)fps;
		showMenu = GUI.Toggle( rectFPS, showMenu, text );

		if ( showMenu ) {
			GUILayout.BeginArea( screenRect );

			GUILayout.BeginVertical();

			GUILayout.BeginHorizontal();
			GUILayout.Label( "Quality:" );
			int qualityIndex = GUILayout.Toolbar( QualitySettings.GetQualityLevel(), qualityLabels );
			if ( qualityIndex != QualitySettings.GetQualityLevel() )
				QualitySettings.SetQualityLevel( qualityIndex );
			GUILayout.EndHorizontal();

			GUILayout.BeginHorizontal();
			GUILayout.Label( "Antialiasing:" );
			int antialiasing = 0;
			// Maps the sample count 0, 2, 4 or 8 to toolbar index 0 to 3; any other count shows as
			// Off.
			switch ( QualitySettings.antiAliasing ) {
				case 0:
					antialiasing = 0;
					break;
				case 2:
					antialiasing = 1;
					break;
				case 4:
					antialiasing = 2;
					break;
				case 8:
					antialiasing = 3;
					break;
				default:
					antialiasing = 0;
					break;
			}
			antialiasing = GUILayout.Toolbar( antialiasing, antialiasingLabels );

			// Maps the index back, so for example the third button (index 2) writes 4 samples.
			switch ( antialiasing ) {
				case 0:
					antialiasing = 0;
					break;
				case 1:
					antialiasing = 2;
					break;
				case 2:
					antialiasing = 4;
					break;
				case 3:
					antialiasing = 8;
					break;
			}
			if ( antialiasing != QualitySettings.antiAliasing )
				QualitySettings.antiAliasing = antialiasing;
			GUILayout.EndHorizontal();

			GUILayout.BeginHorizontal();
			RenderSettings.fog = GUILayout.Toggle( RenderSettings.fog, "Fog" );
			GUILayout.EndHorizontal();

			if ( lensFlares != null && lensFlares.Length > 0 ) {

				foreach ( var lf in lensFlares ) {
					GUILayout.BeginHorizontal();
					lf.enabled = GUILayout.Toggle( lf.enabled, "Lensflare" );
					GUILayout.EndHorizontal();
				}
			}


			if ( lights != null && lights.Length > 0 ) {

				foreach ( var l in lights ) {
					GUILayout.BeginHorizontal();
					l.enabled = GUILayout.Toggle( l.enabled, "Light" );
					GUILayout.EndHorizontal();

					GUILayout.BeginHorizontal();
					GUILayout.Label( "Lightshadow:" );
					// The cast relies on LightShadows None, Hard, Soft being 0, 1, 2, matching
					// shadowLabels.
					l.shadows = (LightShadows)GUILayout.Toolbar( (int)l.shadows, shadowLabels );
					GUILayout.EndHorizontal();
				}
			}

			GUILayout.BeginHorizontal();
			GUILayout.Label( "farClipPlane:" );
			Camera.main.farClipPlane = GUILayout.HorizontalSlider( Camera.main.farClipPlane, 0.01f, 250.0f );
			GUILayout.EndHorizontal();

			GUILayout.EndVertical();

			GUILayout.EndArea();
		}
	}

	void Update() {
		// Moving average with factor 0.1: from a 0.02 s average, one 60 fps frame gives 0.02 +
		// (0.0167 - 0.02) * 0.1 ≈ 0.0197.
		deltaTime += ( Time.deltaTime - deltaTime ) * 0.1f;
	}
}
