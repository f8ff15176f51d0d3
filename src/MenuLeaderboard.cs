/*
 * Shows a tournament leaderboard and lets the player switch between daily, weekly and league
 * tournaments. OnMenuOpen picks the starting tournament and starts a half-second timer that calls
 * UpdateTime. Rebuild highlights the selected tab, fills in the prize labels and asks
 * panelLeaderboard to load the standings. When the load finishes, its callback stores the next
 * reset time that UpdateTime counts down to and links controller navigation to the first row.
 * OnMenuClose stops the timer and re-enables the header's leaderboard button.
 */
using System;
using UnityEngine.SceneManagement;
using UnityEngine.UI                  ;
using UnityEngine                     ;
using PlayFab                         ;
using PlayFab.ClientModels            ;

public class MenuLeaderboard : Menu 
{
	public PanelLeaderboard      panelLeaderboard           ;

    public Sprite buttonTournamentBackgroundActive;
    public Sprite buttonTournamentBackgroundInActive;

    public Text labelYourLeagueHeader;

    /// <summary>
    /// Holds the tournament set from title data. The tab handlers choose from it by reference.
    /// </summary>
    public PlayerAccountTitleDataTournamentsConfiguration tournaments;
    /// <summary>
    /// The tournament currently shown. Rebuild compares it by reference with the daily and weekly
    /// entries in tournaments.
    /// </summary>
    public PlayerAccountTitleDataTournamentConfiguration activeTournament;
    public Button buttonTournamentDaily;
    public Button buttonTournamentWeekly;
    public Button buttonTournamentLeague;

	public Button                buttonBack                  ;

    public MenuPlayerProfilePopup menuProfilePopup;

    public Text labelRank1;
    public Text labelRank2;
    public Text labelRank3;
    public Text labelResetTime;
    public Text labelBestPlayer;

    public Image imageYourLeague;

    /// <summary>
    /// Null until panelLeaderboard reports a reset time, and reset to null at the start of every
    /// Rebuild.
    /// </summary>
    public System.Nullable<System.DateTime> nextReset;

	public override void Awake()
	{
		base.Awake();
	}
		
	public override void OnMenuOpened()
	{
		base.OnMenuOpened();
	}
	

	public override void OnMenuOpen()
	{
		base.OnMenuOpen();

        labelBestPlayer.text = string.Empty;
        labelRank1.text = string.Empty;
        labelRank2.text = string.Empty;
        labelRank3.text = string.Empty;
        labelResetTime.text = string.Empty;

        // Disables the header's leaderboard button while this menu is open. OnMenuClose enables it
        // again.
        menuHeader.buttonLeaderboards.interactable = false;

        this.tournaments = GameEngineSingleton<PlayerAccount>.Instance.titleData.Tournaments;

        // The player's league tournament is the default. When GetTournamentForLeague returns null,
        // the daily tournament is used instead.
        this.activeTournament = GameEngineSingleton<GameProfile>.Instance.rankDefinition.GetTournamentForLeague();
        if (this.activeTournament == null)
        {
            this.activeTournament = this.tournaments.DailyTournament;
        }

        this.Rebuild();

        // Starts the countdown ticking every 0.5 s. OnMenuClose cancels it by the same method
        // name, so the two strings must match.
        InvokeRepeating("UpdateTime", 0.5F, 0.5F);

        // Looks up the league for the player's current xp and shows its name and badge, whichever
        // tab is active.
        RankInfo rankInfo = GameEngineSingleton<GameProfile>.Instance.rankDefinition.GetRankInfo(GameEngineSingleton<PlayerAccount>.Instance.userProfile.xp);

        this.labelYourLeagueHeader.text = "YOUR LEAGUE TOURNAMENT\n" + rankInfo.league.name;
        this.imageYourLeague.sprite = rankInfo.league.sprite;
    }

    public virtual void Rebuild()
    {
        this.nextReset = null;

        this.labelResetTime.text = string.Empty;
        
        // Any tournament that is neither the weekly nor the daily one is treated as the league
        // tab.
        if (this.activeTournament == this.tournaments.WeeklyTournament)
        {
            this.buttonTournamentDaily.GetComponent<Image>().sprite = this.buttonTournamentBackgroundInActive;
            this.buttonTournamentLeague.GetComponent<Image>().sprite = this.buttonTournamentBackgroundInActive;
            this.buttonTournamentWeekly.GetComponent<Image>().sprite = this.buttonTournamentBackgroundActive;
        }
        else if (this.activeTournament == this.tournaments.DailyTournament)
        {
            this.buttonTournamentDaily.GetComponent<Image>().sprite = this.buttonTournamentBackgroundActive;
            this.buttonTournamentWeekly.GetComponent<Image>().sprite = this.buttonTournamentBackgroundInActive;
            this.buttonTournamentLeague.GetComponent<Image>().sprite = this.buttonTournamentBackgroundInActive;
        }
        else
        {
            this.buttonTournamentLeague.GetComponent<Image>().sprite = this.buttonTournamentBackgroundActive;
            this.buttonTournamentWeekly.GetComponent<Image>().sprite = this.buttonTournamentBackgroundInActive;
            this.buttonTournamentDaily.GetComponent<Image>().sprite = this.buttonTournamentBackgroundInActive;
        }

        // Down links are cleared while loading and set again only when the callback finds at least
        // one row.
        this.buttonBack.GetComponent<GameEngineFocusable>().SetNavigationDown(null);
        
        this.buttonTournamentDaily.GetComponent<GameEngineFocusable>().SetNavigationDown(null);
        this.buttonTournamentWeekly.GetComponent<GameEngineFocusable>().SetNavigationDown(null);
        this.buttonTournamentLeague.GetComponent<GameEngineFocusable>().SetNavigationDown(null);

        this.labelRank1.gameObject.SetActive(false);
        this.labelRank2.gameObject.SetActive(false);
        this.labelRank3.gameObject.SetActive(false);
        
        // Display rank prices
        if (this.activeTournament.Ranks != null && this.activeTournament.Ranks.Length >= 3)
        {
            this.labelRank1.text = "#1 will earn " + this.activeTournament.Ranks[0];
            this.labelRank2.text = "#2 will earn " + this.activeTournament.Ranks[1];
            this.labelRank3.text = "#3 will earn " + this.activeTournament.Ranks[2];

            this.labelRank1.gameObject.SetActive(true);
            this.labelRank2.gameObject.SetActive(true);
            this.labelRank3.gameObject.SetActive(true);
        }

        this.labelBestPlayer.text = string.Empty;

        this.UpdateTime();

        ShowSpinner();
        // Standings are loaded by the active tournament's StatisticName. The callback copies
        // nextReset from the panel so the countdown can start.
        this.panelLeaderboard.UpdateLeaderboard(this, this.activeTournament.StatisticName, null, false, true, () =>
        {
            HideSpinner();

            this.nextReset = this.panelLeaderboard.nextReset;

            if (!string.IsNullOrEmpty(this.panelLeaderboard.topPlayerName))
            {
                this.labelBestPlayer.text = "Top Player: " + this.panelLeaderboard.topPlayerName;
            }
            else
            {
                this.labelBestPlayer.text = string.Empty;
            }

            // An empty leaderboard leaves the down links null, so focus cannot move into the list.
            if (this.panelLeaderboard.scrollRect.content.childCount > 0)
            {
                Selectable firstEntry = this.panelLeaderboard.scrollRect.content.GetChild(0).GetComponent<Selectable>();

                this.buttonBack.GetComponent<GameEngineFocusable>().SetNavigationDown(firstEntry);
                this.buttonTournamentWeekly.GetComponent<GameEngineFocusable>().SetNavigationDown(firstEntry);
                this.buttonTournamentDaily.GetComponent<GameEngineFocusable>().SetNavigationDown(firstEntry);
                this.buttonTournamentLeague.GetComponent<GameEngineFocusable>().SetNavigationDown(firstEntry);

                // The first row goes up to Back rather than to a tournament tab.
                this.panelLeaderboard.scrollRect.content.GetChild(0).GetComponent<GameEngineFocusable>().SetNavigationUp(this.buttonBack);
            }

            this.UpdateTime();
        });
    }

    public override void OnMenuClose()
	{
		base.OnMenuClose();

        // Without this cancel the repeating UpdateTime call would keep running after the menu
        // closes.
        this.CancelInvoke("UpdateTime");
        menuHeader.buttonLeaderboards.interactable = true;
    }

    // Update is called once per frame
    public override void Update()
    {
        
    }

    public void UpdateTime()
    {
        // Returns early until a load has set nextReset, so the timer runs from OnMenuOpen without
        // writing any text.
        if (this.nextReset.HasValue == false || this.activeTournament == null)
        {
            return;
        }
        
		TimeSpan timeLeft = this.nextReset.Value.Subtract(DateTime.UtcNow);
        // A reset time in the past is clamped to zero instead of producing a negative countdown.
        if (timeLeft < TimeSpan.Zero)
        {
            timeLeft = TimeSpan.Zero;
        }

        // Below one day the text is hh:mm:ss; for example 1 day 3 h 5 min 9 s left shows "Resets
        // in 1 days and 03:05:09". A reset time already past shows 00:00:00.
        if (timeLeft.Days == 0 )
        {           
            this.labelResetTime.text = "Resets in " + timeLeft.Hours.ToString("D2") + ":" + timeLeft.Minutes.ToString("D2") + ":" + timeLeft.Seconds.ToString("D2") + "";
        }
        else
        {
            this.labelResetTime.text = "Resets in " + timeLeft.Days.ToString("D1") + " days and " + timeLeft.Hours.ToString("D2") + ":" + timeLeft.Minutes.ToString("D2") + ":" + timeLeft.Seconds.ToString("D2") + "";
        }
    }

	public void OnBackClicked() 
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(true);
		this.menuManager.BackMenu();
    }

    public void OnWeeklyTournamentClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click(true);

        // Switching tabs rebuilds at once, which clears the reset time and the top-player label
        // until the new standings arrive.
        this.activeTournament = this.tournaments.WeeklyTournament;
        this.Rebuild();
    }

    public void OnDailyTournamentClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click(true);

        this.activeTournament = this.tournaments.DailyTournament;
        this.Rebuild();
    }

    public void OnLeagueTournamentClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click(true);

        PlayerAccountTitleDataTournamentConfiguration leagueTournament = GameEngineSingleton<GameProfile>.Instance.rankDefinition.GetTournamentForLeague();
        // When the player has no league tournament, the click changes nothing and the current tab
        // stays selected.
        if (leagueTournament != null)
        {
            this.activeTournament = leagueTournament;
            this.Rebuild();
        }
    }
}
