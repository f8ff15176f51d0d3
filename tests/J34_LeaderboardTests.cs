using System;
using System.Linq;
using PlayFab;
using UnityEngine;
using Xunit;

public class J34_LeaderboardTests : GameTest
{
    PlayFabServerStandIn.Player bob, ann;

    // Bob (Germany) leads the daily tournament before the player and Ann; Ann alone has a weekly score.
    MenuMain StartWithScores()
    {
        MenuMain main = StartGame();
        bob = PlayFabServerStandIn.AddPlayer("Bob");
        bob.CountryCode = "DE";
        // Scores of 900, 500 and 300 give the ranks 1 Bob, 2 player, 3 Ann.
        bob.Statistics["DailyTournament"] = 900;
        ann = PlayFabServerStandIn.AddPlayer("Ann");
        ann.Statistics["DailyTournament"] = 300;
        ann.Statistics["WeeklyTournament"] = 1234567;
        PlayFabServerStandIn.currentPlayer.Statistics["DailyTournament"] = 500;
        // Only a "de" flag exists; Ann has no country, so her row gets no sprite.
        Profile.countryFlags.countryFlags = new[] { new Sprite { name = "de" } };
        return main;
    }

    static LeaderboardEntry[] Rows(MenuLeaderboard menu) { return menu.panelLeaderboard.scrollRect.content.GetComponentsInChildren<LeaderboardEntry>(); }

    static void Wait(MenuLeaderboard menu) { RunUntil(() => !menu.IsSpinnerActive()); }

    [Fact]
    public void J34_Leaderboard_ShowsRowsOwnRowResetTimeAndOpensProfile()
    {
        StartWithScores().menuHeader.OnGameCenterClicked();
        MenuLeaderboard menu = RunUntilOpen<MenuLeaderboard>();
        Wait(menu);
        menu.OnDailyTournamentClicked();
        Wait(menu);

        LeaderboardEntry[] rows = Rows(menu);
        Assert.Equal(new[] { "1 Bob 900", "2 GUEST 500", "3 Ann 300" }, rows.Select(r => r.labelRank.text + " " + r.labelName.text + " " + r.labelCurrency.labelValue.text));
        Assert.Equal("de", rows[0].imageCountry.sprite.name);
        Assert.Null(rows[2].imageCountry.sprite);
        Assert.Equal("Top Player: Bob", menu.labelBestPlayer.text);
        Assert.Equal("#1 will earn 1", menu.labelRank1.text);
        LeaderboardEntry me = menu.panelLeaderboard.playerEntry;
        Assert.Equal("2 GUEST 500", me.labelRank.text + " " + me.labelName.text + " " + me.labelCurrency.labelValue.text);
        // The daily board resets at the next UTC midnight.
        TimeSpan left = DateTime.UtcNow.Date.AddDays(1) - DateTime.UtcNow;
        Assert.StartsWith("Resets in ", menu.labelResetTime.text);
        // Substring(10) skips "Resets in ", which is 10 characters long.
        Assert.InRange((left - TimeSpan.Parse(menu.labelResetTime.text.Substring(10))).TotalSeconds, -2, 2);

        rows[0].OnClicked();
        MenuPlayerProfilePopup popup = RunUntilOpen<MenuPlayerProfilePopup>();
        Assert.Equal(bob.PlayFabId, popup.playerID);
        Assert.Empty(errors);
    }

    [Fact]
    public void J34_Leaderboard_SwitchesBoardsAndFreesHeaderButtonOnLeave()
    {
        MenuMain main = StartWithScores();
        main.menuHeader.OnGameCenterClicked();
        MenuLeaderboard menu = RunUntilOpen<MenuLeaderboard>();
        Wait(menu);
        // A new player's league (Rookie) is shown first; its board is empty, the own row unranked.
        Assert.Equal("LeagueRookie", menu.activeTournament.StatisticName);
        Assert.Empty(Rows(menu));
        Assert.Equal("---", menu.panelLeaderboard.playerEntry.labelRank.text);
        // The header's leaderboard button stays disabled while this menu is open and is freed on
        // leaving.
        Assert.False(main.menuHeader.buttonLeaderboards.interactable);

        menu.OnWeeklyTournamentClicked();
        Wait(menu);
        // Large scores are shown with thousands separators.
        Assert.Equal(new[] { "Ann 1,234,567" }, Rows(menu).Select(r => r.labelName.text + " " + r.labelCurrency.labelValue.text));
        // The player has no weekly score, so his own row stays unranked.
        Assert.Equal("---", menu.panelLeaderboard.playerEntry.labelRank.text);

        menu.OnBackClicked();
        RunUntilOpen<MenuMain>();
        Assert.True(main.menuHeader.buttonLeaderboards.interactable);
        Assert.Empty(errors);
    }

    [Fact]
    public void J34_PanelLeaderboard_CachedEntriesSpareTheServer()
    {
        StartWithScores().menuHeader.OnGameCenterClicked();
        MenuLeaderboard menu = RunUntilOpen<MenuLeaderboard>();
        Wait(menu);
        PanelLeaderboard panel = menu.panelLeaderboard;
        bool done = false;
        // The fourth argument true lets the cached copy answer; false asks the server.
        panel.UpdateLeaderboard(menu, "DailyTournament", null, true, true, () => done = true);
        RunUntil(() => done);
        Assert.Equal(3, Account.GetCachedLeaderboardEntries("DailyTournament").entries.Count);
        // The cached reset time is the next UTC midnight.
        Assert.Equal(DateTime.UtcNow.Date.AddDays(1), Account.GetCachedResetTime("DailyTournament"));

        // Within the title's LeaderboardMaxAge the cached copy answers at once; a fresh request asks the server again.
        int calls = PlayFabServerStandIn.calls.Count;
        // Changed only on the server, so a cached answer still shows Bob on top.
        bob.Statistics["DailyTournament"] = 100;
        panel.UpdateLeaderboard(menu, "DailyTournament", null, true, true, null);
        Assert.Equal(calls, PlayFabServerStandIn.calls.Count);
        Assert.Equal("Bob", panel.topPlayerName);
        done = false;
        panel.UpdateLeaderboard(menu, "DailyTournament", null, false, true, () => done = true);
        RunUntil(() => done);
        // With Bob at 100, the player's 500 leads the fresh board.
        Assert.Equal("GUEST", panel.topPlayerName);
        Assert.Empty(errors);
    }
}
