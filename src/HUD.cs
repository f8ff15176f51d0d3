/*
 * Runs the in-game heads-up display. Awake maps the left and right player panels to the local
 * player and the opponent. Update then refreshes the local time and score labels each frame, and
 * the turn setter colours the player names. Rewards unlocked through Items are queued as bubbles
 * and shown one at a time. Pause, record, summary, profile and dialog menus go through the global
 * menu manager, and the chat list is rebuilt each time it opens. Under autoplay the HUD presses
 * its own buttons at random, and OnBackToMenu removes the Items callback before the scene changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Rewired;
using UnityEngine.SceneManagement;

public class HUD : MonoBehaviour
{
    /// <summary>
    /// Cached from Global.global in Awake; Update and the menu handlers read the game, pause state
    /// and menu manager through it.
    /// </summary>
    Global global;

    public GameObject panelTopBar;

    public GameObject panelBottomSummarySinglePlayerBar;
    public GameObject panelBottomSummaryMultiplayerBar;
    public GameObject panelBottomPrepareBar;

    public Color colorActive;
    public Color colorWaiting;

    /// <summary>
    /// True while the opponent's connection warning is up; ShowOpponentConnectionIssue acts only
    /// when the requested state differs from this.
    /// </summary>
    bool showingConnectIssues;
    /// <summary>
    /// Once false, requests to hide the connection warning are ignored, so a warning already
    /// showing stays up.
    /// </summary>
    bool allowConnectIssue;

    public Button buttonPause;
    public Button buttonCamera;
    public Button buttonRecord;
    public Button buttonTaunt;

    public Button buttonLocalProfile;
    public Button buttonOpponentProfile;

    public MenuPrepare menuPrepare;
    public MenuPause menuPause;
    public MenuSummary menuSummary;
    public MenuSummaryMultiplayer menuSummaryMultiplayer;
    public MenuRecord menuRecord;
    public MenuPlayerProfilePopup menuPlayerProfilePopup;

    public RewardBubble rewardBubblePrefab;
    public GameEngineItemDefinition editorTestReward;
    /// <summary>
    /// FIFO queue of bubbles created inactive by ShowRewardBubble; Update takes one off the front
    /// whenever activeRewardBubble is null.
    /// </summary>
    public List<RewardBubble> rewardBubbles;
    public RewardBubble activeRewardBubble;
    public Transform rewardBubbleCanvas;

    public Transform swipeImage;

    /// <summary>
    /// The last values written to the local labels. Awake sets them to -1, so the first Update
    /// always writes time and score for any non-negative game time.
    /// </summary>
    int lastMin;
    int lastSec;
    int lastScore;

    public DialogTutor prefabDialog;

    public PlayerInfo playerInfoLeft;
    public PlayerInfo playerInfoRight;
    /// <summary>
    /// Aliases for playerInfoLeft or playerInfoRight, set in Awake. Every other method goes through
    /// these rather than the left and right fields.
    /// </summary>
    public PlayerInfo playerInfoLocal;
    public PlayerInfo playerInfoOpponent;
    public bool isMultiplayerGame;
    public GameObject panelTurnPlay;
    public GameObject panelTurnWait;

    DialogTutor dialog;

    bool isOpponentTurn_;
    /// <summary>
    /// Setting this only recolours the name labels; ShowTurn must be called separately to show the
    /// turn panels.
    /// </summary>
    public bool isOpponentTurn
    {
        get { return isOpponentTurn_; }
        set
        {
            isOpponentTurn_ = value;

            if (GameEngineSingleton<Autoplay>.Instance.isAutoplayActive)
            {
                Debug.Log("HUD::ChangeTurn, isOpponentTurn: " + isOpponentTurn_);
            }

            // In single player only the local name changes, and it always takes the waiting
            // colour.
            if (!GameEngineSingleton<NetworkManager>.Instance.IsMultiPlayer())
            {
                playerInfoLocal.labelName.color = GameEngineSingleton<GameProfile>.Instance.colorWaiting;
            }
            else
            {
                // In multiplayer the player whose turn it is gets colorPlaying and the other gets
                // colorWaiting.
                if (isOpponentTurn_)
                {
                    if (playerInfoOpponent != null)
                        playerInfoOpponent.labelName.color = GameEngineSingleton<GameProfile>.Instance.colorPlaying;
                    playerInfoLocal.labelName.color = GameEngineSingleton<GameProfile>.Instance.colorWaiting;
                }
                else
                {
                    if (playerInfoOpponent != null)
                        playerInfoOpponent.labelName.color = GameEngineSingleton<GameProfile>.Instance.colorWaiting;
                    playerInfoLocal.labelName.color = GameEngineSingleton<GameProfile>.Instance.colorPlaying;
                }
            }
        }
    }
    
    /// <summary>
    /// Runs before Start, so the local and opponent panels are assigned before Start or any other
    /// method uses them.
    /// </summary>
    void Awake()
    {
        panelTurnPlay.gameObject.SetActive(false);
        panelTurnWait.gameObject.SetActive(false);

        global = Global.global;

        lastMin = -1;
        lastSec = -1;
        lastScore = -1;

        allowConnectIssue = true;

        panelChat.gameObject.SetActive(false);

        rewardBubbles = new List<RewardBubble>();

        isMultiplayerGame = GameEngineSingleton<NetworkManager>.Instance.IsMultiPlayer();

        // Single player hides the right panel. Its aliases still point at real panels, so the
        // opponent calls that follow don't hit null.
        if (!isMultiplayerGame)
        {
            playerInfoLocal = playerInfoLeft;
            playerInfoOpponent = playerInfoRight;

            playerInfoOpponent.gameObject.SetActive(false);
        }
        else
        {
            // The master client always sits on the left. Both machines therefore show the same
            // player on the same side, with the local and opponent aliases swapped.
            if (GameEngineSingleton<NetworkManager>.Instance.localPlayer.photonPlayer.IsMasterClient)
            {
                playerInfoLocal = playerInfoLeft;
                playerInfoOpponent = playerInfoRight;
            }
            else
            {
                playerInfoLocal = playerInfoRight;
                playerInfoOpponent = playerInfoLeft;
            }

            playerInfoOpponent.labelScore.text = "0";
        }

        // Both sides ease toward the waiting colour by default. Update lerps the score label
        // toward teamColor, so this sets the colour the score settles on.
        playerInfoLocal.teamColor = GameEngineSingleton<GameProfile>.Instance.colorWaiting;
        playerInfoOpponent.teamColor = GameEngineSingleton<GameProfile>.Instance.colorWaiting;

        // Only Domination and CaptureTheRamp events override the team colours; other event modes
        // and no event keep the waiting colour.
        if (GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration != null)
        {
            switch (GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration.eventDefinition.eventGameMode)
            {
                case GameMode.Domination:
                case GameMode.CaptureTheRamp:

                    playerInfoLocal.labelScore.color = GameEngineSingleton<GameProfile>.Instance.colorDominationTeamLocal;
                    playerInfoLocal.labelTime.color = GameEngineSingleton<GameProfile>.Instance.colorDominationTeamLocal;
                    playerInfoLocal.imageScore.color = GameEngineSingleton<GameProfile>.Instance.colorDominationTeamLocal;

                    playerInfoLocal.teamColor = GameEngineSingleton<GameProfile>.Instance.colorDominationTeamLocal;

                    playerInfoOpponent.labelScore.color = GameEngineSingleton<GameProfile>.Instance.colorDominationTeamOpponent;
                    playerInfoOpponent.labelTime.color = GameEngineSingleton<GameProfile>.Instance.colorDominationTeamOpponent;
                    playerInfoOpponent.imageScore.color = GameEngineSingleton<GameProfile>.Instance.colorDominationTeamOpponent;

                    playerInfoOpponent.teamColor = GameEngineSingleton<GameProfile>.Instance.colorDominationTeamOpponent;

                    break;
            }
        }

        playerInfoLocal.labelScore.text = "0";

        // The subscription lasts until UnregisterCallbacks; OnBackToMenu calls it before loading
        // the menu scene.
        GameEngineSingleton<Items>.Instance.onItemUnlockedByReward += OnRewardItemUnlocked;
        // No selected game mode plays as Training (as in Game.Awake), so it counts as a game played.
        if (GameEngineSingleton<GameProfile>.Instance.selectedGameModeDefinition == null
            || GameEngineSingleton<GameProfile>.Instance.selectedGameModeDefinition.gameMode != GameMode.Tutorial)
        {
            GameEngineSingleton<Items>.Instance.AccountForReward(RewardConditionType.GamesPlayed);
        }

        // A tutorial counts only as TutorialStarted, never as GamesPlayed, because the two
        // conditions are exact opposites.
        if (GameEngineSingleton<GameProfile>.Instance.selectedGameModeDefinition != null
            && GameEngineSingleton<GameProfile>.Instance.selectedGameModeDefinition.gameMode == GameMode.Tutorial)
        {
            GameEngineSingleton<Items>.Instance.AccountForReward(RewardConditionType.TutorialStarted);
        }
    }

    /// <summary>
    /// Deactivating a panel and then activating it in the same call runs OnDisable and OnEnable on
    /// its components, so a panel that is already showing starts over.
    /// </summary>
    public void ShowTurn()
    {
        if (isOpponentTurn)
        {
            panelTurnPlay.gameObject.SetActive(false);

            panelTurnWait.gameObject.SetActive(false);
            panelTurnWait.gameObject.SetActive(true);
        }
        else
        {
            panelTurnWait.gameObject.SetActive(false);

            panelTurnPlay.gameObject.SetActive(false);
            panelTurnPlay.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Refreshes the opponent time label from the current game time. This has no effect once
    /// SetInvalidOpponentTime has locked the label.
    /// </summary>
    public void SetIsMultiplayer(bool multi)
    {
        isMultiplayerGame = multi;

        SetOpponentTime((int)Global.global.game.time);
    }

    /// <summary>
    /// Must run before this HUD goes away, or Items would keep calling OnRewardItemUnlocked on it.
    /// </summary>
    public void UnregisterCallbacks()
    {
        GameEngineSingleton<Items>.Instance.onItemUnlockedByReward -= OnRewardItemUnlocked;
    }

    /// <summary>
    /// Only creates and queues the bubble; Update shows it when no other bubble is active.
    /// </summary>
    public void ShowRewardBubble(GameEngineItemDefinition reward)
    {
        RewardBubble rewardBubble = GameObject.Instantiate(rewardBubblePrefab.gameObject, Vector3.zero, Quaternion.identity).GetComponent<RewardBubble>();
        rewardBubble.transform.SetParent(rewardBubbleCanvas, false);
        rewardBubble.rewardItem = reward;

        // Kept inactive until Update takes it off the queue, so queued bubbles don't appear all at
        // once.
        rewardBubble.gameObject.SetActive(false);

        rewardBubbles.Add(rewardBubble);
    }

    /// <summary>
    /// Starts a pulse that Update eases back: the score label shrinks from 1.5 to 1 at one unit per
    /// second (about 0.5 s), and its colour lerps from colorPlaying back to teamColor.
    /// </summary>
    public void ScoreChanged()
    {
        playerInfoLocal.labelScore.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
        playerInfoLocal.labelScore.color = GameEngineSingleton<GameProfile>.Instance.colorPlaying;
    }

    /// <summary>
    /// Freezes the opponent display at match end. It hides the warning, shows 0:00 and locks the
    /// label so that later SetOpponentTime calls are ignored.
    /// </summary>
    public void SetInvalidOpponentTime(bool disableConnectionIssue = false)
    {
        if (playerInfoOpponent != null)
        {
            ShowOpponentConnectionIssue(false);
            playerInfoOpponent.labelTime.text = "0:00";
        }

        // Never cleared here, so the lock lasts for the rest of this HUD's life.
        opponentTimeLabelLocked = true;
        // Goes through the property setter, so the names are recoloured as if it were the local
        // player's turn.
        isOpponentTurn = false;

        // This runs after the hide call above, so that hide still went through. Only later hide
        // requests are blocked.
        if (disableConnectionIssue)
        {
            allowConnectIssue = false;
        }
    }

    /// <summary>
    /// Show true turns the warning on and starts a one-second blink. Show false hides it and puts
    /// the time label back.
    /// </summary>
    public void ShowOpponentConnectionIssue(bool show = true)
    {
        // After allowConnectIssue is cleared, hide requests stop here, but show requests still go
        // through.
        if (!show && !allowConnectIssue)
            return;

        // True only on the change from hidden to shown, so repeated show calls neither restart nor
        // stack the blink.
        bool startBlink = show && show != showingConnectIssues;
        if (show != showingConnectIssues)
        {
            playerInfoOpponent.connectIssue.gameObject.SetActive(show);
            playerInfoOpponent.labelTime.gameObject.SetActive(!show);

            // Any change of state cancels a running blink. A hide therefore stops the blinking and
            // leaves the warning off.
            CancelInvoke("BlinkConnectionIssue");
            showingConnectIssues = show;
        }

        if (startBlink)
        {
            // Started only when the warning comes up, so repeated calls don't add more blinks.
            InvokeRepeating("BlinkConnectionIssue", 1f, 1f);
        }
    }

    /// <summary>
    /// Called by InvokeRepeating; each call flips the warning's active state, giving one second on
    /// and one second off.
    /// </summary>
    void BlinkConnectionIssue()
    {
        playerInfoOpponent.connectIssue.gameObject.SetActive(!playerInfoOpponent.connectIssue.gameObject.GetActive());
    }

    /// <summary>
    /// Redraws the labels only when their values change, animates the score label, releases queued
    /// reward bubbles, and drives autoplay input.
    /// </summary>
    public void Update()
    {
        Game game = global.game;

        // The game time is cut to whole seconds first. For example, 125.7 gives min 2 and sec 5,
        // which shows as "2:05".
        int min = (int)game.time / 60;
        int sec = (int)game.time % 60;

        Text label;

        if (min != lastMin
            ||
            sec != lastSec)
        {
            label = playerInfoLocal.labelTime;
            label.text = string.Format("{0}:{1:00}", min, sec);
            lastMin = min;
            lastSec = sec;
        }

        // From here on, label is the score label; the scale and colour easing below apply to the
        // score, not the time.
        label = playerInfoLocal.labelScore;
        if (game.score.Value != lastScore)
        {
            label.text = game.score.Value.ToString();
            lastScore = game.score.Value;
        }

        // Undoes the 1.5 scale set by ScoreChanged, at one unit per second and clamped at 1, so
        // the shrink takes about half a second.
        Vector3 s = label.transform.localScale;
        if (s.x > 1)
        {
            s.x -= Time.deltaTime;
            if (s.x < 1)
                s.x = 1;
            label.transform.localScale = new Vector3(s.x, s.x, s.x);
        }

        // Eases the score colour toward the team colour every frame. The step is deltaTime*3, so
        // most of the change happens within a second.
        label.color = Color.Lerp(label.color, playerInfoLocal.teamColor, Time.deltaTime * 3);

        // At most one bubble is active at a time. The next one starts only once activeRewardBubble
        // is null again.
        if (rewardBubbles.Count > 0
            &&
            activeRewardBubble == null)
        {
            activeRewardBubble = rewardBubbles[0];
            rewardBubbles.RemoveAt(0);

            activeRewardBubble.gameObject.SetActive(true);
            activeRewardBubble.Show();
        }

        // Autoplay sends simulated input at random. The pause, chat and taunt chances below are
        // rolled independently each frame.
        if (GameEngineSingleton<Autoplay>.Instance.isAutoplayActive)
        {
            // Roughly a 1-in-1000 chance per frame in single player and 1-in-100000 in
            // multiplayer, and never while a tutor dialog is open.
            if (buttonPause.gameObject.GetActive()
            && buttonPause.IsInteractable()
            && !dialogActive
            && UnityEngine.Random.Range(0, isMultiplayerGame ? 100000 : 1000) == 1)
            {
                OnPauseClicked();
            }

            if (panelChat.gameObject.activeSelf)
            {
                List<Chat> chatDefinitions = GameEngineSingleton<GameProfile>.Instance.chatDefinitions;
                foreach (Chat chatDefinition in chatDefinitions)
                {
                    // Each unlocked chat gets its own 1-in-Count roll, and the loop goes on after
                    // a message is sent and the panel is closed.
                    if (chatDefinition.itemPackDefinition.unlocked
                        && UnityEngine.Random.Range(0, chatDefinitions.Count) == 1)
                    {
                        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);

                        Global.global.game.PerformChatMessage(chatDefinition);
                        panelChat.gameObject.SetActive(false);
                    }
                }
            }
            else
            if (buttonTaunt.interactable
            && buttonTaunt.IsActive()
            && UnityEngine.Random.Range(0, 500) == 1)
            {
                // Runs only when the chat panel is closed, with a 1-in-500 chance per frame, and
                // opens the chat panel.
                OnTauntClicked();
            }
        }
    }

    /// <summary>
    /// The left panel belongs to the master client. Single player shows the local user's own
    /// profile, and a non-master client sees the opponent's PlayFab id here.
    /// </summary>
    public void OnLeftProfileClicked()
    {
        if (menuPlayerProfilePopup != null
            &&
            !menuPlayerProfilePopup.IsOpen)
        {
            if (!GameEngineSingleton<PlayerAccount>.Instance.IsUserLoggedIn()
            || global.isPaused)
            {
                return;
            }

            // Each branch returns without a click sound if the profile or player it needs is still
            // null.
            if (!isMultiplayerGame)
            {
                if (GameEngineSingleton<PlayerAccount>.Instance.userProfile == null)
                    return;
                menuPlayerProfilePopup.playerID = GameEngineSingleton<PlayerAccount>.Instance.userProfile.userPlayerAccountID;
            }
            else 
            {
                if (GameEngineSingleton<NetworkManager>.Instance.localPlayer == null
                    || GameEngineSingleton<NetworkManager>.Instance.localPlayer.photonPlayer == null)
                    return;

                // The master client sits on the left, so the left panel is the local account; on
                // the other client it is the opponent.
                if (GameEngineSingleton<NetworkManager>.Instance.localPlayer.photonPlayer.IsMasterClient)
                {
                    if (GameEngineSingleton<PlayerAccount>.Instance.userProfile == null)
                        return;
                    menuPlayerProfilePopup.playerID = GameEngineSingleton<PlayerAccount>.Instance.userProfile.userPlayerAccountID;
                }
                else
                {
                    if (GameEngineSingleton<NetworkManager>.Instance.opponentPlayer == null)
                        return;
                    menuPlayerProfilePopup.playerID = GameEngineSingleton<NetworkManager>.Instance.opponentPlayer.playFabId;
                }
            }

            GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
            Global.global.menuManager.PushMenu(menuPlayerProfilePopup);
        }
    }

    /// <summary>
    /// Pops the top menu only if the profile popup is open, assuming the popup is what is on top.
    /// </summary>
    public void HideProfile()
    {
        if (menuPlayerProfilePopup != null 
            &&
            menuPlayerProfilePopup.IsOpen)
        {
            Global.global.menuManager.PopMenu();
        }
    }

    /// <summary>
    /// The mirror of OnLeftProfileClicked: the right panel shows the non-master player, and single
    /// player does nothing.
    /// </summary>
    public void OnRightProfileClicked()
    {
        if (GameEngineSingleton<PlayerAccount>.Instance.IsUserLoggedIn()
            && !global.isPaused)
        {
            // In single player the right panel is hidden, so there is no profile to show.
            if (!isMultiplayerGame)
            return;

            GameEngineSingleton<GameEngineAudio>.Instance.Click(false);

            // A non-master client sits on the right, so its own account is shown; on the master
            // client the right panel is the opponent.
            if (!GameEngineSingleton<NetworkManager>.Instance.localPlayer.photonPlayer.IsMasterClient)
            {
                if (GameEngineSingleton<PlayerAccount>.Instance.userProfile == null)
                    return;
                menuPlayerProfilePopup.playerID = GameEngineSingleton<PlayerAccount>.Instance.userProfile.userPlayerAccountID;
            }
            else
            {
                if (GameEngineSingleton<NetworkManager>.Instance.opponentPlayer == null)
                    return;
                menuPlayerProfilePopup.playerID = GameEngineSingleton<NetworkManager>.Instance.opponentPlayer.playFabId;
            }
            Global.global.menuManager.PushMenu(menuPlayerProfilePopup);
        }
    }

    /// <summary>
    /// Toggles the chat panel. Opening it rebuilds the whole list from the current chat
    /// definitions, with section headers.
    /// </summary>
    public void OnTauntClicked()
    {
        if (panelChat.gameObject.activeSelf)
        {
            panelChat.gameObject.SetActive(false);
        }
        else
        {
            GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
            panelChat.gameObject.SetActive(true);

            Canvas.ForceUpdateCanvases();

            // Clears the previous list so entries and headers don't pile up when the panel is
            // opened again.
            GameEngineMisc.DestroyChildGameObjects(scrollRectChat.content.transform);

            // Sorts a copy, so the order of GameProfile.chatDefinitions itself is left unchanged.
            List<Chat> chatDefinitions = new List<Chat>(GameEngineSingleton<GameProfile>.Instance.chatDefinitions);

            // Unlocked chats come first. Within each group the most recently used come first
            // (lastUsed descending), and ties are ordered by text.
            chatDefinitions.Sort(
                delegate(Chat x, Chat y)
                {
                    if (x.itemPackDefinition.unlocked && !y.itemPackDefinition.unlocked)
                        return -1;
                    else if (!x.itemPackDefinition.unlocked && y.itemPackDefinition.unlocked)
                        return 1;

                    int res = y.lastUsed.CompareTo(x.lastUsed);
                    if (res == 0)
                        return x.text.CompareTo(y.text);
                    return res;
                }
            );

            // The headers rely on the sort order: a used chat heads the list only if one exists,
            // then unused unlocked chats follow, then locked ones. Each header is added at most
            // once.
            bool first = true;
            bool availableHeaderSet = false;
            bool lockedHeaderSet = false;
            foreach (Chat chat in chatDefinitions)
            {
                ChatMessage chatMessage = null;

                // "Recently Used" appears only when the first chat has been used, since
                // DateTime.MinValue means it never has. Checking first alone is enough because the
                // sort puts used chats first.
                if (first
                && chat.lastUsed != DateTime.MinValue)
                {
                    ChatMessageHeader chatMessageHeader = GameObject.Instantiate(prefabChatMessageHeader.gameObject, scrollRectChat.content, false).GetComponent<ChatMessageHeader>();
                    chatMessageHeader.labelHeader.text = "Recently Used";
                }
                else
                if (!availableHeaderSet && chat.itemPackDefinition.unlocked && chat.lastUsed == DateTime.MinValue)
                {
                    ChatMessageHeader chatMessageHeader = GameObject.Instantiate(prefabChatMessageHeader.gameObject, scrollRectChat.content, false).GetComponent<ChatMessageHeader>();
                    chatMessageHeader.labelHeader.text = "Available chats";
                    availableHeaderSet = true;
                }
                else
                if (!lockedHeaderSet && !chat.itemPackDefinition.unlocked)
                {
                    ChatMessageHeader chatMessageHeader = GameObject.Instantiate(prefabChatMessageHeader.gameObject, scrollRectChat.content, false).GetComponent<ChatMessageHeader>();
                    chatMessageHeader.labelHeader.text = "Locked chats";
                    lockedHeaderSet = true;
                }

                chatMessage = GameObject.Instantiate(prefabChatMessage.gameObject, scrollRectChat.content, false).GetComponent<ChatMessage>();
                chatMessage.SetChat(chat);
                // Since C# 5 the foreach variable is new on each pass, so each button's lambda
                // keeps its own chat. Clicking a locked chat does nothing.
                chatMessage.GetComponent<Button>().onClick.AddListener(() =>
                {
                    if (chat.itemPackDefinition.unlocked)
                    {
                        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);

                        Global.global.game.PerformChatMessage(chat);
                        panelChat.gameObject.SetActive(false);

                        chat.Save();
                    }
                });

                first = false;
            }

            // Stops automatic up navigation on the first row and down navigation on the last row,
            // so focus cannot move past either end of the list.
            if (scrollRectChat.content.childCount > 0)
            {
                scrollRectChat.content.GetChild(0).GetComponent<GameEngineFocusable>().upAuto = false;
                scrollRectChat.content.GetChild(scrollRectChat.content.childCount - 1).GetComponent<GameEngineFocusable>().downAuto = false;
            }

            // Resets the scroll to the top and gives input focus to the first row, which is a
            // header whenever a header was added.
            scrollViewChat.Scroll(GameEngineScrollView.ScrollTo.Top, true);
            scrollViewChat.verticalNormalizedPosition = 1.0f;
            GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = scrollRectChat.content.GetChild(0).gameObject;
        }
    }

    /// <summary>
    /// Handler for Items.onItemUnlockedByReward; only items flagged rewardShowMessageOnUnlock get a
    /// bubble.
    /// </summary>
    public void OnRewardItemUnlocked(GameEngineItemDefinition rewardItem)
    {
        if (rewardItem.rewardShowMessageOnUnlock)
        {
            ShowRewardBubble(rewardItem);
        }
    }

    public ScrollRect scrollRectChat;
    public GameEngineScrollView scrollViewChat;

    public RectTransform panelChat;
    public ChatMessage prefabChatMessage;
    public ChatMessageHeader prefabChatMessageHeader;

    public void ShowPauseRecordCameraButtons(bool show)
    {
        buttonPause.gameObject.SetActive(show);
        buttonRecord.gameObject.SetActive(show);
        buttonCamera.gameObject.SetActive(show);
    }

    /// <summary>
    /// Removes the taunt button from the scene at start and hides both connection-warning icons
    /// until ShowOpponentConnectionIssue turns one on.
    /// </summary>
    public void Start()
    {
        GameEngineSingleton<GameEngine>.Initialize();

        buttonTaunt.gameObject.SetActive(false);
        GameObject.Destroy(buttonTaunt.gameObject);

        playerInfoOpponent.connectIssue.gameObject.SetActive(false);
        playerInfoLocal.connectIssue.gameObject.SetActive(false);
    }

    public void SetOpponentScore(int score)
    {
        if (playerInfoOpponent != null)
        {
            playerInfoOpponent.labelScore.text = score.ToString();
        }
    }

	/// <summary>
	/// Reads the opponent's time back from its "m:ss" label and adds Defs.kExtraTime. For example,
	/// "1:30" becomes 90 seconds plus kExtraTime.
	/// </summary>
	public void AddOpponentExtraTime()
	{
        if (playerInfoOpponent != null)
        {
            string currentTime = playerInfoOpponent.labelTime.text;
            string[] timeParts = currentTime.Split(':');

            if (timeParts.Length == 2)
            {
                // int.Parse throws if either part is not a number; only labels that split into
                // exactly two parts reach this line.
                int time = int.Parse(timeParts[0]) * 60 + int.Parse(timeParts[1]) + (int)Defs.kExtraTime;

                SetOpponentTime(time);
            }
        }
    }

    /// <summary>
    /// Writes seconds as "m:ss", so 75 becomes "1:15", and stores opponentTime. Nothing changes
    /// once SetInvalidOpponentTime has locked the label.
    /// </summary>
    public void SetOpponentTime(int time)
    {
        if (!opponentTimeLabelLocked
            &&
            playerInfoOpponent != null)
        {
            int min = time / 60;
            int sec = time % 60;

            playerInfoOpponent.labelTime.text = string.Format("{0}:{1:00}", min, sec);

            opponentTime = time;
        }
    }

    /// <summary>
    /// Set by SetInvalidOpponentTime and never cleared; it also blocks SetIsMultiplayer and
    /// AddOpponentExtraTime, which go through SetOpponentTime.
    /// </summary>
    bool opponentTimeLabelLocked;
    /// <summary>
    /// The last opponent time in seconds written to the label; it is not updated while the label is
    /// locked.
    /// </summary>
    public float opponentTime;

    /// <summary>
    /// The guard stops a second pause or a second pause menu from being pushed. The game is paused
    /// before the menu is pushed.
    /// </summary>
    public void OnPauseClicked()
    {
        if (global.isPaused
            || menuPause.IsOpen)
            return;

        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
        global.Pause();

        global.menuManager.PushMenu(menuPause);
    }

    /// <summary>
    /// Toggles the record menu, and does nothing while the pause menu is on top.
    /// </summary>
    public void OnRecordClicked()
    {
        if (global.menuManager.CurrentMenu == menuPause)
            return;

        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);

        // Closing the record view stops playback, unpauses the game, clears the menu and sets the
        // engine location back to "Game".
        if (global.menuManager.CurrentMenu == menuRecord)
        {
            menuRecord.OnPlayback(false);
            Game.SetPause(false);

            global.menuManager.ShowMenu(null);

            GameEngineSingleton<GameEngine>.Instance.location = "Game";
        }
        else
        {
            ShowRecordMenu();
        }
    }

    public void ShowStartMenu()
    {
        global.menuManager.ShowMenu(menuPrepare);
    }

    public void ShowRecordMenu()
    {
        menuRecord.OnPlayback(true);

        global.menuManager.ShowMenu(menuRecord);
    }

    public void OnRestartClicked()
    {
        global.Restart();
    }

	/// <summary>
	/// Checks only the multiplayer summary; an open single-player summary returns false.
	/// </summary>
	public bool IsSummaryOpen()
	{
        return menuSummaryMultiplayer != null && menuSummaryMultiplayer.IsOpen;
	}

    public void OnQualityClicked()
    {
        GameEngineSingleton<GameEngineQuality>.Instance.NextQualityLevel();
        Debug.Log("set quality: " + GameEngineSingleton<GameEngineQuality>.Instance.GetQualityLevelName());
    }

    /// <summary>
    /// Opens the summary for the current mode once, then stops game sounds and rail collision.
    /// </summary>
    public void ShowSummary()
    {
        if (GameEngineSingleton<Autoplay>.Instance.isAutoplayActive)
        {
            Debug.Log("HUD::ShowSummary, IsMultiplayer: " + GameEngineSingleton<NetworkManager>.Instance.IsMultiPlayer());
        }

        if (isMultiplayerGame)
        {
            if (GameEngineSingleton<Autoplay>.Instance.isAutoplayActive)
            {
                Debug.Log("HUD::ShowSummary, menuSummaryMultiplayer.IsOpen: " + menuSummaryMultiplayer.IsOpen);
            }

            // The opponent time is frozen before the open check, so it is frozen even if the
            // summary is already up.
            SetInvalidOpponentTime();

            if (menuSummaryMultiplayer.IsOpen)
                return;

            // A pending leave is cancelled before the multiplayer summary opens.
            global.gameSynchronizer.CancelLeaveGame();
            global.menuManager.ShowMenu(menuSummaryMultiplayer);
        }
        else
        {
            if (menuSummary.IsOpen)
                return;

            global.menuManager.ShowMenu(menuSummary);
        }

        // Not reached when the summary was already open, so sounds are stopped only on the first
        // call.
        global.game.StopAllSounds();
        global.game.StopRailCollide();
    }

    public bool IsMultiplayerSummaryOpen()
    {
        return menuSummaryMultiplayer != null && menuSummaryMultiplayer.IsOpen;
    }

    public void OnCameraButtonChanged()
    {
    }

    public void ShowDialogButton()
    {
    }

    /// <summary>
    /// True from ShowDialog until either dialog button handler runs; while true, autoplay won't
    /// press pause.
    /// </summary>
    bool dialogActive;
    /// <summary>
    /// Creates a new dialog on every call and pushes it onto the menu stack. The right button calls
    /// OnOK and the left button calls OnBackToMenu.
    /// </summary>
    public void ShowDialog(string title, List<string> texts, bool alreadyShown, string buttonText = "继续", bool enableBackToMenuButton = false)
    {
        dialog = GameObject.Instantiate(prefabDialog.gameObject).GetComponent<DialogTutor>();

        dialog.labelButtonLeft.text = "返回";
        dialog.labelButtonRight.text = buttonText;
        dialog.enableBackToMenuButton = enableBackToMenuButton;

        dialog.alreadyShown = alreadyShown;

        dialog.labelHeader.text = title;
        dialog.labelTitle.text = string.Empty;
        dialog.onRightButton = OnOK;
        dialog.onLeftButton = OnBackToMenu;
        dialog.texts = texts;

        global.menuManager.PushMenu(dialog);

        dialogActive = true;

        if (GameEngineSingleton<Autoplay>.Instance.isAutoplayActive)
        {
            Debug.Log("DialogTutor::OnMenuOpened");

            // Autoplay presses a random button after 0.5 to 5 seconds, choosing left or right with
            // equal odds (values below 50 out of 0 to 99).
            float delay = UnityEngine.Random.Range(0.5f, 5f);

            if (UnityEngine.Random.Range(0, 100) < 50)
            {
                dialog.Invoke("OnLeftButtonClicked", delay);
            }
            else
            {
                dialog.Invoke("OnRightButtonClicked", delay);
            }
        }
    }

    /// <summary>
    /// Leaves the match for the menu scene. Time scale is reset first, because a scene load does
    /// not change Time.timeScale.
    /// </summary>
    public void OnBackToMenu(Dialog dialog)
    {
        Time.timeScale = 1.0f;
        // Removes the Items callback and the game's delegates so that neither refers to objects in
        // the scene being unloaded.
        global.hud.UnregisterCallbacks();
        global.game.RemoveDelegates();

        dialogActive = false;

        SceneManager.LoadScene("Menu");
    }

    public void OnOK(Dialog dialog)
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);

        // Clears both sticks and buttons 1 to 3, so input captured while the dialog was open does
        // not carry into play.
        global.game.joypad.joyL = Vector2.zero;
        global.game.joypad.joyR = Vector2.zero;

        global.game.joypad.ButtonReset(1);
        global.game.joypad.ButtonReset(2);
        global.game.joypad.ButtonReset(3);

        dialogActive = false;
    }
}
