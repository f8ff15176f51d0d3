/*
 * Exposes a gameplay-recording interface whose start, stop, pause and resume calls only take
 * effect in the editor with simulateEditor set. There they set two private flags, which
 * IsRecording and IsPaused report. Starting and stopping also raise the static onRecordStarted and
 * onRecordStopped actions, so listeners can subscribe without holding an instance.
 */
using UnityEngine;

[Prefab]
public class GameEngineRecord : GameEngineSingleton<GameEngineRecord> {
	public bool simulateEditor = false;
	private bool simulateIsRecording = false;
	private bool simulateIsPause = false;

	public static System.Action onRecordStarted;
	public static System.Action onRecordStopped;

	private bool initialized = false;
	private bool readyForRecording = false;

	public void Awake() {
	}

	public void OnReadyForRecording( bool readyForRecording_ ) {
		if ( !readyForRecording ) {
			Debug.Log( "GameEngineRecord: Recording supported on this device" );

			readyForRecording = readyForRecording_;
		} else {
			if ( !readyForRecording_ ) {
				Debug.Log( "GameEngineRecord: Recording NOT supported on this device" );
			}
		}
	}

	public bool IsRecordingSupported() {
		if ( Application.isEditor && simulateEditor ) {
			return true;
		}

		// Outside the simulated editor this is always false, because the device check is combined
		// with a literal false.
		return GameEngineSingleton<GameEngineDevice>.Instance.IsAndroidTV() && false;
	}

	public void SetMetaData( string key, string value ) {
	}

	public void StartRecording() {
		if ( Application.isEditor && simulateEditor ) {
			simulateIsRecording = true;

			// Subscribers are notified after the flag is set, so a handler calling IsRecording
			// sees true.
			OnRecordingStarted();
			return;
		}
	}

	public void StopRecording() {
		if ( Application.isEditor && simulateEditor ) {
			simulateIsRecording = false;

			OnRecordingStopped();
			return;
		}
	}

	public void PauseRecording() {
		if ( Application.isEditor && simulateEditor ) {
			simulateIsPause = true;
			return;
		}
	}

	public void ResumeRecording() {
		if ( Application.isEditor && simulateEditor ) {
			simulateIsPause = false;
			return;
		}
	}

	public bool IsRecording() {
		if ( Application.isEditor && simulateEditor ) {
			if ( simulateIsRecording ) {
				return true;
			}
		}

		return false;
	}

	public bool IsPaused() {
		if ( Application.isEditor && simulateEditor ) {
			if ( simulateIsPause ) {
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Playback and sharing always report failure.
	/// </summary>
	public bool PlayLastRecording() {
		return false;
	}

	public bool ShowSharingDialog() {
		return false;
	}

	private void OnRecordingStarted() {
		if ( onRecordStarted != null ) {
			onRecordStarted();
		}
	}

	private void OnRecordingStopped() {
		if ( onRecordStopped != null ) {
			onRecordStopped();
		}
	}
}
