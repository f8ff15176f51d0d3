/*
 * A debug panel that shows a smoothed frame rate and lets buttons cycle the global QualitySettings
 * for shadows, shadow resolution, projection fit, cascade count and vsync. Awake fills each label
 * from the current settings. Each click handler plays a click sound, advances one setting and then
 * rereads QualitySettings for its label, so the label shows the value actually applied.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameEnginePerformanceDebug : MonoBehaviour
{
	public int vsyncCount;
	public Text		labelFPS;


	public Text		labelShadow;
	public Text		labelShadowResolution;
	public Text		labelShadowFit;
	public Text		labelShadowCascades;

	public Text		labelVSync;
	float deltaTime = 0.0f;


    public void Awake()
    {
		GameEngineSingleton<GameEngine>.Initialize ();

		labelShadow.text = "" + QualitySettings.shadows;

		// Cached here so OnVSyncClicked steps on from the current value.
		vsyncCount = QualitySettings.vSyncCount;

		labelVSync.text = "VSYNC " + QualitySettings.vSyncCount; 

		labelShadowResolution.text = "" + QualitySettings.shadowResolution;

		labelShadowCascades.text = "Cascades " + QualitySettings.shadowCascades;
		labelShadowFit.text = "" + QualitySettings.shadowProjection;
	}

	public void OnShadowClicked()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);

		if(QualitySettings.shadows == ShadowQuality.Disable) {
			QualitySettings.shadows = ShadowQuality.HardOnly;
		} else {
			// Any mode other than Disable, soft shadows included, goes to Disable, so the toggle
			// only alternates Disable and HardOnly.
			QualitySettings.shadows = ShadowQuality.Disable;	
		}


		labelShadow.text = "" + QualitySettings.shadows;

	}


	public void OnShadowResolutionClicked()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);

		switch (QualitySettings.shadowResolution)
		{
			case ShadowResolution.Low: 			QualitySettings.shadowResolution = ShadowResolution.Medium; break;
			case ShadowResolution.Medium: 		QualitySettings.shadowResolution = ShadowResolution.High; break;
			case ShadowResolution.High: 		QualitySettings.shadowResolution = ShadowResolution.VeryHigh; break;
			case ShadowResolution.VeryHigh: 	QualitySettings.shadowResolution = ShadowResolution.Low; break;
		}

		labelShadowResolution.text = "" + QualitySettings.shadowResolution;

	}

	public void OnShadowFitClicked()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);

		switch (QualitySettings.shadowProjection)
		{
			case ShadowProjection.CloseFit: 		QualitySettings.shadowProjection = ShadowProjection.StableFit; break;
			case ShadowProjection.StableFit: 		QualitySettings.shadowProjection = ShadowProjection.CloseFit; break;
		}

		labelShadowFit.text = "" + QualitySettings.shadowProjection;

	}

	public void OnShadowCascadesClicked()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);

		switch (QualitySettings.shadowCascades)
		{
			case 0: 		QualitySettings.shadowCascades = 1; break;
			case 1: 		QualitySettings.shadowCascades = 2; break;
			case 2: 		QualitySettings.shadowCascades = 4; break;
			// Cycles 0, 1, 2, 4 and back to 0; a count such as 3 matches no case and stays
			// unchanged.
			case 4: 		QualitySettings.shadowCascades = 0; break;
		}

		labelShadowCascades.text = "Cascades " + QualitySettings.shadowCascades;

	}


	public void OnVSyncClicked()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		vsyncCount++;

		// Cycles 0, 1, 2 and back to 0; for example 2 becomes 3 here and is reset to 0.
		if(vsyncCount == 3) vsyncCount = 0;

		Debug.Log("set to : "+vsyncCount);

		QualitySettings.vSyncCount = vsyncCount;

		labelVSync.text = "VSYNC " + QualitySettings.vSyncCount; 
	}

	void Update()
    {
		// Exponential moving average that moves 10% toward each new frame time; for example, an
		// average of 0.02 and a frame of 0.03 give 0.021.
		deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
		float fps = 1.0f / deltaTime;

		// Early frames start from an average near zero and give huge rates, so the value is capped
		// to two digits.
		if(fps > 99) fps = 99;

		labelFPS.text = "" + (int)fps;

	}

}
