/*
 * Shows the result screen after an online match: it counts the pot into the winner's coin label,
 * or into both labels on a draw, while passing the result to PlayerAccount.FinishedEvent and then
 * checking whether a rematch can be paid for. OnMenuOpen resets the per-visit flags and, if the
 * result is not yet handled, starts FinishEvent and schedules EnableCountdown. Update then
 * advances the count each frame. Once nothing blocks the screen, Update shows the back, revenge
 * and double-coins buttons and the test-board offer, as CanShowBackButton allows. A rematch needs
 * both players to send the yes request over private chat, and TryStartRevenge opens the match menu
 * only once. A leave or rematch start asked for during a funds check or a notification is kept in
 * cachedBackMenu or cachedStartRevenge and replayed from PostFundableCheck or OnMenuPopped.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using PlayFab;
using DialogTextAndImage = Dialog; // DialogTextAndImage was joined into Dialog

public class MenuMatchResult : Menu {

	public MenuOnlineChallenges menuOnlineChallenges;
	public MenuGameMode menuGameModeSelect;
	public MenuMatch menuMatch;
	public MenuMain menuMain;
	public Button buttonBack;
	/// <summary>
	/// True while PlayerAccount.FinishedEvent is pending; it blocks navigation, the back button,
	/// the countdown spinner logic and autoplay clicks.
	/// </summary>
	private bool finishingEvent;

	public Text labelTotalPot;
	public PlayerMatchPreviewNode previewOwn;
	public PlayerMatchPreviewNode previewOther;

	/// <summary>
	/// Coins still shown in the pot; Update drains it at deductPot per second and clamps it at
	/// zero, which ends the count.
	/// </summary>
	public float potLeft;
	/// <summary>
	/// Coins counted up so far in the current animation, capped at Prize, or at Fee on a draw.
	/// </summary>
	public float coins;
	/// <summary>
	/// Set to 0 when a count starts and to -1 when it ends.
	/// </summary>
	public float timeCountdown;

	public Image speechBubbleOther;
	public Text speechBubbleOtherText;

	public GameEngineItemDefinition itemCoinDoubler;

	public Image imageVS;
	public Image speechBubbleOwn;
	public Text speechBubbleOwnText;
	DialogTextAndImage testBoardDialog;
	public DialogTextAndImage prefabDialog;
	SkateboardDefinition offeredTestBoard;

	public AudioClip clipTestBoard;

	bool isDoublingCoins;
	/// <summary>
	/// Set when a count-up ends and not cleared in OnMenuOpen, so on later visits
	/// CanShowBackButton(true) passes the coin-animation check at once.
	/// </summary>
	bool firstCoinAnimationFinished;
	/// <summary>
	/// Seconds since the count ended; CanShowBackButton(true) can require more than 0.75 of them.
	/// </summary>
	float timeSinceCoinAnimation;
	private bool usedDoubleCoinsButton;

	public AudioClip audioMessage;

	private bool revengeStarted;
	/// <summary>
	/// Amount drained from the pot per second, a third of the starting pot, so a full count takes
	/// about three seconds.
	/// </summary>
	public float deductPot;
	public float increaseCoins;
	private bool finishedCoinAnimation;
	private bool checkingFunds;
	private bool opponentIsFriend;
	private bool doRefund;
	private bool canShowTestBoard;
	private bool handlingTestBoard;

	/// <summary>
	/// Profile balance taken before the count; the header label shows this base plus the coins
	/// counted so far.
	/// </summary>
	public int initialCoins;
	public int wonCoins;

	public AudioClip audioCoin;

	public bool countdownEnabled;
	public Button buttonRevenge;
	public Button buttonDoubleCoins;
	private bool opponentRequestedRevenge;
	/// <summary>
	/// Countdown for an ordinary chat message from the opponent; at zero or below the bubble is
	/// hidden.
	/// </summary>
	private float timeBeforeHideOpponentMessage;
	private bool requestedRevenge;
	private bool revengeAffordable;
	public CoinMover coinMoverOther;
	public CoinMover coinMoverOwn;
	public int lastRank;
	/// <summary>
	/// Set when the opponent sends the revenge refusal; TryStartRevenge will not start while it is
	/// set.
	/// </summary>
	private bool opponentLeftResult;
	/// <summary>
	/// A revenge start deferred because a funds check was running or a notification was shown.
	/// </summary>
	private bool cachedStartRevenge;
	/// <summary>
	/// A menu to open once a pending notification closes or a funds check ends.
	/// </summary>
	private Menu cachedBackMenu;
	/// <summary>
	/// True when a coin-doubler item is active on a win whose event reason is Idle or Simulate; the
	/// header then adds twice the counted coins.
	/// </summary>
	private bool coinDoubler;

	public override void Awake ()
	{
		base.Awake ();
		// Both bubbles start hidden so no text from an earlier match is visible.
		HideAllSpeechBubbles();
	}

	void HideAllSpeechBubbles ()
	{
		ShowSpeechBubble(true, false);
		ShowSpeechBubble(false, false);
	}

	public void ResetCoinMovers ()
	{
		coinMoverOther.Reset();
		coinMoverOwn.Reset();
	}

	bool CanShowBackButton (bool checkFirstFinishedCoinAnimationDone = false)
	{
		// Every blocking state must be clear: a notification, test-board handling or its open
		// dialog, a running count, coin doubling, event finishing and a funds check.
		bool hasNoDialog = !NotificationIsShown() && !handlingTestBoard && !countdownEnabled && !isDoublingCoins && !finishingEvent && !checkingFunds && !(testBoardDialog != null && testBoardDialog.IsOpen);
		// With the flag, the coin animation must also be over: a finished first count passes,
		// otherwise the count must be finished with more than 0.75 s elapsed, or this must be a
		// refund, which has no count.
		if (hasNoDialog && checkFirstFinishedCoinAnimationDone)
		{
			if (checkFirstFinishedCoinAnimationDone && firstCoinAnimationFinished)
				hasNoDialog = firstCoinAnimationFinished;
			else
				hasNoDialog = ((finishedCoinAnimation && this.timeSinceCoinAnimation > 0.75f) || this.doRefund);
		}
		return hasNoDialog;
	}

	public override void OnMenuOpened ()
	{
		base.OnMenuOpened();
		ResetCoinMovers();
		// Registers for chat callbacks; the listener is removed in OnMenuClosing and GoToMenu.
		GameEngineSingleton<NetworkManager>.Instance.AddListener(this);

		// A revenge message received before this menu opened is applied before the message queue
		// resumes, so later messages see its flags.
		if (GameEngineSingleton<NetworkManager>.Instance.cachedRevengeMessage != null)
		{
			HandleOpponentMessage(GameEngineSingleton<NetworkManager>.Instance.cachedRevengeMessage);
		}

		GameEngineSingleton<NetworkManager>.Instance.ResumeMessageQueue();

		// A refund runs no count because EnableCountdown skips it, so the final labels are written
		// here directly.
		if (doRefund)
		{
			labelTotalPot.text = "0";
			string amount = GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration.Fee.ToString("N0");
			previewOwn.labelCoins.text = "refunded " + amount;
			previewOther.labelCoins.text = "-";
			PlayCoinAudio();
		}
	}

	public override void OnMenuOpen ()
	{
		base.OnMenuOpen();

		initialCoins = GameEngineSingleton<PlayerAccount>.Instance.userProfile.coins;
		// A refund applies only to a refundable disconnect and only while refunds are not
		// disabled.
		doRefund = GameEngineSingleton<GameProfile>.Instance.multiplayerResult.refundableDisconnect && !GameEngineSingleton<GameProfile>.Instance.refundDisconnectDisabled;

		// The component is reused for every result, so all per-visit flags are cleared here.
		revengeStarted = false;
		requestedRevenge = false;
		opponentRequestedRevenge = false;
		opponentLeftResult = false;
		opponentIsFriend = false;
		finishedCoinAnimation = false;
		checkingFunds = false;
		finishingEvent = false;
		cachedStartRevenge = false;
		cachedBackMenu = null;
		timeSinceCoinAnimation = 0;
		coins = 0;

		revengeAffordable = false;

		isDoublingCoins = false;

		previewOwn.Set(false, true, doRefund);
		previewOther.Set(true, true, doRefund);

		HideAllSpeechBubbles();

		// We could have a refund situation as well.
		previewOwn.Winner(!doRefund && GameEngineSingleton<GameProfile>.Instance.multiplayerResult.win && ! GameEngineSingleton<GameProfile>.Instance.multiplayerResult.draw);
		previewOther.Winner(!doRefund && ! GameEngineSingleton<GameProfile>.Instance.multiplayerResult.win && ! GameEngineSingleton<GameProfile>.Instance.multiplayerResult.draw);

		coinDoubler = false;

		// The doubler needs an unexpired item and a win.
		if (itemCoinDoubler.ExpiresInSeconds() > 0 && GameEngineSingleton<GameProfile>.Instance.multiplayerResult.win)
		{
			if (GameEngineSingleton<GameProfile>.Instance.selectedEventReason == EventReason.Idle ||
				GameEngineSingleton<GameProfile>.Instance.selectedEventReason == EventReason.Simulate)
			{
				coinDoubler = true;
			}
		}

		// An opponent already in the chat friend list gets no add-friend button.
		if (GameEngineSingleton<NetworkManager>.Instance.GetChatFriend(GameEngineSingleton<GameProfile>.Instance.multiplayerResult.opponentPlayerID) != null)
		{
			previewOther.buttonAddFriend.gameObject.SetActive(false);
		}
		else
		{
			previewOther.buttonAddFriend.gameObject.SetActive(true);
			// The listener of an earlier opening is replaced, so one click sends one request.
			// opponentIsFriend keeps later clicks from sending a second request once one has
			// succeeded.
			previewOther.buttonAddFriend.onClick.RemoveAllListeners();
			previewOther.buttonAddFriend.onClick.AddListener(() =>
			{
				if (!opponentIsFriend)
				{
					previewOther.labelAddFriend.text = "ADDING...";
					GameEngineSingleton<PlayerAccount>.Instance.AddFriend(GameEngineSingleton<GameProfile>.Instance.multiplayerResult.opponentPlayerID, () =>
					{
						previewOther.labelAddFriend.text = "NOW FRIENDS";
						GameEngineSingleton<NetworkManager>.Instance.AddChatFriend(GameEngineSingleton<GameProfile>.Instance.multiplayerResult.opponentPlayerID);
						opponentIsFriend = true;
					}, (PlayFabError error) =>
					{
						previewOther.labelAddFriend.text = "FAILED";
					});
				}
			});
		}

		// Counting starts only through the delayed EnableCountdown.
		countdownEnabled = false;

		// FinishEvent sets resultHandled, so reopening this menu for the same result skips the
		// count and the second FinishedEvent call.
		if (!GameEngineSingleton<GameProfile>.Instance.multiplayerResult.resultHandled)
		{
			buttonBack.gameObject.SetActive(false);
			Invoke("EnableCountdown", 1.0f);
			if (GameEngineSingleton<GameProfile>.Instance.multiplayerResult.draw)
			{
				// On a draw the pot is both fees: with a Fee of 100 the pot is 200, and each side
				// is counted at half rate, so each ends at 100.
				potLeft = GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration.Fee * 2;
			}
			else
			{
				potLeft = GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration.Prize;
			}
			previewOwn.labelCoins.text = "0";
			previewOther.labelCoins.text = "0";
			labelTotalPot.text = ((int)potLeft).ToString("N0");
			// Example: a Prize of 300 gives deductPot 100, so the pot empties after three seconds
			// of frames.
			deductPot = potLeft / 3;
			this.menuHeader.FadeOutPanel(0.3f);
			// FinishEvent runs while the count animation plays; the back button stays hidden until
			// both are done.
			FinishEvent();
		}


		buttonRevenge.gameObject.SetActive(false);
		imageVS.gameObject.SetActive(true);

		usedDoubleCoinsButton = false;
		buttonDoubleCoins.gameObject.SetActive(false);
	}

	public override void OnMenuClosing ()
	{
		base.OnMenuClosing();
		GameEngineSingleton<NetworkManager>.Instance.RemoveListener(this);
	}

	public override void OnMenuClosed ()
	{
		base.OnMenuClosed();
		HideAllSpeechBubbles();
	}

	public void OnBackClicked ()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		// Stops any pending EnableCountdown, DisableCountdown and the repeating coin sound.
		CancelInvoke();
		if (GameEngineSingleton<NetworkManager>.Instance.IsConnected())
		{
			// Without a connection the online challenges menu is skipped for the main menu.
			GoToMenu(menuOnlineChallenges);
		}
		else
		{
			GoToMenu(menuMain);
		}
	}

	public void EnableCountdown ()
	{
		// On a refund the countdown stays off, so Update goes straight to the back-button path.
		if (!doRefund)
		{
			countdownEnabled = true;
			// The coin sound repeats every 0.1 s until the count ends.
			InvokeRepeating("PlayCoinAudio", 0f, 0.1f);
			this.timeCountdown = 0;
			ResetCoinMovers();
			// Coins fly to both previews on a draw, to the own preview on a win, and to the
			// opponent's on a loss.
			if (GameEngineSingleton<GameProfile>.Instance.multiplayerResult.draw)
			{
				coinMoverOwn.Spawn(null, previewOwn.imagePreview.transform);
				coinMoverOther.Spawn(null, previewOther.imagePreview.transform);
			}
			else if (GameEngineSingleton<GameProfile>.Instance.multiplayerResult.win)
			{
				coinMoverOwn.Spawn(null, previewOwn.imagePreview.transform);
			}
			else
			{
				coinMoverOther.Spawn(null, previewOther.imagePreview.transform);
			}
		}
	}

	public override void StartRevenge ()
	{
		// The match menu opens only when NetworkManager is in revenge mode, which TryStartRevenge
		// sets first.
		if (GameEngineSingleton<NetworkManager>.Instance.isRevenge)
		{
			revengeStarted = true;
			GoToMenu(menuMatch);
		}
	}

	public override void Update ()
	{
		base.Update();
		if (GameEngineSingleton<Autoplay>.Instance.isAutoplayActive)
		{
			// Random.Range with ints excludes the upper bound, so values run from 0 to 499. A
			// value of 1 (1 in 500) presses back, and 481 to 499 (19 in 500) press revenge.
			int intChoice = Random.Range(0, 500);
			if (GameEngineSingleton<Autoplay>.Instance.IsMenuInteractable(this, true))
			{
				if (intChoice == 1 && buttonBack.IsActive() && !checkingFunds && !finishingEvent)
				{
					OnBackClicked();
					return;
				}
				if (intChoice > 480 && buttonRevenge.IsActive() && !checkingFunds && !finishingEvent)
				{
					OnRevengeClicked();
					return;
				}
			}
		}
		// These run every frame so the offer and button visibility follow the current flags.
		CheckShowTestBoard();
		UpdateRevengeButton();
		UpdateDoubleCoinsButton();
		if (countdownEnabled)
		{
			// Draining by deductPot times frame time keeps the count's duration independent of
			// frame rate.
			potLeft -= deductPot * Time.deltaTime;

			if (GameEngineSingleton<GameProfile>.Instance.multiplayerResult.draw)
			{
				// On a draw each side receives half of what leaves the pot, so both reach Fee when
				// the pot is empty.
				coins += (deductPot * Time.deltaTime * 0.5f);
			}
			else
			{
				coins += (deductPot * Time.deltaTime);
			}

			if (potLeft < 0)
			{
				potLeft = 0;
			}

			int coinsMaximum;
			if (GameEngineSingleton<GameProfile>.Instance.multiplayerResult.draw)
			{
				coinsMaximum = GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration.Fee;
			}
			else
			{
				coinsMaximum = GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration.Prize;			
			}
			// The cap keeps frame-time overshoot from showing more than the prize or fee.
			if (coins > coinsMaximum)
			{
				coins = coinsMaximum;
			}

			// draw, so refund
			if (GameEngineSingleton<GameProfile>.Instance.multiplayerResult.draw)
			{
				previewOwn.labelCoins.text = ((int)coins).ToString("N0");
				previewOther.labelCoins.text = ((int)coins).ToString("N0");
				menuHeader.SetCoinsLabel((int)(initialCoins + coins));
			}
			else
			{
				if (GameEngineSingleton<GameProfile>.Instance.multiplayerResult.win)
				{
					if (coinDoubler)
					{
						// The header shows double the counted coins while the label shows the
						// single amount with a 2x prefix.
						menuHeader.SetCoinsLabel((int)(initialCoins + (coins * 2)));
						previewOwn.labelCoins.text = "2x " + ((int)coins).ToString("N0");
					}
					else
					{
						menuHeader.SetCoinsLabel((int)(initialCoins + coins ));
						if (usedDoubleCoinsButton)
						{
							// After the double-coins video the second count starts from zero, so
							// the first Prize is added to the label. With a Prize of 300, a count
							// at 150 shows 450.
							previewOwn.labelCoins.text = ((int)coins + GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration.Prize).ToString("N0");
						}
						else
						{
							previewOwn.labelCoins.text = ((int)coins).ToString("N0");
						}
					}
				}
				else
				{
					// On a loss the coins are counted into the opponent's label and the header is
					// left unchanged.
					previewOther.labelCoins.text = ((int)coins).ToString("N0");
				}
			}
			labelTotalPot.text = ((int)potLeft).ToString("N0");
			// potLeft was clamped to exactly 0 above, so this comparison ends the count.
			if (potLeft == 0)
			{
				timeCountdown = -1;
				CancelInvoke("PlayCoinAudio");
				// One second after the count, DisableCountdown shows a spinner if the event finish
				// or the funds check is still pending.
				Invoke("DisableCountdown", 1.0f);
				coinMoverOwn.Stop();
				coinMoverOther.Stop();
				countdownEnabled = false;
				finishedCoinAnimation = true;
				firstCoinAnimationFinished = true;
				notificationsEnabled = true; // just finished ... setting directly prevents animation of coins
				// The back button can appear as soon as CanShowBackButton() passes.
				timeSinceCoinAnimation = 0; // to show back button
			}
		}
		else
		{
			timeSinceCoinAnimation += Time.deltaTime;
			// The back button appears once no blocking state remains, and the header fades back in
			// with it.
			if (CanShowBackButton() && ! buttonBack.gameObject.GetActive())
			{
				menuHeader.FadeInPanel(1.0f);
				buttonBack.gameObject.SetActive(true);
			}
		}

		UpdateOpponentChatMessageVisibility();
	}

	void UpdateOpponentChatMessageVisibility ()
	{
		// The timer keeps decreasing below zero, so the check below runs on every later frame.
		timeBeforeHideOpponentMessage -= Time.deltaTime;
		if (timeBeforeHideOpponentMessage <= 0)
		{			
			// Only ordinary chat text is hidden; a revenge yes or no answer stays visible.
			if (speechBubbleOtherText != null && speechBubbleOtherText.text != string.Empty && speechBubbleOtherText.text != Defs.kRevengeYes && speechBubbleOtherText.text != Defs.kRevengeNo)
			{
				ShowSpeechBubble(true, false);
			}
		}
	}

	public void PlayCoinAudio ()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.PlayOneShot(audioCoin);
	}

	/// <summary>
	/// other selects the opponent's bubble, null text keeps the current text, and silent suppresses
	/// the message sound.
	/// </summary>
	void ShowSpeechBubble (bool other, bool show, string text = null, bool silent = false)
	{
		if (other)
		{
			if (speechBubbleOther != null && speechBubbleOtherText != null)
			{
				speechBubbleOther.enabled = show;
				speechBubbleOtherText.enabled = show;
				if (text != null)
				{
					speechBubbleOtherText.text = text;
				}
			}
		}
		else
		{
			if (speechBubbleOwn != null && speechBubbleOwnText != null)
			{
				speechBubbleOwn.enabled = show;
				speechBubbleOwnText.enabled = show;
				if (text != null)
				{
					speechBubbleOwnText.text = text;
				}
			}
		}
		// The sound plays only when a bubble is shown.
		if (show && !silent)
		{
			GameEngineSingleton<GameEngineAudio>.Instance.PlayOneShot(audioMessage);
		}
	}

	/// <summary>
	/// Blocked while the event is finishing or funds are being checked. Leaving to any menu other
	/// than the match tells the opponent that the rematch is refused. If a notification is showing,
	/// the target is remembered and opened from OnMenuPopped.
	/// </summary>
	void GoToMenu (Menu menu)
	{
		if (checkingFunds || finishingEvent)
		{
			return;
		}

		if (menu != this.menuMatch)
		{
			// Leaving for any menu except the match sends the refusal to the opponent.
			if (GameEngineSingleton<NetworkManager>.Instance.opponentPlayer != null)
			{
				// Refuse revenge
				GameEngineSingleton<NetworkManager>.Instance.SendPrivateMessage(new GameEngineChatMessage(GameEngineSingleton<NetworkManager>.Instance.opponentPlayer.playFabId, Defs.kRevengeRequestNo));
			}
		}

		if (checkingFunds)
		{
			cachedBackMenu = menu;
			ShowSpinner(null);
		}
		else if (NotificationIsShown())
		{
			// Postpone till message closed
			cachedBackMenu = menu;
		}
		else
		{
			// Pending invokes are cancelled and the chat listener removed before the switch, so no
			// callback acts on this menu after it is left.
			CancelInvoke();
			GameEngineSingleton<NetworkManager>.Instance.RemoveListener(this);
			menuManager.ShowMenu(menu);
		}
	}

	public void OnRevengeClicked ()
	{
		// One request per visit; requestedRevenge also hides the revenge and double-coins buttons.
		if (!requestedRevenge)
		{
			if (GameEngineSingleton<NetworkManager>.Instance.opponentPlayer != null)
			{
				GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
				GameEngineSingleton<NetworkManager>.Instance.SendPrivateMessage(new GameEngineChatMessage(GameEngineSingleton<NetworkManager>.Instance.opponentPlayer.playFabId, Defs.kRevengeRequestYes));
				requestedRevenge = true;
				ShowSpeechBubble(false, true, Defs.kRevengeYes);
				// After a random 0.25–0.75 s delay, InvokeDelayedOpponentRevenge shows any answer
				// already received and tries to start.
				Invoke("InvokeDelayedOpponentRevenge", Random.Range(0.25f, 0.75f));
			}
		}
	}
	public void OnDoubleCoinsClicked ()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);

		// With no rewarded video ready, the click only plays the click sound.
		if (GameEngineSingleton<GameEngineAds>.Instance.IsRewardedVideoAvailable()) {

			// The balance, which now includes the first win, becomes the base for the second
			// count's header label.
			initialCoins = GameEngineSingleton<PlayerAccount>.Instance.userProfile.coins;

			GameEngineSingleton<GameEngineAds>.Instance.ShowRewardedVideo(OnVideoWatched);
		}
		
	}
	
	/// <summary>
	/// Runs a second count-up of the Prize while the backend doubles the win; a failure stops it at
	/// the single prize. Success and failure both end the doubling state, so the screen cannot stay
	/// locked.
	/// </summary>
	public void OnVideoWatched ()
	{
		// On an invalid account state nothing changes and the button stays offered.
		if (GameEngineSingleton<PlayerAccount>.Instance.ErrorOnInvalidState())
		{
			return;
		}

		// This hides the double-coins button for the rest of the visit and makes the label add the
		// first Prize.
		usedDoubleCoinsButton = true;

		isDoublingCoins = true;

		coins = 0;
		coinMoverOwn.Reset();

		potLeft = GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration.Prize;
		
		countdownEnabled = false;
		buttonBack.gameObject.SetActive(false);
		// The second count starts 0.1 s later; until then the countdown is off and the back button
		// hidden.
		Invoke("EnableCountdown", 0.1f);

		previewOwn.labelCoins.text = "0";
		previewOther.labelCoins.text = "0";
		labelTotalPot.text = ((int)potLeft).ToString("N0");
		// Same rate as the first count, a third of the Prize per second.
		deductPot = potLeft/3;
		menuHeader.FadeOutPanel(0.3f);

		// Hide Revenge, show VS Image
		buttonRevenge.gameObject.SetActive(false);
		imageVS.gameObject.SetActive(true);
				
		// Arguments for the DoubleWonCoins CloudScript call: pot, event ID and opponent ID.
		Dictionary<string, object> doubleCoinsArguments = new Dictionary<string, object>();
		doubleCoinsArguments.Add("Pot", GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration.Prize);
		doubleCoinsArguments.Add("Event", GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration.EventID);
		doubleCoinsArguments.Add("OpponentID", GameEngineSingleton<GameProfile>.Instance.multiplayerResult.opponentPlayerID);

		// The count-up runs whatever this call returns; success only ends the doubling state.
		GameEngineSingleton<PlayerAccount>.Instance.ExecuteCloudScript("DoubleWonCoins", doubleCoinsArguments, (GameEnginePlayerAccountExecuteCloudScriptResult result, Dictionary<string, object> resultArguments) =>
		{
			EndDoublingCoins();
		},
		(GameEnginePlayerAccountErrorExecuteCloudScript error) =>
		{
			// Nothing was doubled: the second count-up ends at once on the single prize.
			potLeft = 0;
			coins = 0;
			deductPot = 0;
			EndDoublingCoins ();
		});
	}

	void EndDoublingCoins ()
	{
		isDoublingCoins = false;
		// If the second count is still running, the back button is left for Update to show when
		// the count ends.
		if (!countdownEnabled)
		{
			HideSpinner();
			this.menuHeader.FadeInPanel(1.0f);
			this.buttonBack.gameObject.SetActive(true);
		}
	}

	void InvokeDelayedOpponentRevenge ()
	{
		// A refusal is shown in preference to an acceptance; the bubble is silent because the
		// answer may have arrived earlier.
		if (opponentLeftResult)
		{
			ShowSpeechBubble(true, true, Defs.kRevengeNo, true);
		}
		else if (opponentRequestedRevenge)
		{
			ShowSpeechBubble(true, true, Defs.kRevengeYes, true);
		}
		// TryStartRevenge itself checks that both sides agreed and the opponent has not left.
		TryStartRevenge();
	}

	void HandleOpponentMessage (string message)
	{
		if (message != null)
		{
            if (message == Defs.kRevengeRequestYes)
			{
				// The opponent's yes is recorded even before our own request, so a later click of
				// ours can start at once.
				opponentRequestedRevenge = true;
				ShowSpeechBubble(true, true, Defs.kRevengeYes);
				// If we already asked, both sides agree and the start can be tried now.
				if (requestedRevenge)
				{
					TryStartRevenge();
				}
			}
            else if (message == Defs.kRevengeRequestNo)
			{
				// A refusal permanently blocks the rematch for this visit.
				opponentLeftResult = true;

				if (requestedRevenge)
				{
					// The refusal is shown only to a player who asked; otherwise the bubble is
					// hidden.
					ShowSpeechBubble(true, true, Defs.kRevengeNo);
				}
				else
				{
					ShowSpeechBubble(true, false);
				}
			}
			// Any other message
			else if (speechBubbleOtherText.text != null && speechBubbleOtherText.text != Defs.kRevengeYes && speechBubbleOtherText.text != Defs.kRevengeNo)
			{
				// Ordinary chat shows for 2.25 s, but not while the bubble holds a revenge answer,
				// so that answer is not overwritten.
				timeBeforeHideOpponentMessage = 2.25f;
				ShowSpeechBubble(true, true, message, true);
			}
		}
	}

	public override void OnChatPrivateMessage (GameEngineChatMessage chatMessage)
	{
		base.OnChatPrivateMessage(chatMessage);
		// Only messages from the current opponent are handled; others are ignored here.
		if (GameEngineSingleton<NetworkManager>.Instance.opponentPlayer != null && chatMessage.senderPlayerID == GameEngineSingleton<NetworkManager>.Instance.opponentPlayer.playFabId)
		{
			HandleOpponentMessage(chatMessage.message);
		}
	}

	/// <summary>
	/// If a funds check is still running, the start is deferred to PostFundableCheck. If a
	/// notification is showing, it is deferred to OnMenuPopped.
	/// </summary>
	void TryStartRevenge ()
	{
		if (revengeStarted)
		{
			return; // even if called multiple times, it is handled once
		}

		if (checkingFunds)
		{
			// A spinner shows while the funds check finishes.
			cachedStartRevenge = true;
			ShowSpinner(null);
		}
		else if (IsOpen && requestedRevenge && opponentRequestedRevenge && !opponentLeftResult)
		{
			// isRevenge must be set before StartRevenge, which does nothing without it.
			GameEngineSingleton<NetworkManager>.Instance.isRevenge = true;

			if (!NotificationIsShown())
			{
				StartRevenge();
			}
			else
			{
				// Start revenge after closing message
				cachedStartRevenge = true;
			}
		}
	}

	void UpdateRevengeButton ()
	{
		// The button needs a successful funds check, no test-board handling, doubling or sent
		// request, the back-button conditions including the coin animation, and a connection.
		buttonRevenge.gameObject.SetActive(
			revengeAffordable &&
			!handlingTestBoard && 
			! isDoublingCoins &&
			! requestedRevenge &&
			CanShowBackButton(true) && 
			GameEngineSingleton<NetworkManager>.Instance.IsConnected());

		// The VS image and the revenge button share a place and are never shown together.
		if (buttonRevenge.gameObject.activeSelf)
		{
			imageVS.gameObject.SetActive(false);
		}
		else
		{
			imageVS.gameObject.SetActive(true);
		}
	}

	void WatchVideoForSkateboard (DialogTextAndImage dialog)
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);

		if (GameEngineSingleton<GameEngineAds>.Instance.IsRewardedVideoAvailable())
		{
			GameEngineSingleton<GameEngineAds>.Instance.ShowRewardedVideo(OnVideoWatchedForSkateboard);
		}

		// The header fades back in even when no video was available and nothing is granted.
		menuHeader.FadeInPanel(1.0f);
	}

	void DeclineVideoForSkateboard (DialogTextAndImage dialog)
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		menuHeader.FadeInPanel(1.0f);
	}

	void OnVideoWatchedForSkateboard ()
	{
		if (offeredTestBoard != null)
		{
			// handlingTestBoard hides the back, revenge and double-coins buttons until the grant
			// ends; on success it clears when the reward popup closes.
			handlingTestBoard = true;
			ShowSpinner(null);
			GameEngineSingleton<PlayerAccount>.Instance.GrantTestBoard(offeredTestBoard.itemID, () =>
			{
				ShowTestBoardReceivedDialog();
			}, 
			() =>
			{
				handlingTestBoard = false;
				HideSpinner();
			});
		}
		else
		{
			handlingTestBoard = false;
			HideSpinner();
		}
	}
	void ShowTestBoardReceivedDialog ()
	{
		// The popup's close callback ends the test-board handling and removes the spinner.
		menuManager.PushMenu(menuManager.menuRewardPopup, null, null, null, () =>
		{
			handlingTestBoard = false;
			HideSpinner();
		});
		menuManager.menuRewardPopup.labelTitle.text = "CONGRATULATIONS!";
		menuManager.menuRewardPopup.labelDescription.text = "Play it free for " + GameEngineSingleton<PlayerAccount>.Instance.titleData.BoardTesting.ShownTestDuration + "!";
		menuManager.menuRewardPopup.ShowPurchasedItem(offeredTestBoard);
	}

	void UpdateDoubleCoinsButton()
	{
		// The button appears only on a win, once per visit, without an active doubler or revenge
		// request, and only when Prize is at most DoubleCoinsMaxPot.
		buttonDoubleCoins.gameObject.SetActive(
			!handlingTestBoard &&
			!requestedRevenge && 
			!coinDoubler && 
			! usedDoubleCoinsButton && 
			CanShowBackButton(true) && 
			GameEngineSingleton<GameProfile>.Instance.multiplayerResult.win && 
			GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration.Prize <= GameEngineSingleton<PlayerAccount>.Instance.titleData.GameConfiguration.DoubleCoinsMaxPot);
	}

	public void CheckRevengeFundable ()
	{
		// checkingFunds blocks navigation and revenge starts until PostFundableCheck clears it.
		checkingFunds = true;

		// All three outcomes end in PostFundableCheck; only the affordable one sets
		// revengeAffordable.
		GameEngineSingleton<PlayerAccount>.Instance.PrepareStartEvent(
			GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration, 
			true,
			() => 
			{
				// Can afford
				this.revengeAffordable = true;
				PostFundableCheck();
			}, 
			() => 
			{
				// Declared InvalidState()
				PostFundableCheck();
			}
			, () =>
			{
				// Insufficient funds
				PostFundableCheck();
			});
	}

	void PostFundableCheck ()
	{
		checkingFunds = false;
		HideSpinner();

		// A player who cannot pay sends the refusal to a still-connected opponent.
		if (!this.revengeAffordable && GameEngineSingleton<NetworkManager>.Instance.IsConnected() && GameEngineSingleton<NetworkManager>.Instance.opponentPlayer != null)
		{
			GameEngineSingleton<NetworkManager>.Instance.SendPrivateMessage(new GameEngineChatMessage(GameEngineSingleton<NetworkManager>.Instance.opponentPlayer.playFabId, Defs.kRevengeRequestNo));
		}

		// A cached leave takes precedence over a cached revenge start.
		if (cachedBackMenu != null)
		{
			GoToMenu(cachedBackMenu);
		}
		else if (cachedStartRevenge)
		{
			TryStartRevenge();
		}

	}

	SkateboardDefinition GetTestBoard ()
	{
		// Cleared first so a player outside the rank window gets no offer from an earlier call.
		offeredTestBoard = null;

		// Offer a shop board between levels
		if (!GameEngineSingleton<GameEngineDevice>.Instance.IsAndroidTV() && GameEngineSingleton<PlayerAccount>.Instance.userProfile != null)
		{
			int xp = GameEngineSingleton<PlayerAccount>.Instance.userProfile.xp;
			// A board is offered only when the rank from the player's XP lies within the inclusive
			// MinRank to MaxRank window, and not on Android TV.
			RankInfo info = GameEngineSingleton<GameProfile>.Instance.rankDefinition.GetRankInfo(xp);

			if (GameEngineSingleton<PlayerAccount>.Instance.titleData != null &&
				info.rank >= GameEngineSingleton<PlayerAccount>.Instance.titleData.BoardTesting.MinRank &&
				info.rank <= GameEngineSingleton<PlayerAccount>.Instance.titleData.BoardTesting.MaxRank)
			{
				offeredTestBoard = GameEngineSingleton<GameProfile>.Instance.GetTestSkateboard(GameEngineSingleton<PlayerAccount>.Instance.titleData.BoardTesting.MaxBetterBoardIndex);
			}
		}
		return offeredTestBoard;
	}

	void FinishEvent ()
	{
		offeredTestBoard = GetTestBoard();

		finishingEvent = true;
		// An empty ID tells FinishedEvent that no board is offered.
		string testBoardID = (offeredTestBoard != null)? offeredTestBoard.itemID : string.Empty;

		// The result is marked handled before the call completes, so reopening the menu does not
		// finish it again.
		GameEngineSingleton<GameProfile>.Instance.multiplayerResult.resultHandled = true;

		GameEngineSingleton<PlayerAccount>.Instance.FinishedEvent(
			GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration, 
			GameEngineSingleton<GameProfile>.Instance.multiplayerResult, 
			doRefund,
			testBoardID,
			() => 
			{
				HideSpinner();
				finishingEvent = false;
				// The rematch funds check starts only after the event has finished successfully.
				CheckRevengeFundable();
				GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration.FetchLeaderboard();
				var resultArguments = GameEngineSingleton<PlayerAccount>.Instance.lastFinishedEvaluateResultArguments;
				// The offer is armed only if the returned TestBoard ID matches the board that was
				// offered.
				if (resultArguments != null && resultArguments.ContainsKey("TestBoard"))
				{
					string newUnlockedBoardID = (string)resultArguments["TestBoard"];
					if (offeredTestBoard != null && !string.IsNullOrEmpty(newUnlockedBoardID) && newUnlockedBoardID == offeredTestBoard.itemID)
					{
						canShowTestBoard = true;
					}
				}
			}
			, () =>
			{
				// On failure no funds check starts here, so the revenge button stays hidden unless
				// OnMenuPopped starts one later.
				HideSpinner();
				finishingEvent = false;
			});
	}

	void CheckShowTestBoard ()
	{
		// The offer waits until the screen is free and the coin animation is done; clearing
		// canShowTestBoard makes it show once.
		if (CanShowBackButton(true))
		{
			if ((canShowTestBoard))
			{
				canShowTestBoard = false;
				DisplayBoardTestDialog(offeredTestBoard);
			}
		}
	}

	void DisplayBoardTestDialog (SkateboardDefinition testBoard)
	{
		if (testBoard != null)
		{
			// A new dialog instance is created from the prefab for each offer.
			testBoardDialog = GameObject.Instantiate(prefabDialog.gameObject).GetComponent<DialogTextAndImage>();
			testBoardDialog.onRightButton = WatchVideoForSkateboard;
			testBoardDialog.labelHeader.text = "FREE SKATEBOARD TEST";
			testBoardDialog.labelText.text = "Watch a short video and get " + testBoard.itemName + " free for " + GameEngineSingleton<PlayerAccount>.Instance.titleData.BoardTesting.ShownTestDuration + "!";
			testBoardDialog.image.sprite = testBoard.itemSprite;
			testBoardDialog.labelButtonLeft.text = GameEngineSingleton<PlayerAccount>.Instance.titleData.BoardTesting.DialogButtonNo;
			testBoardDialog.labelButtonRight.text = GameEngineSingleton<PlayerAccount>.Instance.titleData.BoardTesting.DialogButtonYes;
			testBoardDialog.onLeftButton = DeclineVideoForSkateboard;
			testBoardDialog.initialSelectedGameObject = testBoardDialog.panelButtonRight;
			// Closing the dialog counts as the left button, which declines the offer.
			testBoardDialog.onCloseIsLeft = true;
			GameEngineSingleton<GameEngineAudio>.Instance.PlayOneShot(this.clipTestBoard);
			menuHeader.FadeOutPanel(0.1f);
			// The back button stays hidden while the dialog is open; Update shows it again once
			// the dialog closes.
			buttonBack.gameObject.SetActive(false);
			menuManager.PushMenu(testBoardDialog, null, null, null, null);
		}
	}

	public void DisableCountdown ()
	{
		// Called one second after the count ends; the spinner shows only if backend work is still
		// pending.
		if (finishingEvent || checkingFunds)
		{
			ShowSpinner(null);
		}
	}

	public override void OnMenuPopped(GameEngineMenu menu)
	{
		base.OnMenuPopped(menu);
		// Acts only when a notification has just closed and no other notification is showing.
		if (NotificationIsMenu(menu) && !NotificationIsShown())
		{
			if (!GameEngineSingleton<NetworkManager>.Instance.IsConnected())
			{
				// A lost connection sends the player to game-mode selection before anything cached
				// is replayed.
				GoToMenu(menuGameModeSelect);
			}
			else 	if (cachedStartRevenge)
			{
				TryStartRevenge();
			}
			else if (cachedBackMenu)
			{
				GoToMenu(cachedBackMenu);
			}
			else if (! revengeAffordable)
			{
				// If the rematch is still not affordable, the funds check is run again with the
				// back button hidden and the header faded out.
				this.buttonBack.gameObject.SetActive(false);
				menuHeader.FadeOutPanel(0.3f);
				CheckRevengeFundable();
			}
		}
	}
}
