/*
 * Runs the pre-match screen of a one-versus-one online event, from the opponent search through fee
 * payment to loading the game scene. Opening the menu resets the per-match state and starts a
 * random, revenge or challenge search through a MatchMaker. Once a remote player joins, a short
 * timed sequence animates both stakes into the pot while PayEvent charges the fee. Both clients
 * then exchange a "Paid" RPC and negotiate match properties, and the event starts only when the
 * pot animation has also finished. Any departure or failure along the way stops the animation,
 * shows either the returned or the deducted fee, and re-enables the back button.
 */
using psai.net;
using Rewired;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;


/// <summary>
/// Most steps are chained with Unity Invoke calls by method name, so renaming PlayCoinAudio,
/// PayEvent, EnableCountdown, TryStartEvent or OnBackClicked silently breaks the timed sequence.
/// </summary>
public class MenuMatch : Menu
{
    public UnityEngine.UI.Button buttonBack;
    public Menu menuOnlineChallenges;
    public Menu menuGameModeSelect;
    public Menu menuMatchResult;
    public Menu menuMain;
    public AudioClip clipStart;
    public AudioClip audioClipChallengeRejected;
    public PlayerMatchPreviewNode playerPreviewNodeOwn1vs1;
    public PlayerMatchPreviewNode playerPreviewNodeOther1vs1;
    public UnityEngine.UI.Text labelPot;
    public CanvasGroup canvasGroupPot;
    public UnityEngine.UI.Text labelHeaderSmall;
    public UnityEngine.UI.Text labelHeader;
    public AudioSource audioSearch;
    public AudioClip audioCoin;

    /// <summary>
    /// Set once a remote player has joined, or at once for a revenge match; it stops the search
    /// picture cycling and the waiting-dots animation in Update.
    /// </summary>
    bool opponentFound;

    public Sprite[] searchPics;

    float timeBeforeNextSearchPic;

    /// <summary>
    /// Guards ReturnFee so that FinishedEvent is requested at most once per opening, even when
    /// several disconnect paths reach it.
    /// </summary>
    bool returnFeeInvoked;

    /// <summary>
    /// True while Update is animating the fees into the pot; TryStartEvent defers while it is set.
    /// </summary>
    bool countdownEnabled;
    /// <summary>
    /// Pot value shown during the animation, clamped to maximumPotSize, which is twice the fee.
    /// </summary>
    float potSize;
    float maximumPotSize;
    /// <summary>
    /// Per-player stake still shown beside each preview; it counts down from the fee to zero.
    /// </summary>
    float coins;
    /// <summary>
    /// Rate per second at which each stake drains, one third of the fee, so the animation takes
    /// about three seconds.
    /// </summary>
    float decreaseCoins;
    /// <summary>
    /// Account coin balance captured when the countdown starts; it is the base for every header
    /// coin label shown afterwards.
    /// </summary>
    int initialCoins;
    bool isRevenge;
    /// <summary>
    /// Set once PayEvent has passed its player check; OnNetworkPlayerDisconnected uses it to tell a
    /// departure before payment from one during or after it.
    /// </summary>
    bool payingInvoked;
    /// <summary>
    /// True while the StartEvent request is outstanding; it makes Update show a spinner when the
    /// animation ends first, and it holds back the deferred start.
    /// </summary>
    bool payingEvent;
    float timeSinceCoinAnimation;
    /// <summary>
    /// Records that match properties arrived while the pot was still animating, so Update calls
    /// TryStartEvent later.
    /// </summary>
    bool startEventAfterCountdown;
    bool autoPlayOpponentDisconnected;


    public UnityEngine.UI.Image speechBubble;
    public UnityEngine.UI.Text speechBubbleText;

    public CoinMover coinMoverOther;
    public CoinMover coinMoverOwn;

    public AudioClip audioMessage;

    public int rankRange;
    public int rankRangeTryFindClosest;
    public RankDefinition rankDefinition;
    public GameEngineChallengeRequest challengeRequest;

    public bool challengeRejected;

    public int dots;
    public float dotTime;

    /// <summary>
    /// Seconds spent on this screen since it opened, accumulated in Update; CheckWriteCancelEvent
    /// reads it.
    /// </summary>
    float timeMatchMaking;

    public DateTime timeStart;
    public MatchMaker matchMaker;

    public override void Awake()
    {
        base.Awake();

        ShowSpeechBubble(false);
    }


    /// <summary>
    /// Returns false when the account needs a new login before an online match can be played.
    /// </summary>
    bool SanityCheck()
    {
        if (GameEngineSingleton<PlayerAccount>.Instance.IsReLoginRequired(onlineMatch: true))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Resets every per-match flag and builds the opponent preview for one of three cases: revenge
    /// against the known opponent, a pending challenge, or a random search with cycling pictures.
    /// </summary>
    public override void OnMenuOpen()
    {
        // The MatchMaker is built from whatever challengeRequest holds at this moment; a null
        // request means a random search.
        matchMaker = new MatchMaker(challengeRequest);

        timeStart = DateTime.Now;
        timeMatchMaking = 0;

        base.OnMenuOpen();
        dots = 0;
        dotTime = 0;
        countdownEnabled = false;
        payingInvoked = false;
        payingEvent = false;
        returnFeeInvoked = false;
        startEventAfterCountdown = false;
        timeSinceCoinAnimation = 0;
        ShowSpeechBubble(false);
		GameEngineSingleton<GameProfile>.Instance.returnToMenuAfterGame = null;
        // Taken from the network state so a revenge rematch skips the search and shows the stored
        // opponent straight away.
        isRevenge = GameEngineSingleton<NetworkManager>.Instance.isRevenge;

		menuHeader.ShowPanel();
        menuHeader.buttonHome.gameObject.SetActive(true);
        buttonBack.gameObject.SetActive(true);

		RankInfo rankInfo = GameEngineSingleton<GameProfile>.Instance.rankDefinition.GetRankInfo(GameEngineSingleton<PlayerAccount>.Instance.userProfile.xp);
		labelPot.text = "POT";
		playerPreviewNodeOwn1vs1.Set(GameEngineSingleton<PlayerAccount>.Instance.userProfile.userDisplayName, rankInfo.rank, GameEngineSingleton<PlayerAccount>.Instance.userProfile.userProfilePicture, GameEngineSingleton<PlayerAccount>.Instance.userProfile.userCountryCode);
        playerPreviewNodeOwn1vs1.labelCoins.text = GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration.Fee.ToString("N0");

        playerPreviewNodeOther1vs1.imageCountry.gameObject.SetActive(false);

		if (GameEngineSingleton<NetworkManager>.Instance.isRevenge)
		{
            isRevenge = true;
            opponentFound = true;
            playerPreviewNodeOther1vs1.Set(GameEngineSingleton<NetworkManager>.Instance.opponentPlayer.name, GameEngineSingleton<NetworkManager>.Instance.opponentPlayer.rank, GameEngineSingleton<NetworkManager>.Instance.opponentPlayer.spriteProfilePicture, GameEngineSingleton<NetworkManager>.Instance.opponentPlayer.location);
            playerPreviewNodeOther1vs1.labelCoins.text = playerPreviewNodeOwn1vs1.labelCoins.text;
            labelHeader.text = GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration.eventDefinition.eventName.ToUpper();
            labelHeaderSmall.text = "REVENGE";
            playerPreviewNodeOther1vs1.labelName.text = "Waiting for " + GameEngineSingleton<NetworkManager>.Instance.opponentPlayer.name;
		}
		else
        {
            opponentFound = false;
            isRevenge = false;
            playerPreviewNodeOther1vs1.rankStatus.SetRank();
            playerPreviewNodeOther1vs1.labelCoins.text = "---";
            playerPreviewNodeOther1vs1.labelName.text = "Searching for opponents...";

            if (challengeRequest != null)
            {
                labelHeader.text = GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration.eventDefinition.eventName.ToUpper();
                labelHeaderSmall.text = "CHALLENGE";
                playerPreviewNodeOther1vs1.labelName.text = "Waiting for " + challengeRequest.playerName;
                playerPreviewNodeOther1vs1.imagePreview.sprite = challengeRequest.playerProfileImage;
            }
            else
            {
                labelHeader.text = GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration.eventDefinition.eventName.ToUpper();
                labelHeaderSmall.text = GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration.eventCollection.Name;
                ShowRandomPic();
            }
        }
       

        // Example: a fee of 300 gives a pot limit of 600 and a drain rate of 100 per second.
        coins = GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration.Fee;
        maximumPotSize = coins *2;
        decreaseCoins = coins / 3f;
        potSize = 0f;

        menuHeader.FadeOutPanel(0.3f);

        rankRange = 0;
    }

    /// <summary>
    /// Clears leftover payment and intro flags from any earlier match, then either sends the player
    /// back to the main menu for a relogin or registers for network events and starts the chosen
    /// search.
    /// </summary>
    public override void OnMenuOpened()
    {
        base.OnMenuOpened();
        GameEngineSingleton<GameProfile>.Instance.returnToMenuAfterGame = null;
        autoPlayOpponentDisconnected = false;
		returnFeeInvoked = false;
		coinMoverOther.Reset();
		coinMoverOwn.Reset();

		if (GameEngineSingleton<NetworkManager>.Instance.localPlayer != null)
		{
			// paidFee must start false on both players, because TrySendStart negotiates once both
			// are true and a stale value would skip payment.
			GameEngineSingleton<NetworkManager>.Instance.localPlayer.paidFee = false;
			GameEngineSingleton<NetworkManager>.Instance.localPlayer.skippedIntro = false;
		}
		if (GameEngineSingleton<NetworkManager>.Instance.opponentPlayer != null)
		{
			GameEngineSingleton<NetworkManager>.Instance.opponentPlayer.paidFee = false;
			GameEngineSingleton<NetworkManager>.Instance.opponentPlayer.skippedIntro = false;
		}

        if (!SanityCheck())
        {
            ShowMenu(menuMain, true);
            // Clearing sendRequest here keeps the challenge from being sent below once the check
            // has failed.
            if (challengeRequest != null)
            {
                challengeRequest.sendRequest = false;
            }
        }
        else
        {
            // Registering as a listener is what lets the network callbacks below reach this menu;
            // OnMenuClosing and several failure paths unregister it.
            GameEngineSingleton<NetworkManager>.Instance.AddListener(this);

            if (isRevenge)
            {
                matchMaker.Revenge();
                GameEngineSingleton<GameEngineAnalytics>.Instance.DesignEvent("Match:MatchMaking:SearchGame:Revenge:" + GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration.eventDefinition.eventID);
            }
            else if (challengeRequest == null)
            {
                audioSearch.Play();
                matchMaker.Start();
                GameEngineSingleton<GameEngineAnalytics>.Instance.DesignEvent("Match:MatchMaking:SearchGame:Random:" + GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration.eventDefinition.eventID);
            }
            else
            {
                GameEngineSingleton<GameEngineAnalytics>.Instance.DesignEvent("Match:MatchMaking:SearchGame:Challenge:" + GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration.eventDefinition.eventID);
                matchMaker.Challenge();
            }

            notificationsEnabled = true;
        }
        // The challenge request is sent only when the sanity check has passed; a failed check
        // aborted it above.
        if (challengeRequest != null && challengeRequest.sendRequest)
        {
            challengeRequest.sendRequest = false;
            GameEngineSingleton<NetworkManager>.Instance.SendChallengeRequest(challengeRequest);
        }

    }

    public override void OnMenuOpening()
    {
        base.OnMenuOpening();
        challengeRequest = null;
        challengeRejected = false;
    }

    public override void OnMenuClosing()
    {
        base.OnMenuClosing();
        ShowSpeechBubble(false);
        GameEngineSingleton<NetworkManager>.Instance.RemoveListener(this);
    }
    public override void OnMenuClosed()
    {
        base.OnMenuClosed();
        ShowSpeechBubble(false);
    }

    /// <summary>
    /// Starts the coin sequence: a coin sound every 0.1 seconds, coin animations from both profile
    /// pictures, and payment 0.3 seconds later, while Update drains the stakes into the pot.
    /// </summary>
    public void EnableCountdown()
    {
        countdownEnabled = true;
        InvokeRepeating("PlayCoinAudio", 0, 0.1f);

        initialCoins = GameEngineSingleton<PlayerAccount>.Instance.userProfile.coins;

        coinMoverOther.Reset();
        coinMoverOther.Spawn(playerPreviewNodeOther1vs1.imagePreview.transform);
        coinMoverOwn.Reset();
        coinMoverOwn.Spawn(playerPreviewNodeOwn1vs1.imagePreview.transform);

        Invoke("PayEvent", 0.3f);
    }

    /// <summary>
    /// Drives automated play: after the first five seconds, each frame has a 1 in 1500 chance of
    /// pressing back while the button is visible, and a separate 1 in 1500 chance of dropping the
    /// connection.
    /// </summary>
    public override void UpdateAutoplay()
    {
        if (timeSinceOpenMenu < 5f)
        {
            return;
        }
        base.UpdateAutoplay();

        int cancelChance = UnityEngine.Random.Range(0, 1500);
        if (cancelChance == 1 && buttonBack.IsActive())
        {
            OnBackClicked();
            return;
        }
        int disconnect = UnityEngine.Random.Range(0, 1500);
        if(disconnect == 1)
        {
            GameEngineSingleton<NetworkManager>.Instance.Disconnect();
        }
    }

    public override void Update()
    {
        base.Update();

        if (!IsOpen)
        {
            return;
        }
        timeMatchMaking += Time.deltaTime;
        // The picture cycle runs only in a random search; revenge and challenge screens show a
        // fixed image.
        if (!opponentFound && !isRevenge && challengeRequest == null)
        {
            timeBeforeNextSearchPic -= Time.deltaTime;
            if (timeBeforeNextSearchPic <= 0)
            {
                ShowRandomPic();
            }
        }

        // Every half second the label gains one more dot, up to three, then returns to the bare
        // name, so one cycle takes about two seconds.
        if (!opponentFound && challengeRequest != null && !challengeRejected)
        {
            dotTime += Time.deltaTime;
            if (dotTime > 0.5)
            {
                dots++;
                switch (dots)
                {
                    case 0: 
                        break;
                    case 1: 
                        playerPreviewNodeOther1vs1.labelName.text = "Waiting for " + challengeRequest.playerName + "."; 
                        break;
                    case 2: 
                        playerPreviewNodeOther1vs1.labelName.text = "Waiting for " + challengeRequest.playerName + ".."; 
                        break;
                    case 3: 
                        playerPreviewNodeOther1vs1.labelName.text = "Waiting for " + challengeRequest.playerName + "..."; 
                        break;
                    case 4: 
                        playerPreviewNodeOther1vs1.labelName.text = "Waiting for " + challengeRequest.playerName; 
                        dots = 0; 
                        break;
                }
                dotTime = 0;
            }

        }


        if (countdownEnabled)
        {
            // The pot grows twice as fast as each stake drains because it collects both players'
            // fees. Example with fee 300: after 1.5 seconds the pot is 300 and each stake 150.
            potSize += decreaseCoins * 2f * UnityEngine.Time.deltaTime;
            coins -= decreaseCoins * UnityEngine.Time.deltaTime;
            if (potSize > maximumPotSize)
            {
                potSize = maximumPotSize;
            }
            if (coins < 0)
            {
                coins = 0;
            }
            playerPreviewNodeOwn1vs1.labelCoins.text = ((int)coins).ToString("N0");
            playerPreviewNodeOther1vs1.labelCoins.text = ((int)coins).ToString("N0");
            // Header shows the captured balance minus the fee plus the stake still to drain.
            // Example: 1000 - 300 + 150 = 850 halfway through.
            menuHeader.SetCoinsLabel((int)(initialCoins - GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration.Fee + coins));
            labelPot.text = ((int)potSize).ToString("N0");

            // Exact float equality is reliable here because potSize was just clamped to exactly
            // maximumPotSize.
            if (potSize == maximumPotSize)
            {
                CancelInvoke("PlayCoinAudio");
                countdownEnabled = false;
                timeSinceCoinAnimation = 0f;
				coinMoverOther.Stop();
                coinMoverOwn.Stop();

                // The animation has ended but the payment answer has not arrived, so a spinner
                // covers the wait.
                if (payingEvent)
                {
					ShowSpinner();
                }
            }
            canvasGroupPot.alpha = Mathf.Lerp(canvasGroupPot.alpha, 1f, Time.deltaTime * 2f);
        }
        else
        {
            // A deferred start waits both for the payment answer and for 0.75 seconds after the
            // coin animation stopped.
            if (!payingEvent)
            {
                if (!countdownEnabled)
                {
                    timeSinceCoinAnimation += Time.deltaTime;
                    if (startEventAfterCountdown && timeSinceCoinAnimation > 0.75f)
                    {
                        startEventAfterCountdown = false;
                        TryStartEvent();
                    }
                }
            }
        }
    }

    public void PlayCoinAudio()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.PlayOneShot(audioCoin, false, 1f);
    }

    /// <summary>
    /// Payment may go ahead only when both players exist and neither has left.
    /// </summary>
    bool CanPayEvent()
    {
        return GameEngineSingleton<NetworkManager>.Instance.localPlayer != null && !GameEngineSingleton<NetworkManager>.Instance.localPlayer.leftGame && GameEngineSingleton<NetworkManager>.Instance.opponentPlayer != null && !GameEngineSingleton<NetworkManager>.Instance.opponentPlayer.leftGame;
    }

    /// <summary>
    /// Charges the fee through StartEvent with a reason taken from the match type; success marks
    /// the local fee as paid and tells the opponent, and any failure rolls the screen back as if
    /// nothing was paid.
    /// </summary>
    public void PayEvent()
    {
        if (CanPayEvent())
        {
            payingInvoked = true;
            payingEvent = true;
			// Revenge takes priority over a challenge; with neither, the reason stays Random.
			EventReason reason = EventReason.Random;
			if (isRevenge)
			{
				reason = EventReason.Revenge;
			}
			else if (challengeRequest != null)
			{
				reason = EventReason.Challenge;
			}
			GameEngineSingleton<GameProfile>.Instance.selectedEventReason = reason;
            GameEngineSingleton<PlayerAccount>.Instance.StartEvent(GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration, GameEngineSingleton<NetworkManager>.Instance.opponentPlayer, reason, onReadyToStart: delegate
            {
                payingEvent = false;
                GameEngineSingleton<NetworkManager>.Instance.localPlayer.paidFee = true;
                SendPaid();
            }, 
            _error: delegate
            {
                Debug.LogError("MenuMatch: PayEvent to start event (1)");
                payingEvent = false;
                CancelBeforePaidComplete(); 
            }, onInsufficientCoins: delegate
            {
                Debug.LogError("MenuMatch: PayEvent to start event (2)");
                payingEvent = false;
                CancelBeforePaidComplete();
            });
        }
        else
        {
            CancelBeforePaidComplete();
        }
    }

	/// <summary>
	/// Used when the fee was never charged: it restores the full stakes and the starting balance.
	/// </summary>
	void CancelBeforePaidComplete()
    {
        ShowSpeechBubble(true, "Sorry, had to leave!");
        HideSpinner();
        StopCoinCounter();
        ShowReturnedFee();
        EnableBack();
    }

    /// <summary>
    /// Used when the local player is gone after paying: it shows zero stakes, a full pot and the
    /// balance minus the fee.
    /// </summary>
    void CancelAfterPaidComplete()
    {
        ShowSpeechBubble(true, "Sorry, had to leave!");
        HideSpinner();
        StopCoinCounter();
        ShowDeductedFee();
        EnableBack();
    }

    bool IsLocalPlayerAlive()
    {
        return GameEngineSingleton<NetworkManager>.Instance.localPlayer != null && GameEngineSingleton<NetworkManager>.Instance.localPlayer.connectionState != GameEngineNetworkPlayer.ConnectionState.Disconnected && !GameEngineSingleton<NetworkManager>.Instance.localPlayer.leftGame;
    }

    void ShowDeductedFee()
    {
        playerPreviewNodeOwn1vs1.labelCoins.text = "0";
        playerPreviewNodeOther1vs1.labelCoins.text = "0";
        labelPot.text = (GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration.Fee*2).ToString();
        menuHeader.SetCoinsLabel(initialCoins - GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration.Fee);
    }

    /// <summary>
    /// Runs after the local payment succeeds; depending on which side is still present it rolls
    /// back, refunds through ReturnFee, or sends the "Paid" RPC and checks whether both sides have
    /// paid.
    /// </summary>
    void SendPaid()
    {
        if (GameEngineSingleton<NetworkManager>.Instance.localPlayer == null || GameEngineSingleton<NetworkManager>.Instance.localPlayer.leftGame)
        {
            CancelAfterPaidComplete();
        }
        else if (GameEngineSingleton<NetworkManager>.Instance.opponentPlayer == null || GameEngineSingleton<NetworkManager>.Instance.opponentPlayer.leftGame)
        {
            ShowSpeechBubble(true, "Sorry, had to leave!");
            StopCoinCounter();
            ReturnFee();
        }
        else
        {
            GameEngineSingleton<NetworkManager>.Instance.SendRPC("Paid", null, PhotonTargets.Others);
            TrySendStart();
        }
    }

    /// <summary>
    /// Match properties are the last step before the game starts; pausing the message queue and
    /// leaving the listener list keep later network messages from reaching this menu.
    /// </summary>
    public override void OnMatchPropertiesReceived()
    {
        base.OnMatchPropertiesReceived();
        GameEngineSingleton<NetworkManager>.Instance.PauseMessageQueue();
        GameEngineSingleton<NetworkManager>.Instance.RemoveListener(this);
        TryStartEvent();
    }

    /// <summary>
    /// The opponent's "Paid" RPC sets its flag; whichever of the two payments is recorded second
    /// triggers the property negotiation.
    /// </summary>
    public override void OnNetworkRPC(string message, object param)
    {
        if (message == "Paid")
        {
            GameEngineSingleton<NetworkManager>.Instance.opponentPlayer.paidFee = true;
            TrySendStart();
        }
    }

    /// <summary>
    /// Negotiates match properties only when both players are present and both have paid; otherwise
    /// it refunds or rolls back, or does nothing while a payment is still pending.
    /// </summary>
    void TrySendStart()
    {
        if (GameEngineSingleton<NetworkManager>.Instance.localPlayer == null || GameEngineSingleton<NetworkManager>.Instance.localPlayer.leftGame)
        {
            CancelAfterPaidComplete();
        }
        else if (GameEngineSingleton<NetworkManager>.Instance.opponentPlayer == null || GameEngineSingleton<NetworkManager>.Instance.opponentPlayer.leftGame)
        {
            ShowSpeechBubble(true, "Sorry, had to leave!");
            StopCoinCounter();
            ReturnFee();
        }
		else if (GameEngineSingleton<NetworkManager>.Instance.localPlayer.paidFee && GameEngineSingleton<NetworkManager>.Instance.opponentPlayer.paidFee)
		{
			GameEngineSingleton<NetworkManager>.Instance.NegotiateMatchProperties();
		}
    }

    /// <summary>
    /// Starts the game scene, deferring through startEventAfterCountdown while the pot is still
    /// animating, so the scene never loads mid-animation.
    /// </summary>
    void TryStartEvent()
    {
        if (GameEngineSingleton<NetworkManager>.Instance.localPlayer == null || GameEngineSingleton<NetworkManager>.Instance.localPlayer.leftGame)
        {
            CancelAfterPaidComplete();
        }
        else if (GameEngineSingleton<NetworkManager>.Instance.opponentPlayer == null || GameEngineSingleton<NetworkManager>.Instance.opponentPlayer.leftGame)
        {
            ShowSpeechBubble(true, "Sorry, had to leave!");
            StopCoinCounter();
            ReturnFee();
        }
        else
        {
            if (countdownEnabled)
            {
                startEventAfterCountdown = true;
            }
			else
            {
                GameEngineSingleton<NetworkManager>.Instance.SetBackgroundTimeOut(GameEngineSingleton<PlayerAccount>.Instance.titleData.Network.PhotonBackgroundTimeout);
                // Tells the game to come back to the result menu when the match ends.
                GameEngineSingleton<GameProfile>.Instance.returnToMenuAfterGame = "MenuMatchResult";
                HideSpinner();
                GameEngineSingleton<GameEngineAnalytics>.Instance.DesignEvent("Match:MatchMaking:Start:" + GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration.eventDefinition.eventID, (float)(DateTime.Now - timeStart).TotalSeconds);
                // Example: opponent rank 12 against local rank 9 gives a logged difference of 3.
                int rankDiff = Mathf.Abs(GameEngineSingleton<NetworkManager>.Instance.opponentPlayer.rank - GameEngineSingleton<NetworkManager>.Instance.localPlayer.rank);
                GameEngineSingleton<GameEngineAnalytics>.Instance.DesignEvent("Match:RankDifference:" + GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration.eventDefinition.eventID, rankDiff);
                menuManager.StartGame(menuManager.CurrentMenu, GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration.eventDefinition.levelDefinition.sceneName);
            }
        }
    }



    /// <summary>
    /// Leaves this screen: it aborts an unanswered challenge, cancels every pending Invoke, stops
    /// the search sound and leaves the room before showing the target menu, or first asking for a
    /// relogin.
    /// </summary>
    void ShowMenu(Menu menu, bool relogin = false)
    {
        if (challengeRequest != null && !challengeRejected)
        {
            GameEngineSingleton<NetworkManager>.Instance.SendAbortChallengeRequest(challengeRequest);
        }

        coinMoverOwn.Reset();
        coinMoverOther.Reset();
        CancelInvoke();
        audioSearch.Stop();
        GameEngineSingleton<NetworkManager>.Instance.LeaveRoom();
        if (relogin)
        {
            GameEngineSingleton<PlayerAccount>.Instance.Relogin(menuManager, menu);
        }
        else
        {
            menuManager.ShowMenu(menu);
        }
    }

    /// <summary>
    /// Logs a cancelled search only for a real player in a random or revenge search after more than
    /// 7.5 seconds of waiting.
    /// </summary>
    void CheckWriteCancelEvent()
    {
        if (GameEngineSingleton<Autoplay>.Instance.isAutoplayActive)
        {
            return;
        }

        if(challengeRequest != null)
        {
            return;
        }

        if(timeMatchMaking<=7.5f)
        {
            return;
        }

        int rank = GameEngineSingleton<GameProfile>.Instance.rankDefinition.xpToRank(GameEngineSingleton<PlayerAccount>.Instance.userProfile.xp);
        int equipmentBalance = matchMaker.GetEquipmentBalance();
        // Example: rank 10 with an equipment balance of 2 logs a match rating of 12.
        int ratingRank = rank + equipmentBalance;

        Dictionary<string, object> playerEvent = new Dictionary<string, object>
        {
            {"TimeWaiting", timeMatchMaking},
            {"Rank", rank },
            {"MatchRating", ratingRank },
            { "Event", GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration.eventDefinition.eventID},
        };
        GameEngineSingleton<PlayerAccount>.Instance.WritePlayerEvent("player_cancelled_matchmaking", playerEvent);
    }

    /// <summary>
    /// A connected player whose local side has already left goes to the main menu, otherwise back
    /// to the challenges list; when disconnected, only the analytics cancel event is logged and the
    /// main menu opens.
    /// </summary>
    public void OnBackClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click(true);

		if (GameEngineSingleton<NetworkManager>.Instance.IsConnected())
        {
            CheckWriteCancelEvent();
			if (GameEngineSingleton<NetworkManager>.Instance.localPlayer != null && GameEngineSingleton<NetworkManager>.Instance.localPlayer.leftGame)
            {
                ShowMenu(menuMain);
            }
            else
            {
                ShowMenu(menuOnlineChallenges);
            }
        }
        else
        {
			GameEngineSingleton<GameEngineAnalytics>.Instance.DesignEvent("Match:MatchMaking:Cancel:" + GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration.eventDefinition.eventID, (float)(DateTime.Now - timeStart).TotalSeconds);
            ShowMenu(menuMain);
        }
    }

    /// <summary>
    /// Only this one error code advances the MatchMaker; any other random-join failure is ignored
    /// here.
    /// </summary>
    public override void OnNetworkRoomJoinRandomFailed(int errorCode)
    {
        if (errorCode == 32760)
        {
            matchMaker.Iterate();
        }
    }

    /// <summary>
    /// A failed join restarts a revenge or random search; a challenge gets no retry.
    /// </summary>
    public override void OnNetworkRoomJoinFailed(int errorCode)
    {
        if (isRevenge)
        {
            matchMaker.Revenge();
        }
        else if (challengeRequest == null)
        {
            matchMaker.Start();
        }
    }

    /// <summary>
    /// A remote player joining ends the search; hiding the back button keeps the player from
    /// leaving while the fee sequence that starts 0.4 seconds later runs.
    /// </summary>
    public override void OnNetworkPlayerJoined(NetworkPlayer player)
    {
        if (!player.isLocal)
        {
            opponentFound = true;
            notificationsEnabled = false;
            audioSearch.Stop();
            GameEngineSingleton<GameEngineAudio>.Instance.PlayOneShot(clipStart, false, 1f);
            playerPreviewNodeOther1vs1.Set(player.name, player.rank, player.spriteProfilePicture, player.location);
            playerPreviewNodeOther1vs1.labelCoins.text = GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration.Fee.ToString("N0");
            Invoke("EnableCountdown", 0.4f);
            buttonBack.gameObject.SetActive(false);
        }
    }

    public override void OnNetworkDisconnected()
    {
        if (IsOpen)
        {
            if (GameEngineSingleton<NetworkManager>.Instance.localPlayer != null)
            {
                GameEngineSingleton<NetworkManager>.Instance.localPlayer.leftGame = true;
            }
            GameEngineSingleton<NetworkManager>.Instance.RemoveListener(this);

            // When the screen can still be used, it leaves at once through a relogin; otherwise
            // only the back button is restored so the player is not stuck.
            if (IsInteractable())
            {
                ShowMenu(menuMain, true);
            }
            else
            {
                //Back was potentially used to show menu, need to be clickable again
                buttonBack.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Shows the state before payment: full stakes on both sides, an empty pot and the captured
    /// balance.
    /// </summary>
    void ShowReturnedFee()
    {
        canvasGroupPot.alpha = 1;
        string fee = GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration.Fee.ToString("N0");
        playerPreviewNodeOwn1vs1.labelCoins.text = fee;
        playerPreviewNodeOther1vs1.labelCoins.text = fee;
        labelPot.text = "0";
        menuHeader.SetCoinsLabel(initialCoins);
    }

    /// <summary>
    /// Refunds by reporting a finished event with zero scores through FinishedEvent; the result is
    /// marked as handled and stored on the profile, and the screen shows the returned fee only
    /// after success.
    /// </summary>
    void ReturnFee()
    {
        if (!returnFeeInvoked)
        {
            returnFeeInvoked = true;
            MultiplayerResult result = new MultiplayerResult(MultiplayerResult.Reason.MatchEnd, GameEngineSingleton<NetworkManager>.Instance.localPlayer, GameEngineSingleton<NetworkManager>.Instance.opponentPlayer, 0, 0, false);
            result.resultHandled = true;
            GameEngineSingleton<GameProfile>.Instance.multiplayerResult = result;
            ShowSpinner();
            GameEngineSingleton<PlayerAccount>.Instance.FinishedEvent(GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration, GameEngineSingleton<GameProfile>.Instance.multiplayerResult, false, null, _result: delegate
            {
                StopCoinCounter();
                ShowReturnedFee();
                HideSpinner();
                EnableBack();
            }, _error: delegate
            {
                HideSpinner();
                EnableBack();
            });
        }
    }

    /// <summary>
    /// Stops the animation and cancels every timed step of the pay-and-start sequence, so no late
    /// PayEvent or TryStartEvent fires after a cancel.
    /// </summary>
    void StopCoinCounter()
    {
        countdownEnabled = false;
        coinMoverOther.Reset();
        coinMoverOwn.Reset();
        CancelInvoke("PlayCoinAudio");
        CancelInvoke("PayEvent");
        CancelInvoke("EnableCountdown");
        CancelInvoke("TryStartEvent");
    }

    void EnableBack()
    {
        buttonBack.gameObject.SetActive(true);
    }

    /// <summary>
    /// Marks the leaving player; before payment began it simply restores the stakes, and once the
    /// local fee is paid it rolls back or refunds depending on who is still present.
    /// </summary>
    public override void OnNetworkPlayerDisconnected(NetworkPlayer player)
    {
        if (IsOpen)
        {
            player.leftGame = true;

            if (!payingInvoked)
            {
                ShowSpeechBubble(true, "Sorry, had to leave!");
                StopCoinCounter();
                ShowReturnedFee();
                EnableBack();
            }
            else if (GameEngineSingleton<NetworkManager>.Instance.localPlayer.paidFee)
            {
                if (GameEngineSingleton<NetworkManager>.Instance.localPlayer == null || GameEngineSingleton<NetworkManager>.Instance.localPlayer.leftGame)
                {
                    CancelAfterPaidComplete();
                }
                else if (GameEngineSingleton<NetworkManager>.Instance.opponentPlayer == null || GameEngineSingleton<NetworkManager>.Instance.opponentPlayer.leftGame)
                {
                    ShowSpeechBubble(true, "Sorry, had to leave!");
                    StopCoinCounter();
                    ReturnFee();
                }
            }

            // This flag is reset in OnMenuOpened and set only here.
            if (player == GameEngineSingleton<NetworkManager>.Instance.opponentPlayer)
            {
                autoPlayOpponentDisconnected = true;
            }
        }
    }

    /// <summary>
    /// Picks one of searchPics at random and schedules the next change 0.075 seconds later; an
    /// empty searchPics array cannot be used here.
    /// </summary>
    public void ShowRandomPic()
    {
        int randomIndex = UnityEngine.Random.Range(0, searchPics.Length);
        Sprite randomSprite = searchPics[randomIndex];
        playerPreviewNodeOther1vs1.imagePreview.sprite = randomSprite;
        timeBeforeNextSearchPic = 0.075f;
    }

    /// <summary>
    /// Does nothing when either bubble reference is missing; a null text keeps the previous
    /// message, and the message sound plays only when showing.
    /// </summary>
    void ShowSpeechBubble(bool show, string text = null)
    {
        if (speechBubble != null && speechBubbleText != null)
        {
            speechBubble.gameObject.SetActive(show);
            speechBubbleText.enabled = show;

            if (text != null)
            {
                speechBubbleText.text = text;
            }

            if (show)
            {
                GameEngineSingleton<GameEngineAudio>.Instance.PlayOneShot(audioMessage, false, 1f);
            }
        }
    }

	public override void OnChallengeRequestAborted(GameEngineChallengeRequest challengeRequest_)
    {
    }

    /// <summary>
    /// Reacts only to a rejection matching the pending request by both player ID and uid, and only
    /// once; it shows the reason and leaves through OnBackClicked two seconds later.
    /// </summary>
    public override void OnChallengeRequestRejected(GameEngineChallengeRequest challengeRequest_, string reason)
	{
		base.OnChallengeRequestRejected(challengeRequest_, reason);

        if (challengeRequest == null)
        {
            return;
        }
		if (challengeRequest.playerID == challengeRequest_.playerID && challengeRequest.uid == challengeRequest_.uid && !challengeRejected)
		{
			challengeRejected = true;
			playerPreviewNodeOther1vs1.labelName.text = reason;
			Invoke("OnBackClicked", 2f);
			GameEngineSingleton<GameEngineAudio>.Instance.PlayOneShot(audioClipChallengeRejected, false, 1f);
		}
	}

    /// <summary>
    /// A refusal of a revenge request by the current opponent is handled exactly as if that
    /// opponent had disconnected.
    /// </summary>
    public override void OnChatPrivateMessage(GameEngineChatMessage chatMessage)
    {
        base.OnChatPrivateMessage(chatMessage);

        if (GameEngineSingleton<NetworkManager>.Instance.opponentPlayer != null)
        {
            if (chatMessage.senderPlayerID == GameEngineSingleton<NetworkManager>.Instance.opponentPlayer.playFabId)
            {
                if (chatMessage.message == Defs.kRevengeRequestNo)
                {
                    OnNetworkPlayerDisconnected(GameEngineSingleton<NetworkManager>.Instance.opponentPlayer);
                }
            }
        }
    }
}
