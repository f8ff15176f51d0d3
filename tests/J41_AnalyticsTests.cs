using System.Collections.Generic;
using System.Linq;
using GameAnalyticsSDK;
using PlayFab;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class J41_AnalyticsTests : GameTest
{
    static List<KeyValuePair<string, object[]>> Sent { get { return GameAnalytics.RecordedEvents; } }

    static bool Has(string method, params object[] values)
    {
        // Only the leading values are compared, so later arguments of an event are ignored.
        return Sent.Any(e => e.Key == method && e.Value.Take(values.Length).SequenceEqual(values));
    }

    // A purchase of "Become a pro" that the store pays, a free ride's fee and a video's coins.
    void PayPlayAndWatch()
    {
        BillingStandIn.SetPays(true);
        GameEngineInAppPurchase.Instance.PurchaseProduct(0);
        // The server validation is awaited, then two frames let the purchase finish before its
        // events are checked.
        RunUntil(() => PlayFabServerStandIn.calls.Contains("ValidateGooglePlayPurchase"));
        EngineHost.RunFrames(2);
        bool ready = false;
        Account.StartFreeRide(Profile.levelDefinitions.Find(l => l.levelName == "Plaza"), () => ready = true, null, null);
        RunUntil(() => ready);
        GameEngineAnalytics.Instance.AddVirtualCurrency(GameEngineSingleton<Items>.Instance.GetItemDefinitionByID("video_coins"), "Offer");
    }

    [Fact]
    public void J41_Analytics_DesignPurchaseCurrencyAndDimensionEventsCarryTheirValues()
    {
        StartGame();
        // Logged in as a guest of the first league.
        Assert.True(Has("SetCustomDimension01", "Guest"));
        // The league comes from the rank of the account's current XP.
        Assert.True(Has("SetCustomDimension02", Profile.rankDefinition.GetRankInfo(Account.userProfile.xp).league.name));
        Assert.True(Has("NewDesignEvent", "App:AppConfig:Download:Request:App Start"));

        PayPlayAndWatch();
        Assert.True(Has("NewDesignEvent", "Purchase:Request:unlock_pro"));
        Assert.True(Has("NewBusinessEventGooglePlay", "USD", 99, "Pro", "Become a Pro", "Shop"));
        Assert.True(Has("NewDesignEvent", "Purchase:Success:unlock_pro"));
        // The free ride at Plaza sinks 50 coins under "Training".
        Assert.True(Has("NewResourceEvent", GAResourceFlowType.Sink, "CN", 50f, "Training", "Plaza"));
        Assert.True(Has("NewResourceEvent", GAResourceFlowType.Source, "CN", 50f, "Offer", "Free Coins"));

        // A dimension is sent only when it changes.
        int count = Sent.Count;
        // Dimension 1 already holds "Guest" and dimension 4 is taken as "None", so neither counts
        // as a change.
        GameEngineAnalytics.Instance.SetCustomDimension(1, "Guest");
        GameEngineAnalytics.Instance.SetCustomDimension(4, "None");
        Assert.Equal(count, Sent.Count);
        Assert.Empty(errors);
    }

    [Theory]
    [InlineData("disableAnalytics")]
    [InlineData("isDebugBuild")]
    public void J41_Analytics_ProfileSwitchesKeepEveryEventBack(string profileSwitch)
    {
        // Sets the named public bool on the loaded GameProfile asset.
        typeof(GameProfile).GetField(profileSwitch).SetValue(Resources.Load<GameProfile>("GameProfile"), true);
        StartGame();
        PayPlayAndWatch();
        GameEngineAnalytics.Instance.DesignEvent("Test", 1f);
        // Not one event goes out, including a design event sent directly.
        Assert.Empty(Sent);
        // The account's purchase record is still written in a debug build, not when analytics is off.
        Assert.Equal(profileSwitch == "isDebugBuild", PlayFabServerStandIn.playerEvents.Any(e => e.EventName == "player_purchase_succeeded"));
        Assert.Empty(errors);
    }
}
