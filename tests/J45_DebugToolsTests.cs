using System.Reflection;
using Rewired;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class J45_DebugToolsTests : GameTest
{
    // The debug tools as a level scene holds them (the performance panel with its labels).
    static GameObject AddTools()
    {
        // Built inactive so the components' Awake runs only after every label is set.
        GameObject tools = new GameObject("DebugTools");
        tools.SetActive(false);
        GameEnginePerformanceDebug panel = tools.AddComponent<GameEnginePerformanceDebug>();
        // Every public Text field of the panel gets a label of its own.
        foreach (FieldInfo f in typeof(GameEnginePerformanceDebug).GetFields())
            if (f.FieldType == typeof(Text)) f.SetValue(panel, new GameObject(f.Name).AddComponent<Text>());
        tools.AddComponent<FPSDisplay>();
        tools.AddComponent<FPSLimiter>();
        tools.AddComponent<GameEngineRuntimeDebug>();
        tools.SetActive(true);
        return tools;
    }

    [Fact]
    public void J45_DebugTools_ShowFramesSpeedAndHeightInADebugBuild()
    {
        // The release test leaves this switch off, which makes the FPS tools remove themselves.
        Resources.Load<GameProfile>("GameProfile").isDebugBuild = true;   // the profile's debug-build switch
        Game game = StartLevel();
        Global.global.hud.menuPrepare.OnPlayClicked();
        // start becomes 1 once the run has begun.
        RunUntil(() => game.start == 1);
        GameObject tools = AddTools();
        GameEnginePerformanceDebug panel = tools.GetComponent<GameEnginePerformanceDebug>();
        Assert.Equal("VSYNC " + QualitySettings.vSyncCount, panel.labelVSync.text);
        // Holding Pass for 120 frames builds up speed for the display.
        ReInput.SetButton(0, "Pass", true);
        EngineHost.RunFrames(120);
        ReInput.SetButton(0, "Pass", false);

        Assert.NotNull(tools.GetComponent<FPSDisplay>());
        Assert.NotNull(tools.GetComponent<FPSLimiter>());
        Assert.True(game.skateboard.currentSpeed > 0f);
        // The debug line reads "<fps> fps, <speed> speed, <height> height" with one and two
        // decimals.
        Assert.Contains(string.Format("60 fps, {0:0.0} speed, {1:0.00} height", game.skateboard.currentSpeed, game.skateboard.height), GUI.drawnTexts);
        Assert.Contains("FPS: 60", GUI.drawnTexts);
        Assert.Equal("60", panel.labelFPS.text);

        // The panel's buttons step the quality settings and show them.
        int cascades = QualitySettings.shadowCascades;
        // Each click steps its setting, and the label follows the new value.
        panel.OnShadowCascadesClicked();
        panel.OnVSyncClicked();
        Assert.NotEqual(cascades, QualitySettings.shadowCascades);
        Assert.Equal("Cascades " + QualitySettings.shadowCascades, panel.labelShadowCascades.text);
        Assert.Equal("VSYNC " + QualitySettings.vSyncCount, panel.labelVSync.text);
        Assert.Empty(errors);
    }

    [Fact]
    public void J45_DebugTools_FpsToolsRemoveThemselvesInARelease()
    {
        StartLevel();
        GameObject tools = AddTools();
        EngineHost.RunFrames(2);
        // In a release, two frames are enough for both FPS tools to be gone.
        Assert.Null(tools.GetComponent<FPSDisplay>());
        Assert.Null(tools.GetComponent<FPSLimiter>());
        Assert.DoesNotContain(GUI.drawnTexts, t => t.Contains("speed"));
        Assert.Empty(errors);
    }

    // A tap released at (x, y) pixels from the bottom left.
    static void Tap(float x, float y)
    {
        // The button is held for one frame, and two frames after release let the tap be handled.
        Input.SetMousePosition(new Vector3(x, y, 0f));
        Input.SetMouseButton(0, true);
        EngineHost.RunFrame();
        Input.SetMouseButton(0, false);
        EngineHost.RunFrames(2);
    }

    [Fact]
    public void J45_ReloadLevel_TopLeftTapFaintsTopMiddleTapReloads()
    {
        Game game = StartLevel();
        new GameObject("ReloadLevel").AddComponent<ReloadLevel>();
        // A tap away from the top edge does nothing.
        Tap(600f, 300f);
        Assert.False(game.skater.animatedCharacter.isRagdoll);
        // 50 px from the top left corner makes the rider faint.
        Tap(50f, Screen.height - 50f);
        Assert.True(game.skater.animatedCharacter.isRagdoll);
        Game.SetPause(true);   // reloading unpauses
        Tap(Screen.width * 0.5f, Screen.height - 50f);
        // The reload is done once a new Game with its skater exists.
        RunUntil(() => Global.global != null && Global.global.game != game && Global.global.game.skater != null);
        // The reloader goes with the old scene.
        Assert.Null(Object.FindObjectOfType<ReloadLevel>());
        Assert.Equal(1f, Time.timeScale);
        Assert.Empty(errors);
    }
}
