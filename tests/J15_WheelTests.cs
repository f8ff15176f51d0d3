// The wheel of fortune (MenuWheelFortune, WheelOfFortune, PlayerAccount.Spin*) on the PlayFab, billing and ad stand-ins.
using System;
using System.Linq;
using Newtonsoft.Json;
using PlayFab;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class J15_WheelTests : GameTest
{
    // The server's "Spins" as PlayerAccount.SpinGotConfiguration reads them: 12 pies, every third one cash.
    static object Spins(bool free, bool premium, int target = 4, bool video = false)
    {
        // Pie i pays (i + 1) * 10, or * 100 on the premium wheel, in cash when i % 3 == 2: pie 4
        // is 50 coins, pie 5 is 60 cash, premium pie 3 is 400 coins.
        Func<bool, bool, object> conf = (p, can) => new { Target = target, Premium = p, CanSpin = can, VideoSpinAvailable = video,
            Pies = Enumerable.Range(0, 12).Select(i => new { Type = i % 3 == 2 ? "CA" : "CN", Value = (i + 1) * (p ? 100 : 10) }) };
        return new { Spins = new { Free = conf(false, free), Premium = conf(true, premium) } };
    }

    // Starts the game with that UpdateSpins answer (and no notification to pop up after the wheel), waits for it, and
    // opens the wheel from the header.
    MenuWheelFortune OpenWheel(Func<object, object> updateSpins)
    {
        PlayFabServerStandIn.SetCloudScriptAnswer("UpdateSpins", updateSpins);
        PlayFabServerStandIn.titleData.Remove("Notifications");
        MenuMain main = StartGame();
        // With no answer the pies stay empty, so this wait would never end.
        if (updateSpins != null) RunUntil(() => Account.spinConfigurations.Free.Pies.Count > 0);
        main.menuHeader.OnWheelClicked();
        return RunUntilOpen<MenuWheelFortune>();
    }

    static string[] Calls(string function)
    {
        // Arguments are compared as JSON text, so member order counts.
        return PlayFabServerStandIn.cloudScriptCalls.Where(c => c.FunctionName == function).Select(c => JsonConvert.SerializeObject(c.Args)).ToArray();
    }

    [Theory, InlineData(4, "CN", 50), InlineData(5, "CA", 60)]
    public void J15_SpinWheel_PaysThePrizeUnderThePointer(int target, string currency, int prize)
    {
        WheelOfFortune wheel = OpenWheel(a => Spins(true, false, target)).wheelOfFurtune;
        Assert.Equal("FREE SPIN", wheel.labelHeader.text);
        Assert.Equal(prize.ToString("N0"), wheel.wheelPies[target].labelValue.text);

        wheel.PushClicked();
        Assert.False(wheel.buttonSpin.interactable);
        wheel.PushClicked(); // ignored while the wheel turns
        RunUntil(() => Manager.CurrentMenu is MenuRewardPopup, 1200);
        // The pie whose knob is nearest the pointer must be the server's target.
        Assert.Same(wheel.wheelPies[target], wheel.wheelPies.OrderBy(p => Vector3.Distance(wheel.stick.transform.position, p.imageKnob.transform.position)).First());
        var node = Manager.menuRewardPopup.listContent.GetComponentInChildren<GameEngineRewardPopupNodeCurrency>(true);
        Assert.Equal(currency + prize, node.currency + node.amount);
        RunUntil(() => wheel.menuWheel.buttonBack.interactable);
        // Coins carries the prize only for a coin pie and Cash only for a cash pie; the other is
        // 0.
        Assert.Equal(new[] { "{\"Reward\":true,\"Premium\":false,\"Coins\":" + (currency == "CN" ? prize : 0) + ",\"Cash\":" + (currency == "CA" ? prize : 0) + "}" }, Calls("RewardSpin"));
        Assert.Empty(errors);
    }

    [Fact]
    public void J15_PremiumSpin_OnlyAfterAPaidPurchase()
    {
        // Premium CanSpin is read from the player's "SP" balance at each UpdateSpins call, so it
        // turns on only once the player holds SP.
        WheelOfFortune wheel = OpenWheel(a => Spins(false, PlayFabServerStandIn.currentPlayer.Currency["SP"] > 0, 3)).wheelOfFurtune;
        Assert.Equal("GET A PREMIUM SPIN", wheel.labelHeader.text);
        wheel.PushClicked(); // the billing stand-in answers unpaid
        EngineHost.RunFor(1f);
        // The unpaid purchase leaves the wheel waiting for a purchase, with no spinner.
        Assert.True(wheel.purchasePremiumSpin);
        Assert.False(wheel.menuWheel.IsSpinnerActive());

        BillingStandIn.SetPays(true);
        wheel.PushClicked();
        RunUntil(() => wheel.labelHeader.text == "PREMIUM SPIN");
        wheel.PushClicked();
        RunUntil(() => Manager.CurrentMenu is MenuRewardPopup, 1200);
        RunUntil(() => Calls("RewardSpin").Length == 1);
        Assert.Equal("{\"Reward\":true,\"Premium\":true,\"Coins\":400,\"Cash\":0}", Calls("RewardSpin")[0]);
        Assert.Empty(errors);
    }

    [Theory, InlineData(false), InlineData(true)]
    public void J15_LeavingWithASpin_ForfeitsIt(bool premium)
    {
        MenuWheelFortune menu = OpenWheel(a => Spins(!premium, premium));
        menu.OnBackClicked();
        // Only a free spin asks before it is lost; a premium one leaves at once and reports
        // nothing.
        if (!premium)
        {
            Dialog dialog = RunUntilOpen<Dialog>();
            Assert.Equal("LOSE YOUR SPIN", dialog.labelHeader.text);
            dialog.OnLeftButtonClicked();
        }
        RunUntilOpen<MenuMain>();
        Assert.True(menu.wheelOfFurtune.spinConfiguration.cancelled);
        Assert.Equal(premium ? new string[0] : new[] { "{\"Reward\":false,\"Premium\":false}" }, Calls("RewardSpin"));
        Assert.Empty(errors);
    }

    // After a free spin, leaving offers a video for one more spin: only where a rewarded video exists (debug builds).
    [Theory, InlineData(false), InlineData(true)]
    public void J15_ExtraSpinByVideo_OnlyWithARewardedVideo(bool debugBuild)
    {
        // The reward answer offers a video spin with no spin left; watching it answers a free spin
        // on pie 7.
        PlayFabServerStandIn.SetCloudScriptAnswer("RewardSpin", a => Spins(false, false, 4, true));
        PlayFabServerStandIn.SetCloudScriptAnswer("UpdateSpinsVideoWatched", a => Spins(true, false, 7));
        MenuWheelFortune menu = OpenWheel(a => Spins(true, false));
        menu.wheelOfFurtune.PushClicked();
        RunUntil(() => Manager.CurrentMenu is MenuRewardPopup && menu.buttonBack.interactable, 1200);
        Manager.menuRewardPopup.OnActionClicked();
        RunUntilOpen<MenuWheelFortune>();
        // Set after the spin, before leaving, where the video offer is decided; Dispose clears it
        // again.
        Environment.SetEnvironmentVariable("UNITY_DEBUG_BUILD", debugBuild ? "1" : null);
        menu.OnBackClicked();
        if (debugBuild)
        {
            RunUntilOpen<Dialog>().OnRightButtonClicked();
            EngineHost.RunFrame();
            Find<GameEngineRewardedCanvas>().OnClickComplete();
            RunUntil(() => menu.wheelOfFurtune.labelHeader.text == "FREE SPIN");
            Assert.Same(menu, Manager.CurrentMenu);
        }
        else
            RunUntilOpen<MenuMain>();
        Assert.Equal(debugBuild ? 1 : 0, Calls("UpdateSpinsVideoWatched").Length);
        Assert.Empty(errors);
    }

    [Fact]
    public void J15_NoSpinConfiguration_WheelCannotBePushed()
    {
        Assert.False(OpenWheel(null).wheelOfFurtune.buttonSpin.interactable);
        Assert.Empty(errors);
    }

    public override void Dispose()
    {
        // Environment variables are process-wide: clearing it keeps the build flag out of the next
        // test.
        Environment.SetEnvironmentVariable("UNITY_DEBUG_BUILD", null);
        base.Dispose();
    }
}
