using System.Linq;
using PlayFab;
using Xunit;

public class J06_ProfileTests : GameTest
{
    [Fact]
    public void J06_OwnProfile_ShowsRankLeagueAndStatsAndSharesTheID()
    {
        MenuMain main = StartGame();
        PlayFabServerStandIn.Player me = PlayFabServerStandIn.currentPlayer;
        // XP 1500 lies in rank 5, which starts at 1150: 1500 - 1150 = 350, with 500 to go to rank
        // 6 at 1650.
        me.Statistics["XP"] = 1500;
        me.Statistics["Wins"] = 2;
        me.Statistics["Loses"] = 1;
        me.Statistics["WonEvents"] = 4;
        main.menuHeader.OnPlayerProfileClicked();
        PanelProfile panel = RunUntilOpen<MenuPlayerProfile>().panelProfile;
        RunUntil(() => panel.labelXP.text == "350 / 500");
        Assert.Equal("ID: " + me.PlayFabId, panel.labelPlayerAccountID.text);
        Assert.Equal("5", panel.rankStatus.labelRank.text);
        Assert.Equal("League: Skilled", panel.labelLeague.text);
        // 2 wins of 2 + 1 games is 66.7%, shown as 66.
        Assert.Equal("2 of 3 (66%)", panel.labelWonGames.text);
        Assert.Equal("4", panel.labelWonEvents.text);
        // Coins are not set here: 500 is the balance the game starts with.
        Assert.Equal("500", panel.labelCoins.text);

        panel.OnShareClicked();
        // The share's first value is the player's PlayFab ID.
        Assert.Equal(me.PlayFabId, Prime31.EtceteraAndroid.RecordedShares.Single()[0]);
        Assert.Empty(errors);
    }

    // The title's XP steps 100, 150, 200, ... 6000 make 20 ranks (thresholds 0, 100, 250, ... 33700); two ranks a league.
    [Theory]
    [InlineData(0, 0, 0, 100, "Rookie")]
    [InlineData(1649, 5, 499, 500, "Skilled")]
    [InlineData(1650, 6, 0, 650, "Intermediate")]
    [InlineData(40000, 19, 6300, 0, "Expert")]
    public void J06_RankInfo_FromXP(int xp, int rank, int relative, int next, string league)
    {
        StartGame();
        // 40000 is past the last threshold 33700: rank 19 keeps 40000 - 33700 = 6300, and next is
        // 0.
        RankInfo info = Profile.rankDefinition.GetRankInfo(xp);
        Assert.Equal(rank, info.rank);
        Assert.Equal(relative, info.xpRelativeToRank);
        Assert.Equal(next, info.xpRequiredForNextRank);
        // At the last rank nothing is required, so the percent is 1.0 rather than a division by
        // zero.
        Assert.Equal(next == 0 ? 1.0 : (double)relative / next, info.xpRequiredForNextRankPercent);
        Assert.Equal(league, info.league.name);
    }
}
