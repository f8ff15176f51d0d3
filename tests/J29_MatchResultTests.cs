using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab;
using UnityEngine;
using Xunit;

public class J29_MatchResultTests : MatchTest
{
    /// <summary>
    /// Reads an integer argument of a cloud script call; Convert.ToInt32 lets a boxed long or
    /// double compare as int. A missing key throws KeyNotFoundException.
    /// </summary>
    static int Arg(object args, string key) { return Convert.ToInt32(((Dictionary<string, object>)args)[key]); }

    // The server books what the client reports: the pot's coins and the XP (and a doubling of the won coins).
    static void ServerBooksResults()
    {
        // Adds the coins to CN and the XP to the XP statistic (0 if it has none yet). Returns the
        // new totals in the VirtualCurrency and Statistics shape the client reads back. CN must
        // already exist, or the indexer throws.
        Func<int, int, Dictionary<string, object>> book = (coins, xp) =>
        {
            PlayFabServerStandIn.Player p = PlayFabServerStandIn.currentPlayer;
            p.Currency["CN"] += coins;
            p.Statistics["XP"] = (p.Statistics.ContainsKey("XP") ? p.Statistics["XP"] : 0) + xp;
            return new Dictionary<string, object> { { "VirtualCurrency", new Dictionary<string, int> { { "CN", p.Currency["CN"] } } },
                { "Statistics", new Dictionary<string, int> { { "XP", p.Statistics["XP"] } } } };
        };
        PlayFabServerStandIn.SetCloudScriptAnswer("FinishedEvent", a => book(Arg(a, "Pot"), Arg(a, "XP")));
        // Doubling books the pot once more and adds no XP.
        PlayFabServerStandIn.SetCloudScriptAnswer("DoubleWonCoins", a => book(Arg(a, "Pot"), 0));
    }

    // Runs the coins' count-up (it starts a moment after the menu opens or the video ends).
    static void CountUp(MenuMatchResult result)
    {
        // Waits for the count-up to start first; otherwise the second wait could pass at once,
        // before the count-up had begun.
        RunUntil(() => result.countdownEnabled);
        RunUntil(() => !result.countdownEnabled);
    }

    [Fact]
    public void J29_MatchResult_BooksTheWinCountsThePotRanksUpAndAddsTheFriend()
    {
        rivalId = PlayFabServerStandIn.AddPlayer("Rival").PlayFabId;
        ServerBooksResults();
        StartGame();
        // 90 XP plus this match's 30 moves the player from rank 0 to rank 1, which is what
        // RankedUp asserts.
        PlayFabServerStandIn.currentPlayer.Statistics["XP"] = 90;
        Account.UpdateAccountData(null, null);
        // The client must hold the 90 XP before the match, or LastRank would be read from a stale
        // profile.
        RunUntil(() => Account.userProfile.xp == 90);

        MenuMatchResult result = WinByGiveUp();
        CountUp(result);
        Dictionary<string, object> args = (Dictionary<string, object>)PlayFabServerStandIn.cloudScriptCalls.Last(c => c.FunctionName == "FinishedEvent").Args;
        Assert.Equal(2, args["Result"]);
        Assert.Equal(90, args["Pot"]);
        Assert.Equal(30, args["XP"]);
        Assert.Equal(0, args["LastRank"]);
        Assert.Equal(1, args["Rank"]);
        Assert.Equal(true, args["RankedUp"]);
        Assert.Equal(rivalId, args["OpponentID"]);
        Assert.Equal("90", result.previewOwn.labelCoins.text);
        // After the count-up the pot has moved to the own coins label, so the pot label shows 0.
        Assert.Equal("0", result.labelTotalPot.text);
        Assert.Equal(540, Account.userProfile.coins);
        Assert.Equal(1, Account.userProfile.rank);

        Click(result.previewOther.buttonAddFriend);
        RunUntil(() => result.previewOther.labelAddFriend.text == "NOW FRIENDS");
        Assert.Contains(rivalId, PlayFabServerStandIn.currentPlayer.Friends);
        Assert.NotNull(Net.GetChatFriend(rivalId));
        Assert.Empty(errors);
    }

    // Either side may ask first; the rematch starts once both asked, in the room named after the match's.
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void J29_Rematch_StartsWhenBothAsk(bool localFirst)
    {
        MenuMatchResult result = WinByGiveUp();
        // Read right after the win; the rematch must open in this same room.
        string room = Net.revengeRoomName;
        RunUntil(() => result.buttonRevenge.gameObject.activeSelf);
        if (localFirst)
        {
            result.OnRevengeClicked();
            Assert.Contains(PhotonStandIn.SentPrivateMessages, m => m.target == rivalId && (string)m.message == Defs.kRevengeRequestYes);
            // One side asking alone does not start the rematch.
            Assert.False(Net.isRevenge);
        }
        PhotonStandIn.SendPrivateMessageFromRemote(rivalId, Defs.kRevengeRequestYes);
        if (!localFirst)
        {
            // The rival's request shows in his speech bubble before the local player answers.
            RunUntil(() => result.speechBubbleOtherText.text == Defs.kRevengeYes);
            result.OnRevengeClicked();
        }
        MenuMatch match = RunUntilOpen<MenuMatch>();
        Assert.Equal("REVENGE", match.labelHeaderSmall.text);
        RunUntil(() => PhotonNetwork.inRoom);
        Assert.Equal(room, PhotonNetwork.room.Name);
    }

    [Fact]
    public void J29_DoubleCoins_AfterAVideoPaysThePotAgain()
    {
        // Cleared in finally so the setting does not carry over into other tests in the same
        // process.
        Environment.SetEnvironmentVariable("UNITY_DEBUG_BUILD", "1");
        try
        {
            ServerBooksResults();
            MenuMatchResult result = WinByGiveUp();
            RunUntil(() => result.buttonDoubleCoins.gameObject.activeSelf);
            result.OnDoubleCoinsClicked();
            // Completes the rewarded video as if it had been watched to the end.
            UnityEngine.Object.FindObjectOfType<GameEngineRewardedCanvas>().OnClickComplete();
            CountUp(result);
            Assert.Equal(90, Arg(PlayFabServerStandIn.cloudScriptCalls.Last(c => c.FunctionName == "DoubleWonCoins").Args, "Pot"));
            // 90 won plus 90 paid again is 180; the coins go from 540 after the first booking to
            // 630.
            Assert.Equal("180", result.previewOwn.labelCoins.text);
            Assert.Equal(630, Account.userProfile.coins);
            // The doubling is offered only once.
            Assert.False(result.buttonDoubleCoins.gameObject.activeSelf);
        }
        finally { Environment.SetEnvironmentVariable("UNITY_DEBUG_BUILD", null); }
    }

    // A player within the title's board-testing ranks is offered a test board that he doesn't own; the server confirms
    // the offer, and a video later the board is granted for a test.
    [Fact]
    public void J29_TestBoardOffer_AVideoGrantsTheBoardTheServerConfirmed()
    {
        Environment.SetEnvironmentVariable("UNITY_DEBUG_BUILD", "1");
        try
        {
            // The server confirms the offer by echoing back the board the client proposed.
            PlayFabServerStandIn.SetCloudScriptAnswer("FinishedEventEvaluate", a => new Dictionary<string, object> { { "TestBoard", ((Dictionary<string, object>)a)["TestBoard"] } });
            StartGame();
            PlayFabServerStandIn.currentPlayer.Statistics["XP"] = 300;
            Account.UpdateAccountData(null, null);
            RunUntil(() => Account.userProfile.xp == 300);

            WinByGiveUp();
            // The offer opens only after the result screen's own sequence, so this wait gets a
            // limit of its own.
            RunUntil(() => Manager.CurrentMenu is Dialog && Manager.CurrentMenu.IsOpen, 900);
            Dialog offer = (Dialog)Manager.CurrentMenu;
            Assert.Equal("FREE SKATEBOARD TEST", offer.labelHeader.text);
            offer.OnRightButtonClicked();
            UnityEngine.Object.FindObjectOfType<GameEngineRewardedCanvas>().OnClickComplete();
            RunUntilOpen<MenuRewardPopup>();
            Assert.Equal("CONGRATULATIONS!", Manager.menuRewardPopup.labelTitle.text);
            Assert.Equal("board_pro_test", ((Dictionary<string, object>)PlayFabServerStandIn.cloudScriptCalls.Last(c => c.FunctionName == "GrantTestBoard").Args)["BoardID"]);
            Assert.Empty(errors);
        }
        finally { Environment.SetEnvironmentVariable("UNITY_DEBUG_BUILD", null); }
    }
}
