using System.Linq;
using PlayFab;
using UnityEngine;
using Xunit;

public class J35_HistoryTests : GameTest
{
    // The online menu with the title's event selected (the welcome panel passed), its history view opened.
    MenuOnlineChallenges OpenHistory()
    {
        // The third game-mode button opens the online menu that the next line waits for.
        RunUntilOpen<MenuGameMode>().menuButtonGameModes[2].OnClicked();
        MenuOnlineChallenges online = RunUntilOpen<MenuOnlineChallenges>();
        // The waits let the welcome panel and then the event page load; without them Next and the
        // event check would act too early.
        EngineHost.RunFor(3f);
        online.OnNextClicked();
        EngineHost.RunFor(3f);
        Assert.Equal("event_park", online.selectedEventConfiguration.eventDefinition.eventID);
        online.OnHistoryClicked();
        // The history loads behind a spinner, so rows are only read once it is gone.
        RunUntil(() => !online.IsSpinnerActive());
        return online;
    }

    [Fact]
    public void J35_History_ListsTheEventsGamesAndOpensTheOpponentsProfile()
    {
        MenuMain main = StartGame();
        PlayFabServerStandIn.Player bob = PlayFabServerStandIn.AddPlayer("Bob");
        // The server keeps the player's last games of an event in the read-only data "History_<event>".
        PlayFabServerStandIn.currentPlayer.ReadOnlyData["History_event_park"] = "{\"Games\":[" +
            "{\"Name\":\"Bob\",\"ID\":\"" + bob.PlayFabId + "\",\"Result\":2,\"Score\":30,\"ScoreOp\":10}," +
            "{\"Name\":\"Ann\",\"ID\":\"a\",\"Result\":1,\"Score\":5,\"ScoreOp\":5},{\"Name\":\"Cid\",\"ID\":\"c\",\"Result\":0,\"Score\":1,\"ScoreOp\":7}]}";
        main.OnPlayClicked();
        MenuOnlineChallenges online = OpenHistory();

        HistoryEntry[] rows = online.scrollRectHistory.content.GetComponentsInChildren<HistoryEntry>();
        // Rows keep the data's order; Result 2, 1 and 0 show as WIN, DRAW and LOSE, and the score
        // reads "Score : ScoreOp".
        Assert.Equal(new[] { "Bob WIN 30 : 10", "Ann DRAW 5 : 5", "Cid LOSE 1 : 7" }, rows.Select(r => r.labelName.text + " " + r.textResult.text + " " + r.labelScore.text));
        // The empty-history message stays hidden while there are rows.
        Assert.False(online.textHistory.gameObject.activeSelf);

        rows[0].buttonViewProfile.onClick.Invoke();
        MenuPlayerProfilePopup popup = RunUntilOpen<MenuPlayerProfilePopup>();
        // The popup opens for the ID stored in the row, not for its name.
        Assert.Equal(bob.PlayFabId, popup.playerID);
        RunUntil(() => popup.panelProfile.labelUserName.text == "Bob");
        Assert.Empty(errors);
    }

    [Fact]
    public void J35_History_WithoutGamesSaysSo()
    {
        StartGame().OnPlayClicked();
        MenuOnlineChallenges online = OpenHistory();
        Assert.Empty(online.scrollRectHistory.content.GetComponentsInChildren<HistoryEntry>());
        Assert.True(online.textHistory.gameObject.activeSelf);
        Assert.Equal("NO RECENT GAMES FOR THIS EVENT", online.textHistory.text);
        Assert.Empty(errors);
    }
}
