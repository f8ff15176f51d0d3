using UnityEngine;

/// <summary>
/// Instant replay (HUD.ShowRecordMenu / OnRecordClicked): while open, the game is paused and the
/// Recorder plays its buffer back in a loop, frame by frame at the recorded pace.
/// </summary>
public class MenuRecord : Menu
{
    Recorder recorder;
    float timeToNextFrame;
    bool normalized; // the round is over and its recording put in order: later openings play it as it is

    /// <summary>
    /// true: pause the game, keep the live state, and start playing from the oldest frame;
    /// false: stop and put every recorded object back where it was.
    /// </summary>
    public void OnPlayback(bool playbackMode)
    {
        recorder = Global.global.game.recorder;

        if (playbackMode)
        {
            Game.SetPause(true);
            Game.playbackModeActive = true;
            recorder.SaveObjects();
            if (!normalized)
                recorder.PlaybackNormalize();
            normalized = Global.global.game.endRun >= 3;
            recorder.PlaybackRewind();
            timeToNextFrame = 0f;
        }
        else
        {
            recorder.PlaybackStopAllAudioClips();
            recorder.RestoreObjects();
            Game.playbackModeActive = false;
        }

        foreach (Stick stick in FindObjectsOfType<Stick>())
        {
            stick.OnPlayback(playbackMode);
        }

        // UpdateControls hides the controls for the replay; they come back while the round runs.
        Global.global.game.joypad.showControls = !playbackMode && Global.global.game.start == 1 && Global.global.game.endRun < 3;
        Global.global.game.joypad.UpdateControls();
    }

    public override void Update()
    {
        base.Update();

        if (!Game.playbackModeActive || recorder == null || recorder.PlaybackSize() == 0)
        {
            return;
        }

        // The game is paused, so the replay runs on unscaled time.
        timeToNextFrame -= Time.unscaledDeltaTime;
        while (timeToNextFrame <= 0f)
        {
            float frameTime;
            if (recorder.PlaybackGetDelayOfFrame(out frameTime))
            {
                recorder.PlaybackRewind();
                timeToNextFrame = 0.5f;
                break;
            }

            recorder.PlaybackNext(true);
            timeToNextFrame += Mathf.Max(frameTime, 1f / 60f);
        }
    }
}
