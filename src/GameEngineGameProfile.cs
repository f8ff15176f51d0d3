/*
 * Holds inspector-set switches for build flavor, the editor FPS limit, analytics, test ads,
 * simulated Android TV, offline and service-error cases, presentation mode and test shortcuts; the
 * generic parameter lets a game subclass it and remain its own singleton type.
 */
using UnityEngine;

[Prefab("GameProfile")]
public class GameEngineGameProfile<T> : GameEngineSingleton<T> where T : GameEngineSingleton<T>
{
	[Header("Buildsettings")]
	public bool isDebugBuild;
	public bool isExperimentalBuild;

    [Header("FPS")]
    public int limitFPSInEditor;

    [Header("Analytics")]
    public bool disableAnalytics;
    public bool debugAnalytics;
    public bool sendAnalyticsInEditorMode;

    [Header("Ads")]
    public bool showAdTestView;

    [Header("Simualtion")]
    public bool simulateAndroidTV;
    public bool simulateOfflineMode;
    public bool simulatePlayfabError;

    [Header("Presentation")]
    public bool presentationMode;

    [Header("Singleplayer Test")]
    public bool testSkipIntro;

    [Header("Multiplayer Test")]
    public string testRoomName;

    public void Awake()
    {
    }
}
