/*
 * A debug-only overlay. Update keeps a smoothed frame time, and OnGUI draws frames per second at
 * the bottom of the screen, plus speed and height when a skateboard exists. The component removes
 * itself outside debug builds.
 */
using UnityEngine;

public class FPSDisplay : MonoBehaviour
{
    float deltaTime;

    private Game game;
    private int totalFrames;
    private float totalTime;

    void Start()
    {
        if (!GameEngineSingleton<GameProfile>.Instance.isDebugBuild)
        {
            Destroy(this);
            return;
        }

        game = Global.global.game;
        totalFrames = 1;
        totalTime = Time.deltaTime;
    }

    void Update()
    {
        // This is an exponential moving average: each frame moves the estimate 10% toward the
        // latest frame time.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;

        // Running totals for an average rate, which ResetAvgFPSCounter restarts from one frame.
        totalFrames += 1;
        totalTime += Time.deltaTime;
    }

    public void ResetAvgFPSCounter()
    {
        totalFrames = 1;
        totalTime = Time.deltaTime;
    }

    void OnGUI()
    {
        if (GameEngineSingleton<GameProfile>.Instance.presentationMode)
        {
            return;
        }

        if (Global.global.game.skater == null)
        {
            return;
        }

        int w = Screen.width, h = Screen.height;

        GUIStyle style = new GUIStyle();

        Rect rect = new Rect(0, 0, w, h);
        style.alignment = TextAnchor.LowerCenter;
        // This uses integer division, so a screen 1080 pixels high gives a font size of 36.
        style.fontSize = h * 2 / 60;
        style.normal.textColor = new Color(0.0f, 0.0f, 0.5f, 1.0f);
        float fps = 1.0f / deltaTime;
        // Before the first Update, deltaTime is 0, so fps is infinite and this cap shows 99.
        if (fps > 99)
        {
            fps = 99;
        }
        string text;

        if (game.skateboard != null)
        {
            text = string.Format("{0:0.} fps, {1:0.0} speed, {2:0.00} height", fps, game.skateboard.currentSpeed, game.skateboard.height);
        }
        else
        {
            text = string.Format("{0:0.} fps", fps);
        }

        GUI.Label(rect, text, style);
    }
}
