using System.Globalization;
using PlayFab;
using UnityEngine;
using Xunit;

public class J21_TrickTests : SkateTest
{
    [Fact]
    public void J21_Tricks_AComboScoresItsTricksAndVariationBonusOnTheHud()
    {
        Play();
        Press("Pass", 1);
        EngineHost.RunFrames(30);
        Ollie();
        // Up-left is the Kickflip, a trick to buy: locked, nothing happens.
        TrickStick(-0.7f, 0.7f);
        EngineHost.RunFrames(5);
        Assert.Equal(0, Rider.trick);
        // Right is the Indy; up then (its text and points shown once the next trick starts) the Nosegrab.
        TrickStick(1, 0);
        EngineHost.RunFrames(5);
        Assert.Equal((int)Stick.AnimationState.TrickIndy, Rider.trick);
        TrickStick(0, 1);
        EngineHost.RunFrames(5);
        Assert.Equal(Profile.trickUp, Rider.trickDef);
        Assert.Equal("Indy", game.labelMessage.text);
        Assert.Equal("100 +100", game.labelSubmessage.text);
        TrickStick(0, 0);
        RunUntil(() => Rider.trick == 0 && game.GetActiveMessagePoints() == 200, 10);
        Assert.Equal("Nosegrab", game.labelMessage.text);
        Assert.Equal(200, game.GetActiveMessagePoints());
        Assert.Equal(0, game.score.Value);

        // Landed and rolled on: the run's 200 points plus 25% for the second different trick.
        RunUntilLanded();
        RunUntil(() => game.score.Value != 0, 60);
        Assert.Equal(250, game.score.Value);
        Assert.Equal("+250", game.labelMessage.text);
        Assert.Equal("VARIATION x2 +50", game.labelSubmessage.text);
        EngineHost.RunFrame();
        Assert.Equal("250", Global.global.hud.playerInfoLocal.labelScore.text);
        Assert.Equal(1, Profile.trickRight.trickUsedCount);
        Assert.Empty(errors);
    }

    [Fact]
    public void J21_Multiplier_DoublesTheRunsUntilReset()
    {
        Play();
        Multiplier pickup = Object.FindObjectOfType<Multiplier>();
        // Through the pickup at x 10, then off to the side (+z), clear of the rail.
        Steer(1, 0);
        RunUntil(() => Board.transform.position.x > 11f, 900);
        Assert.False(pickup.gameObject.activeSelf);
        Assert.Equal("x2", game.labelMultiplier.text);
        Steer(0, 1);
        EngineHost.RunFrames(30);
        Steer(0, 0);
        OllieTrick(1, 0);
        RunUntil(() => game.score.Value != 0, 60);
        Assert.Equal(200, game.score.Value);
        Assert.Equal("+200", game.labelMessage.text);
        Assert.Equal("100", game.labelSubmessage.text);

        game.ResetMultiplier();
        Assert.True(pickup.gameObject.activeSelf);
        Assert.Equal("", game.labelMultiplier.text);
        OllieTrick(1, 0);
        RunUntil(() => game.score.Value != 200, 60);
        Assert.Equal(300, game.score.Value);
        Assert.Empty(errors);
    }

    // The store data's board rotate speed ("2.5") reads the same on a device whose locale writes "2,5".
    [Fact]
    public void J21_TrickStoreData_RotateSpeedReadsAlikeInEveryLocale()
    {
        PlayFabServerStandIn.catalog.Find(c => c.ItemId == "trick_kickflip").CustomData = "{\"boardRotateSpeed\":\"2.5\"}";
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            StartGame();
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
        Assert.Equal(2.5f, Profile.trickUpLeft.boardRotateSpeed);
        Assert.Empty(errors);
    }
}
