/*
 * Holds the scene's shared game references behind a lazily found static instance, and pauses,
 * resumes or reloads the game, freezing time only outside multiplayer.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Global : MonoBehaviour {

  [HideInInspector] public bool isPaused = false;
	public HUD hud;
	public Game game;
	public GameSynchronizer gameSynchronizer;

  public bool playersReady = false;

  public GameEngineMenuManager menuManager;

  private float savedTimeScale = 1.0f;

  private static Global _global;
  public static Global global {
    get {
      // Falls back to the GameObject named Global when no instance has registered itself in Awake.
      if(_global == null) {
		  if (GameObject.Find ("Global") == null) {
			  Debug.Log ("GLOBAL NULL!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
		  }
		  _global = GameObject.Find ("Global").GetComponent<Global>();
      }
     
      return _global;
    }
    set {
      _global = value;
    }
  }

  public void Awake()
	{
		FindchildWithCondition.Instance.FindDescendant (transform, "PauseButtonLarge").GetComponent<Button>().onClick.AddListener(() => {
			MonoSingleton<CallAndroidHelper>.instance.CallAndroid("208", null);
		});
		global = this;
    playersReady = false;
    GameEngine.Instance.location = "Game";
  }

  public void Pause() {
    // The isPaused guard stops a second Pause from saving the already zeroed time scale as the
    // value to restore.
    if(!isPaused) {
      if(!NetworkManager.Instance.IsMultiPlayer(false)) {
					// 멀티게임이 아닌 싱글게임이거나 ai랑 할때
					savedTimeScale = Time.timeScale;
					Time.timeScale = 0.0f;
      }
      isPaused = true;
    }
  }
  public void Resume() {
    if(isPaused) {
      if(!NetworkManager.Instance.IsMultiPlayer(false)) {
				Time.timeScale = savedTimeScale;
			}
      isPaused = false;

      GameEngine.Instance.location = "Game";
    }
  }

  public void Restart() {
    // Time.timeScale carries over across a scene load, so it is reset here or the reloaded scene
    // could start frozen.
    Time.timeScale = 1.0f;
    SceneManager.LoadScene(SceneManagerHelper.ActiveSceneName);
  }

}
