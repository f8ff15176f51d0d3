using ExitGames.Client.Photon;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The level's round played through the joypad: the gamepad's sticks and buttons (Rewired) or touches on the on-screen sticks.
public abstract class SkateTest : GameTest
{
    protected Game game;
    protected Skateboard Board { get { return game.skateboard; } }
    protected Stick Rider { get { return game.skater; } }

    // The level of the mode and its round started (MenuPrepare's Play, then the countdown).
    protected Game Play(GameMode mode = GameMode.Training)
    {
        game = StartLevel(mode);
        Global.global.hud.menuPrepare.OnPlayClicked();
        RunUntil(() => game.start == 1);
        return game;
    }

    // A 1-v-1 match of the mode on the free-ride level, hosted here, against the remote player Ann: her skater comes in, both
    // skip the intro and are ready; the match runs with the local player's turn.
    protected PhotonPlayer StartMatch(GameMode mode)
    {
        StartGame();
        RunUntil(() => NetworkManager.Instance.IsConnectedAndReady());
        NetworkManager.Instance.CreateRoom();
        RunUntil(() => PhotonNetwork.inRoom);
        PhotonPlayer ann = PhotonStandIn.AddRemotePlayer("Ann", new Hashtable { { "PlayFabID", "ANN1" } });
        RunUntil(() => NetworkManager.Instance.IsMultiPlayer());
        LevelDefinition level = Profile.levelDefinitions.Find(l => l.isFreeRideLevel);
        Profile.SetSelectedLevelDefinition(level, mode);
        Manager.StartGame(Manager.CurrentMenu, level.sceneName);
        RunUntil(() => SceneManager.GetActiveScene().name == level.sceneName && Global.global.game.skater != null);
        Debug.unityLogger.logEnabled = true;
        game = Global.global.game;
        PhotonStandIn.InstantiateFromRemote(ann, "PlayerSkater", game.startPositionPlayer2.position, Quaternion.identity, new object[] { 0, 0 });
        Global.global.hud.menuPrepare.OnPlayClicked();
        PhotonStandIn.SendRpcFromRemote(ann, 998, "OnSkipIntro");
        PhotonStandIn.SendRpcFromRemote(ann, 998, "OnPlayerReady");
        RunUntil(() => game.start == 1);
        return ann;
    }

    protected static void Steer(float x, float y) { ReInput.SetAxis(0, "Move Horizontal", x); ReInput.SetAxis(0, "Move Vertical", y); }
    protected static void TrickStick(float x, float y) { ReInput.SetAxis(0, "Trick Horizontal", x); ReInput.SetAxis(0, "Trick Vertical", y); }

    // The gamepad button ("Pass" push, "Shoot" jump) held for that many frames, then let go.
    protected static void Press(string button, int frames)
    {
        ReInput.SetButton(0, button, true);
        EngineHost.RunFrames(frames);
        ReInput.SetButton(0, button, false);
        EngineHost.RunFrame();
    }

    protected static void Touch(int finger, float x, float y, TouchPhase phase)
    {
        Input.SetTouches(new Touch { fingerId = finger, position = new Vector2(x, y), phase = phase });
        EngineHost.RunFrame();
    }

    // An ollie from the jump button, until the board is in the air.
    protected void Ollie(int frames = 12)
    {
        Press("Shoot", frames);
        RunUntil(() => Board.inAir, 30);
    }

    protected void RunUntilLanded() { RunUntil(() => !Board.inAir && (Rider.land != 0 || Rider.HasCrashed()), 300); }

    // An ollie, a trick in the air with the trick stick (let go after a few frames), the landing.
    protected void OllieTrick(float x, float y)
    {
        Ollie();
        TrickStick(x, y);
        EngineHost.RunFrames(10);
        TrickStick(0, 0);
        RunUntilLanded();
    }
}

public class J20_SkateTests : SkateTest
{
    [Fact]
    public void J20_Skate_PushSteerOllieGrindTheRailAndBrake()
    {
        Play();
        // The rider starts facing -x; the left stick (a touch right of its centre) turns him to +x and pushes.
        Assert.Equal(180f, Board.rot3d);
        Touch(0, 200, 150, TouchPhase.Began);
        EngineHost.RunFrames(90);
        Assert.Equal(0f, Board.rot3d);
        Assert.Equal(0f, Board.rot3dnow);
        Assert.True(Board.currentSpeed > 0.5f && Board.transform.position.x > 0f);
        // Lifting the steering finger lets go of the stick only (not the right stick's jump button).
        Touch(0, 200, 150, TouchPhase.Ended);
        Assert.Equal(Vector2.zero, game.joypad.joyL);
        Assert.Equal(0, game.joypad.button3);

        // The push button pushes.
        RunUntil(() => Rider.push == 0);
        float speed = Board.currentSpeed;
        Press("Pass", 1);
        EngineHost.RunFrames(5);
        Assert.True(Board.currentSpeed > speed + 0.2f, speed + " -> " + Board.currentSpeed);

        // A tap on the right stick: press crouches, release jumps; the board leaves the ground and lands.
        Touch(1, Screen.width - 150, 150, TouchPhase.Began);
        RunUntil(() => Rider.animationState == Stick.AnimationState.OllieDown, 3);
        EngineHost.RunFrames(8);
        Touch(1, Screen.width - 150, 150, TouchPhase.Ended);
        RunUntil(() => Board.inAir, 30);
        RunUntil(() => Board.transform.position.y > 1.5f, 60);
        RunUntilLanded();
        Assert.Equal(1, Rider.land);
        Assert.True(Board.hasGroundContact());

        // Rolling on along the rail (x 20 to 40) grinds it sideways, and the board leaves it where it ends.
        RailController rail = Object.FindObjectOfType<RailController>();
        Touch(0, 200, 150, TouchPhase.Began);
        RunUntil(() => Board.isGrinding, 600);
        Assert.Same(rail, Board.attachedRail);
        Assert.InRange(Board.transform.position.x, 20f, 21f);
        RunUntil(() => Rider.animationState == Stick.AnimationState.Grind && Mathf.Abs(Board.rot3dnow + 90f) < 1f, 60);
        RunUntil(() => !Board.isGrinding, 600);
        Assert.Same(rail, Board.lastAttachedRail);
        Assert.InRange(Board.transform.position.x, 40f, 41f);

        // The stick pulled against the ride brakes.
        EngineHost.RunFrames(30);
        speed = Board.currentSpeed;
        Touch(0, 100, 150, TouchPhase.Moved);
        EngineHost.RunFrames(6);
        Assert.True(Board.currentSpeed < speed * 0.5f, speed + " -> " + Board.currentSpeed);
        Assert.Empty(errors);
    }

    // A short press of the jump button gives the low ollie, a long one the high ollie.
    [Fact]
    public void J20_Ollie_ShortPressJumpsLowerThanLongPress()
    {
        Play();
        float[] apex = new float[2];
        for (int i = 0; i < 2; i++)
        {
            Ollie(i == 0 ? 3 : 20);
            while (Board.inAir) { apex[i] = Mathf.Max(apex[i], Board.transform.position.y); EngineHost.RunFrame(); }
            RunUntil(() => Rider.land == 0 && Rider.ollie == 0, 120);
        }
        Assert.True(apex[0] > 1f && apex[0] < apex[1] - 0.5f, apex[0] + " / " + apex[1]);
        Assert.Empty(errors);
    }

    // A steering finger that slides past the midline stays the left stick's: the right stick doesn't follow it, and
    // lifting it there lets go of the left stick without a release of the right stick's jump button.
    [Fact]
    public void J20_Touch_SteeringFingerSlidingIntoTheRightHalfStaysOnTheLeftStick()
    {
        Play();
        Touch(0, 200, 150, TouchPhase.Began);
        EngineHost.RunFrames(10);
        Touch(0, Screen.width - 60, 250, TouchPhase.Moved);
        Assert.Equal(Vector2.zero, game.joypad.joyR);
        Assert.NotEqual(Vector2.zero, game.joypad.joyL);
        Touch(0, Screen.width - 60, 250, TouchPhase.Ended);
        Assert.Equal(Vector2.zero, game.joypad.joyL);
        Assert.Equal(0, game.joypad.button3);
        Assert.NotEqual(3, game.joypad.lastButtonPushed);
        Assert.Empty(errors);
    }
}
