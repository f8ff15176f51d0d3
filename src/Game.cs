using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Match controller of a level scene, reached as Global.global.game. It keeps the game clock and the
/// round (intro, countdown, time left, end of run), turns the local player's joypad into board and
/// skater moves, counts tricks, spins, grinds, multipliers and ramp domination into the score, shows
/// the trick texts, and feeds the replay Recorder. In multiplayer it is the GameSynchronizer listener
/// and keeps the opponent informed through it; only the player who has the turn skates.
/// </summary>
public class Game : MonoBehaviour, IGameSynchronizerListener
{
    #region game clock
    /// <summary>
    /// Game time of this frame (of this step inside FixedUpdate); 0 while paused or replaying.
    /// </summary>
    public static float deltaTime
    {
        get { return (paused || playbackModeActive) ? 0f : Time.deltaTime; }
    }

    /// <summary>
    /// deltaTime relative to a 60 fps frame: 1 at 60 fps, 2 at 30 fps.
    /// </summary>
    public static float deltaTimeFactor
    {
        get { return deltaTime * 60f; }
    }

    public static bool playbackModeActive;

    // Static like Time.timeScale, so a pause outlives a scene reload until SetPause(false).
    static bool paused;
    static Game instance;

    public static void SetPause(bool pause)
    {
        paused = pause;

        // In multiplayer the engine time keeps running so the match stays in step (see Global.Pause).
        if (!NetworkManager.Instance.IsMultiPlayer(false))
        {
            Time.timeScale = pause ? 0f : 1f;
        }
    }

    /// <summary>
    /// Plays the clip and stores it in the Recorder's current frame, so the replay plays it too.
    /// </summary>
    public static void PlayRecordableAudioClip(AudioClip audioClip, Vector3 position, float volume = 1f)
    {
        if (audioClip == null || playbackModeActive)
        {
            return;
        }

        AudioSource.PlayClipAtPoint(audioClip, position, volume);

        if (instance != null && instance.recorder != null)
        {
            instance.recorder.RecordAudioClip(audioClip, volume);
        }
    }
    #endregion

    [Header("Scene")]
    public Joypad joypad;
    public Recorder recorder;
    public SpawnPointController spawnPointController;
    public StartPosition startPositionPlayer1;
    public StartPosition startPositionPlayer2;
    /// <summary>
    /// Resources prefab of the PlayerSkater; single player loads it when the scene has no skater.
    /// </summary>
    public string playerSkaterPrefabName = "PlayerSkater";

    [Header("Players")]
    public PlayerSkater localPlayerSkater;
    public PlayerSkater opponentPlayerSkater;
    /// <summary>
    /// The local player's rider and board.
    /// </summary>
    public Stick skater;
    public Skateboard skateboard;

    /// <summary>
    /// Seconds of own play per match; Training takes the title data's TrainingTime instead.
    /// </summary>
    [Header("Round")]
    public float roundTime = 120f;
    public float countdownTime = 3f;
    public bool isTutor;
    public bool ignoreControls;
    public bool exitRamp;
    public bool timerActive;
    public bool showOpponentMessages;
    /// <summary>
    /// Seconds left of the local player's time.
    /// </summary>
    public float time;
    /// <summary>
    /// Seconds played since the round started.
    /// </summary>
    public float life;
    /// <summary>
    /// 0 before the round, 1 while it runs.
    /// </summary>
    public int start;
    /// <summary>
    /// 0 while playing; 1 time is up, the last run may still land; 2 run over; 3 finished.
    /// </summary>
    public int endRun;
    public Score score = new Score();
    public int opponentScore;

    [Header("Points")]
    public int pointsPerHalfTurn = 100;
    public int pointsPerGrindSecond = 100;
    /// <summary>
    /// Added per distinct trick beyond the first of a run, in percent of the run's points.
    /// </summary>
    public int variationBonusPercent = 25;
    /// <summary>
    /// Share of its speed the board loses per second once it has rolled a second without a push.
    /// </summary>
    public float slowdownPerSecond = 0.25f;

    [Header("Tutorial")]
    public string tutorialTitle;
    public List<string> tutorialTexts;
    /// <summary>
    /// Text shown the first time the board enters the tutorial trigger of the same index.
    /// </summary>
    public List<string> tutorialTriggerTexts;

    [Header("Texts")]
    public Text labelMessage;
    public Text labelSubmessage;
    public Text labelMultiplier;
    public Text labelCountdown;

    [Header("Audio")]
    public AudioClip audioClipJump;
    public AudioClip audioClipLand;
    public AudioClip audioClipMessage;
    public AudioClip audioClipScoreAdded;
    public AudioClip audioClipTimeOut;
    public AudioSource audioSourceRide;
    public AudioSource audioSourceGrind;
    public AudioSource audioSourceScore;
    public AudioSource audioSourceDance;

    Global global;
    GameSynchronizer gameSynchronizer;
    bool multiplayer;
    GameMode gameMode;

    List<Multiplier> multipliers;
    List<RailController> rails;
    List<DominationData> ramps;
    int activeMultiplier = 1;
    float multiplierTimeLeft;

    // Clock: playClock runs while the timer is active; the local player's own play is
    // roundOffsetTime (ended turns) plus the running turn since roundStartTime.
    float playClock;
    float roundStartTime;
    float roundOffsetTime;
    float extraTime;
    bool countdownActive;
    float countdownLeft;
    float timeToNextSend;

    // The local run (combo) from its first trick to its landing.
    bool comboActive;
    int comboPoints;
    HashSet<int> comboTricks = new HashSet<int>();
    TrickDefinition currentTrick;
    string messageTrickName;
    bool airIgnoresRotation;
    int airRotation;
    bool grinding;
    float grindTime;
    float timeToGrindText;
    float groundTime;
    int activeMessagePoints;
    float messageHideTime;

    bool wasInAir;
    bool wasCrashed;
    bool ollieArmed;
    int lastTrickDirection = -1;
    HashSet<int> tutorialTriggersShown = new HashSet<int>();

    #region unity handlers
    void Awake()
    {
        instance = this;
        playbackModeActive = false;

        global = Global.global;
        gameSynchronizer = global.gameSynchronizer;
        gameSynchronizer.listeners.Add(this);
        multiplayer = GameEngineSingleton<NetworkManager>.Instance.IsMultiPlayer();
        if (multiplayer)
        {
            // MenuMatch held the messages back while this scene loaded.
            GameEngineSingleton<NetworkManager>.Instance.ResumeMessageQueue();
        }

        GameModeDefinition gameModeDefinition = GameEngineSingleton<GameProfile>.Instance.selectedGameModeDefinition;
        gameMode = gameModeDefinition != null ? gameModeDefinition.gameMode : GameMode.Training;
        isTutor = gameMode == GameMode.Tutorial;

        if (joypad == null) joypad = FindObjectOfType<Joypad>();
        if (recorder == null) recorder = FindObjectOfType<Recorder>();
        if (spawnPointController == null) spawnPointController = FindObjectOfType<SpawnPointController>();
        if (startPositionPlayer1 == null) startPositionPlayer1 = FindStartPosition(false);
        if (startPositionPlayer2 == null) startPositionPlayer2 = FindStartPosition(true);

        multipliers = new List<Multiplier>(FindObjectsOfType<Multiplier>());
        // Both players index the multipliers alike (GameSynchronizer.SendMultiplier sends the index).
        multipliers.Sort((a, b) => a.transform.position.x != b.transform.position.x
            ? a.transform.position.x.CompareTo(b.transform.position.x)
            : a.transform.position.z.CompareTo(b.transform.position.z));
        rails = new List<RailController>(FindObjectsOfType<RailController>());
        ramps = new List<DominationData>(FindObjectsOfType<DominationData>());

        PlayerAccountTitleData titleData = GameEngineSingleton<PlayerAccount>.Instance.titleData;
        if (gameMode == GameMode.Training && titleData != null && titleData.GameConfiguration != null
            && titleData.GameConfiguration.TrainingTime > 0)
        {
            roundTime = titleData.GameConfiguration.TrainingTime;
        }
        time = isTutor ? 0f : roundTime;
    }

    void Start()
    {
        StartPosition startPosition = OwnStartPosition();
        Quaternion rotation = Quaternion.Euler(0f, startPosition.rotation, 0f);

        if (multiplayer)
        {
            // The rider and board travel as instantiation data (Stick and Skateboard read [0] and [1]).
            object[] data = new object[]
            {
                GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt("SelectedAnimatedCharacter", 0),
                GameEngineSingleton<GameProfile>.Instance.GetSelectedBoardIndexSave(0)
            };
            PhotonNetwork.Instantiate(playerSkaterPrefabName, startPosition.position, rotation, 0, data);
        }
        else if (localPlayerSkater == null)
        {
            Instantiate(Resources.Load<GameObject>(playerSkaterPrefabName), startPosition.position, rotation);
        }

        // PlayerSkater.Awake registered the local skater.
        skater = localPlayerSkater.skater;
        skateboard = localPlayerSkater.skateboard;
        localPlayerSkater.startPosition = startPosition;
        PlaceSkater(localPlayerSkater, startPosition.position, startPosition.rotation);

        global.hud.SetIsMultiplayer(multiplayer);
        global.hud.ShowPauseRecordCameraButtons(false);

        if (isTutor)
        {
            StartRound();
            ShowTutorialDialog(tutorialTexts, "TutorialIntro", true);
        }
        else
        {
            global.hud.ShowStartMenu();
        }
    }

    void Update()
    {
        ignoreControls = paused || playbackModeActive || global.isPaused || start == 0 || endRun >= 2 || !HasTurn()
            || global.menuManager.CurrentMenu is DialogTutor;

        if (countdownActive)
        {
            UpdateCountdown();
        }

        if (multiplayer)
        {
            UpdateNetwork();
        }

        if (start == 1 && !playbackModeActive)
        {
            if (timerActive && endRun == 0)
            {
                playClock += deltaTime;
            }
            life += deltaTime;

            UpdateClock();
            UpdateEndRun();
            UpdateMultiplier();
            UpdateTutorial();
            UpdateInput();
        }

        UpdateMessages();
    }

    void FixedUpdate()
    {
        if (playbackModeActive || start != 1 || skater == null || !HasTurn())
        {
            return;
        }

        UpdateSteering();
        UpdateCrash();
        UpdateRails();
        UpdateTricks();
        UpdateGrind();
        UpdateAir();
        UpdateCombo();
    }

    void OnDestroy()
    {
        RemoveDelegates();
        if (instance == this)
        {
            instance = null;
        }
    }
    #endregion

    #region round
    StartPosition FindStartPosition(bool secondPlayer)
    {
        LevelDefinition levelDefinition = GameEngineSingleton<GameProfile>.Instance.selectedLevelDefinition;
        int index = levelDefinition != null ? levelDefinition.levelStartPositionIndex : 0;

        StartPosition found = null;
        foreach (StartPosition startPosition in FindObjectsOfType<StartPosition>())
        {
            if (startPosition.secondPlayer != secondPlayer)
            {
                continue;
            }
            if (startPosition.startPositionIndex == index)
            {
                return startPosition;
            }
            if (found == null)
            {
                found = startPosition;
            }
        }
        return found;
    }

    /// <summary>
    /// The master client starts at player 1's position, the other client at player 2's (as
    /// PlayerSkater.Awake assumes for the opponent).
    /// </summary>
    StartPosition OwnStartPosition()
    {
        if (multiplayer && !GameEngineSingleton<NetworkManager>.Instance.localPlayer.photonPlayer.IsMasterClient)
        {
            return startPositionPlayer2;
        }
        return startPositionPlayer1;
    }

    bool HasTurn()
    {
        if (!multiplayer)
        {
            return true;
        }
        NetworkPlayer localPlayer = GameEngineSingleton<NetworkManager>.Instance.localPlayer;
        return localPlayer != null && localPlayer.hasTurn;
    }

    /// <summary>
    /// Puts the rider back on his board, standing still at the position.
    /// </summary>
    void PlaceSkater(PlayerSkater playerSkater, Vector3 position, float rotation)
    {
        if (playerSkater.skateboard.isGrinding)
        {
            playerSkater.skateboard.ResetRail();
        }
        if (playerSkater.skater.HasCrashed())
        {
            playerSkater.skater.EndFaint();
        }

        playerSkater.skateboard.Reset(position, rotation);
        playerSkater.skater.pos3d = position;
        playerSkater.skater.Reset();
        playerSkater.skater.doSkating();

        if (playerSkater == localPlayerSkater)
        {
            wasInAir = false;
            airRotation = 0;
        }
    }

    /// <summary>
    /// Called after the intro (MenuPrepare's Play): single player counts down at once, multiplayer
    /// once both players skipped (GameSynchronizer.OnStartCountdown).
    /// </summary>
    public void SkipIntro()
    {
        if (gameSynchronizer.isIntroSkipped)
        {
            return;
        }
        gameSynchronizer.isIntroSkipped = true;

        if (multiplayer)
        {
            gameSynchronizer.SendSkipIntro();
        }
        else
        {
            OnStartCountdown();
        }
    }

    void UpdateCountdown()
    {
        countdownLeft -= Time.deltaTime;
        SetLabel(labelCountdown, countdownLeft > 0f ? Mathf.CeilToInt(countdownLeft).ToString() : string.Empty);
        if (countdownLeft > 0f)
        {
            return;
        }

        countdownActive = false;
        if (multiplayer)
        {
            // The master starts the match (OnStartMatch) once both players are ready.
            gameSynchronizer.PlayerReady();
        }
        else
        {
            StartRound();
        }
    }

    void StartRound()
    {
        foreach (PlayerSkater playerSkater in new PlayerSkater[] { localPlayerSkater, opponentPlayerSkater })
        {
            if (playerSkater == null)
            {
                continue;
            }
            playerSkater.skateboard.SetAttributes(playerSkater.skateboard.GetSkateboardDefinition(playerSkater.skateboard.skateboardIndex),
                playerSkater.skater.GetCharacterDefinition(playerSkater.skater.skaterIndex));
            RecordPlayerSkater(playerSkater);
        }
        PlaceSkater(localPlayerSkater, localPlayerSkater.startPosition.position, localPlayerSkater.startPosition.rotation);

        start = 1;
        life = 0f;
        timerActive = !isTutor;
        if (!multiplayer)
        {
            SetRoundStartTime();
        }

        if (recorder != null)
        {
            recorder.Reset();
        }

        joypad.showControls = true;
        joypad.UpdateControls();
        global.hud.ShowPauseRecordCameraButtons(true);
        if (!isTutor)
        {
            global.hud.ShowTurn();
        }
    }

    public void SetRoundStartTime()
    {
        roundStartTime = playClock;
    }

    public void UpdateRoundOffsetTime()
    {
        roundOffsetTime += playClock - roundStartTime;
    }

    void UpdateClock()
    {
        if (isTutor)
        {
            return;
        }

        float played = roundOffsetTime + (HasTurn() ? playClock - roundStartTime : 0f);
        time = Mathf.Max(0f, roundTime + extraTime - played);
    }

    void AddExtraTime()
    {
        extraTime += Defs.kExtraTime;
        if (multiplayer)
        {
            gameSynchronizer.SendExtraTime();
        }
    }

    void UpdateEndRun()
    {
        if (endRun == 0)
        {
            if (timerActive && HasTurn() && time <= 0f)
            {
                endRun = 1;
                PlayOpponentTimeOutHorn();
                if (multiplayer)
                {
                    gameSynchronizer.SendPlayTime(0);
                }
            }
        }
        else if (endRun == 1)
        {
            // The run in the air when the time ran out still counts once it lands (or crashes).
            if (!comboActive && !skateboard.inAir)
            {
                endRun = 2;
            }
        }
        else if (endRun == 2)
        {
            endRun = 3;
            joypad.showControls = false;
            global.hud.ShowPauseRecordCameraButtons(false);
            if (multiplayer)
            {
                // The opponent plays on with his time, unless he has finished too.
                gameSynchronizer.SendFinalScore(score.Value);
                gameSynchronizer.RequestTurnChange();
            }
            else
            {
                global.hud.ShowSummary();
            }
        }
        else if (!multiplayer && global.menuManager.CurrentMenu == null)
        {
            // Closing the replay (HUD.OnRecordClicked) leaves no menu: the summary comes back.
            global.hud.ShowSummary();
        }
    }

    /// <summary>
    /// While the opponent waits for us (match not running yet, or our turn), he hears from us every
    /// second, else GameSynchronizer shows him a connection issue.
    /// </summary>
    void UpdateNetwork()
    {
        NetworkPlayer localPlayer = GameEngineSingleton<NetworkManager>.Instance.localPlayer;
        if (localPlayer == null || localPlayer.hasFinished)
        {
            return;
        }

        timeToNextSend -= Time.deltaTime;
        if (timeToNextSend > 0f)
        {
            return;
        }
        timeToNextSend = 1f;

        if (!gameSynchronizer.isMatchRunning)
        {
            gameSynchronizer.SendHeartbeat();
        }
        else if (localPlayer.hasTurn)
        {
            gameSynchronizer.SendPlayTime((int)time);
        }
    }

    /// <summary>
    /// Both clients, after both skaters changed turn: the new turn starts fresh from the start
    /// positions.
    /// </summary>
    public void ResetForChangeTurn()
    {
        ResetCombo();
        SetMessagesNull();
        showOpponentMessages = false;

        PlaceSkater(localPlayerSkater, localPlayerSkater.startPosition.position, localPlayerSkater.startPosition.rotation);
        wasCrashed = false;
        ollieArmed = false;
        joypad.Reset();

        global.hud.ShowTurn();
    }
    #endregion

    #region game synchronizer listener
    public void OnStartMatch()
    {
        StartRound();
    }

    public void OnLeaveGame()
    {
        RemoveDelegates();
        StopAllSounds();
        SetPause(false);
    }

    public void OnStartCountdown()
    {
        countdownActive = true;
        countdownLeft = countdownTime;
    }

    public bool OnTauntSound(AudioClip clip)
    {
        // Once the match runs, GameSynchronizer lowers the music itself.
        if (gameSynchronizer.isMatchRunning)
        {
            return false;
        }

        GameEngineSingleton<GameEngineAudio>.Instance.SetBackGroundMusicVolume(Defs.kBackgroundTauntVolume, 0f);
        gameSynchronizer.Invoke("RecoverBackgroundVolume", clip.length);
        return true;
    }

    public void RemoveDelegates()
    {
        gameSynchronizer.listeners.Remove(this);
        playbackModeActive = false;
    }
    #endregion

    #region controls
    void UpdateInput()
    {
        if (ignoreControls || !skater.isSkating || skater.HasCrashed())
        {
            ollieArmed = false;
            return;
        }

        bool ollieStart = joypad.ButtonPushStart(2) || joypad.ButtonPushStart(3);

        if (skateboard.isGrinding)
        {
            if (ollieStart)
            {
                skateboard.DetachRail(joypad.joyL.magnitude > 0.5f);
                Ollie(true);
            }
        }
        else if (!skateboard.inAir)
        {
            // Press crouches, release jumps; a short press gives the low ollie.
            if (ollieStart && skater.trick == 0)
            {
                skater.doOllieDown();
                ollieArmed = true;
            }
            else if (ollieArmed && (joypad.ButtonPushEnd(2) || joypad.ButtonPushEnd(3)))
            {
                ollieArmed = false;
                Ollie(joypad.lastButtonPressTime < 0.15f);
            }

            if (joypad.ButtonPushStart(1))
            {
                Push(1f);
            }
        }
        else
        {
            ollieArmed = false;
            UpdateTrickInput();
        }
    }

    void Ollie(bool lowOllie)
    {
        if (skateboard.IsGoingUpHalfpipe())
        {
            skateboard.doOllieRampUp();
        }
        else
        {
            skateboard.doOllie(lowOllie);
        }
        skater.doOllieUp();
    }

    void Push(float factor)
    {
        if (skater.push != 0 || skater.ollie != 0 || skater.land != 0 || !skateboard.horizontal)
        {
            return;
        }
        skater.doSkatePush();
        skateboard.pushFactor = factor;
        skateboard.doPush();
    }

    /// <summary>
    /// In the air the trick stick picks a trick by its direction; sliding on from up or down to the
    /// next diagonal picks the combined trick. Letting go ends a held trick.
    /// </summary>
    void UpdateTrickInput()
    {
        Vector2 joy = joypad.joyR;
        if (joy.magnitude < 0.2f)
        {
            // Flip tricks (a board rotation) end by themselves.
            if (lastTrickDirection != -1 && skater.trick != 0 && skater.trickDef != null && skater.boardRotation == Vector3.zero)
            {
                skater.doTrickEnd();
            }
            lastTrickDirection = -1;
            return;
        }
        if (joy.magnitude < 0.5f)
        {
            return;
        }

        // 0 right, 1 up-right, 2 up, 3 up-left, 4 left, 5 down-left, 6 down, 7 down-right
        int direction = (Mathf.RoundToInt(Mathf.Atan2(joy.y, joy.x) * Mathf.Rad2Deg / 45f) + 8) % 8;
        if (direction == lastTrickDirection)
        {
            return;
        }

        GameProfile gameProfile = GameEngineSingleton<GameProfile>.Instance;
        TrickDefinition trick = null;
        if (lastTrickDirection == 2 && direction == 3) trick = gameProfile.trickUpThenUpLeft;
        else if (lastTrickDirection == 2 && direction == 1) trick = gameProfile.trickUpThenUpRight;
        else if (lastTrickDirection == 6 && direction == 5) trick = gameProfile.trickDownThenDownLeft;
        else if (lastTrickDirection == 6 && direction == 7) trick = gameProfile.trickDownThenDownRight;
        else
        {
            TrickDefinition[] tricks = { gameProfile.trickRight, gameProfile.trickUpRight, gameProfile.trickUp, gameProfile.trickUpLeft,
                gameProfile.trickLeft, gameProfile.trickDownLeft, gameProfile.trickDown, gameProfile.trickDownRight };
            trick = tricks[direction];
        }
        lastTrickDirection = direction;

        if (trick != null && (trick.unlocked || isTutor))
        {
            skater.doTrick(trick);
        }
    }

    /// <summary>
    /// The board heads where the left stick points; on the ground it pushes up to half its top
    /// speed and keeps the speed beyond, and the stick pulled against the ride brakes.
    /// </summary>
    void UpdateSteering()
    {
        exitRamp = false;

        // Rolling on without pushing (timerSlowdown counts since the last push) loses speed.
        if (!skateboard.inAir && !skateboard.isGrinding && skateboard.timerSlowdown > 1f)
        {
            skateboard.rigid.velocity *= Mathf.Max(0f, 1f - slowdownPerSecond * deltaTime);
        }

        Vector2 joy = joypad.joyL;
        if (ignoreControls || !skater.isSkating || skater.HasCrashed() || joy.magnitude < 0.2f)
        {
            return;
        }

        float angle = -Mathf.Rad2Deg * Mathf.Atan2(joy.y, joy.x);
        float turn = Mathf.DeltaAngle(skateboard.rot3dnow, angle);
        bool onGround = !skateboard.inAir && !skateboard.isGrinding;

        if (onGround && Mathf.Abs(turn) > 135f && skateboard.currentSpeed > 1f)
        {
            skateboard.doBrake();
            return;
        }

        exitRamp = Mathf.Abs(turn) > 90f;
        if (!skateboard.isGrinding)
        {
            // Unwrapped, so circling the stick in the air spins the board on.
            skateboard.rot3d += Mathf.DeltaAngle(skateboard.rot3d, angle);
        }

        if (onGround)
        {
            if (skateboard.currentSpeed < skateboard.maxSpeed * 0.5f)
            {
                Push(joy.magnitude);
            }
            else if (!skateboard.NearMaxSpeed())
            {
                skateboard.doKeepSpeed();
            }
        }
    }

    void UpdateRails()
    {
        if (skateboard.isGrinding)
        {
            // The grind ends where the rail does.
            if (skateboard.railingStep > 1 && !skateboard.attachedRail.isOverRail(skateboard.transform.position))
            {
                skateboard.DetachRail(false);
            }
            return;
        }

        if (!skater.isSkating || skater.HasCrashed() || skater.trick != 0 || skateboard.GetVelocityY() > 0.5f)
        {
            return;
        }

        Vector3 position = skateboard.transform.position;
        foreach (RailController rail in rails)
        {
            // timerGrinding counts up from -1 after a rail is left.
            if (rail == skateboard.lastAttachedRail && skateboard.timerGrinding < 0.5f)
            {
                continue;
            }
            if (rail.isNearRail(position, skateboard.currentVelocity) && (rail.isHigherThanRail(position) || rail.isSameHeightAsRail(position)))
            {
                skateboard.AttachRail(rail);
                break;
            }
        }
    }

    /// <summary>
    /// Falls: landing in the middle of a trick, the body hitting something, or falling off the
    /// level. The rider gets back on his board at the nearest spawn point once Stick ends the faint.
    /// </summary>
    void UpdateCrash()
    {
        bool crashed = skater.HasCrashed();
        if (!crashed && skater.isSkating && endRun < 3 && skateboard.noCrashTrigger == 0
            && (skateboard.IsOffCube() || skater.colliding > 0))
        {
            skater.doFaint();
            crashed = true;
        }

        if (crashed && !wasCrashed)
        {
            FailCombo();
        }
        else if (!crashed && wasCrashed)
        {
            Vector3 position = spawnPointController != null ? spawnPointController.GetClosestSpawnPoint(skater.pos3d) : Vector3.zero;
            if (position == Vector3.zero)
            {
                PlaceSkater(localPlayerSkater, localPlayerSkater.startPosition.position, localPlayerSkater.startPosition.rotation);
            }
            else
            {
                PlaceSkater(localPlayerSkater, position, skateboard.rot3d);
            }
        }
        wasCrashed = crashed;
    }

    void UpdateAir()
    {
        bool inAir = skateboard.inAir;

        if (inAir && !wasInAir)
        {
            lastTrickDirection = -1;
            airIgnoresRotation = false;
            if (multiplayer)
            {
                gameSynchronizer.SendStartOpponentLog(skateboard.inAirStartRot3d, skateboard.rot3dnow);
            }
        }

        if (inAir)
        {
            // Read in the air: on the ground Skateboard unwraps rot3dnow again.
            airRotation = (int)skateboard.GetRotationSinceAirStart();
        }
        else if (wasInAir && !skater.HasCrashed() && skater.isSkating)
        {
            if (skater.trick != 0 && skateboard.noCrashTrigger == 0)
            {
                skater.doFaint();
                FailCombo();
                wasCrashed = true;
            }
            else
            {
                int halfTurns = (airRotation + 20) / 180;
                if (halfTurns > 0 && !airIgnoresRotation)
                {
                    messageTrickName = null;
                    AddTrickPoints(halfTurns * pointsPerHalfTurn, airRotation);
                }
                if (!skateboard.isGrinding)
                {
                    skater.doOllieLand(skateboard.timerHardLanding > 0f);
                }
            }
            airRotation = 0;
        }
        else if (skater.ollie == 3 && !skater.HasCrashed())
        {
            // The ollie ended without leaving the ground (Stick only leaves ollie 3 on a new state).
            skater.doSkateStand();
        }

        wasInAir = inAir;
    }
    #endregion

    #region tricks and score
    void UpdateTricks()
    {
        if (skater.HasCrashed())
        {
            currentTrick = null;
            return;
        }

        if (skater.trick != 0 && skater.trickDef != null && skater.trickDef != currentTrick)
        {
            if (currentTrick != null)
            {
                TrickDone(currentTrick);
            }
            currentTrick = skater.trickDef;
            audioSourceScore.Play();
        }
        else if (skater.trick == 0 && currentTrick != null)
        {
            TrickDone(currentTrick);
            currentTrick = null;
        }
    }

    void TrickDone(TrickDefinition trick)
    {
        trick.trickUsedCount += 1;
        comboTricks.Add(trick.trickNo);
        airIgnoresRotation |= trick.ignoreRotationForScore;

        messageTrickName = trick.trickName;
        AddTrickPoints(trick.attributePoints != null ? (int)trick.attributePoints.value : 0, (int)skateboard.GetRotationSinceAirStart());
    }

    void AddTrickPoints(int points, int rotation)
    {
        comboActive = true;
        comboPoints += points;
        activeMessagePoints = comboPoints + GrindPoints();

        TrickTextSingleTrickEnd(rotation, activeMessagePoints, points);
        if (multiplayer)
        {
            gameSynchronizer.SendTrickTextSingleTrickEnd(rotation, activeMessagePoints, points);
        }
    }

    int GrindPoints()
    {
        return (int)(grindTime * pointsPerGrindSecond);
    }

    void UpdateGrind()
    {
        if (skateboard.isGrinding && skateboard.railingStep > 1)
        {
            grinding = true;
            comboActive = true;
            grindTime += deltaTime;

            timeToGrindText -= deltaTime;
            if (timeToGrindText <= 0f)
            {
                timeToGrindText = 0.25f;
                activeMessagePoints = comboPoints + GrindPoints();
                GrindTextUpdate(activeMessagePoints);
                if (multiplayer)
                {
                    gameSynchronizer.SendGrindTextUpdate(activeMessagePoints);
                }
            }
        }
        else if (grinding)
        {
            grinding = false;
            comboPoints += GrindPoints();
            grindTime = 0f;
            activeMessagePoints = comboPoints;
        }
    }

    /// <summary>
    /// A run ends once the board has been back on the ground for a moment.
    /// </summary>
    void UpdateCombo()
    {
        if (comboActive && !skateboard.inAir && !skateboard.isGrinding && skater.trick == 0 && !skater.HasCrashed())
        {
            groundTime += deltaTime;
            if (groundTime > 0.3f)
            {
                EndCombo();
            }
        }
        else
        {
            groundTime = 0f;
        }
    }

    void EndCombo()
    {
        int points = comboPoints + GrindPoints();
        int bonusCount = comboTricks.Count;
        int variationBonus = bonusCount > 1 ? points * (bonusCount - 1) * variationBonusPercent / 100 : 0;
        int trickScore = (points + variationBonus) * activeMultiplier;
        ResetCombo();

        if (trickScore <= 0)
        {
            return;
        }

        if (IsTakeOverMode())
        {
            DominateRamp(trickScore);
        }
        else
        {
            score.Value += trickScore;
        }
        global.hud.ScoreChanged();
        GameEngineSingleton<GameEngineAudio>.Instance.PlayOneShot(audioClipScoreAdded);

        TrickTextAllTricksEnd(trickScore, points);
        if (variationBonus != 0)
        {
            VariationBonusText(bonusCount, variationBonus);
        }
        if (multiplayer)
        {
            gameSynchronizer.SendTrickTextAllTricksEnd(trickScore, points, score.Value, false, bonusCount, variationBonus);
        }
    }

    void FailCombo()
    {
        int points = comboPoints + GrindPoints();
        ResetCombo();

        TrickTextAllTricksFailed(points);
        if (multiplayer)
        {
            gameSynchronizer.SendTrickTextAllTricksFailed(false, points, true);
        }
    }

    void ResetCombo()
    {
        comboActive = false;
        comboPoints = 0;
        comboTricks.Clear();
        currentTrick = null;
        grinding = false;
        grindTime = 0f;
        groundTime = 0f;
        activeMessagePoints = 0;
    }

    public int GetActiveMessagePoints()
    {
        return activeMessagePoints;
    }

    public void SetActiveMessagePoints(int messagePoints)
    {
        activeMessagePoints = messagePoints;
    }

    public void SetOpponentScore(int score_)
    {
        opponentScore = score_;
        global.hud.SetOpponentScore(score_);
    }

    public int rnd(int min, int max)
    {
        return Random.Range(min, max);
    }
    #endregion

    #region trick texts
    static void SetLabel(Text label, string text)
    {
        if (label != null)
        {
            label.text = text;
        }
    }

    void ShowMessage(string message, string submessage, bool hideLater)
    {
        SetLabel(labelMessage, message);
        SetLabel(labelSubmessage, submessage);
        messageHideTime = hideLater ? Time.time + 2f : 0f;
    }

    static string RotationText(int rotation)
    {
        int halfTurns = (rotation + 20) / 180;
        return halfTurns > 0 ? (halfTurns * 180).ToString() + " " : string.Empty;
    }

    void UpdateMessages()
    {
        if (messageHideTime > 0f && Time.time > messageHideTime)
        {
            SetMessagesNull();
        }

        // The opponent's spin counts up while he is in the air (GameSynchronizer.OnStartOpponentLog).
        if (showOpponentMessages && opponentPlayerSkater != null && opponentPlayerSkater.skateboard != null)
        {
            SetLabel(labelMessage, RotationText((int)opponentPlayerSkater.skateboard.GetRotationSinceAirStart()));
        }
    }

    /// <summary>
    /// One trick (or the spin of one jump) of the run is done; the local player's texts name it.
    /// </summary>
    public void TrickTextSingleTrickEnd(int rotationSinceAirStart, int messagePoints, int submessagePoints)
    {
        ShowMessage(RotationText(rotationSinceAirStart) + messageTrickName, messagePoints + " +" + submessagePoints, false);
        messageTrickName = null;
        activeMessagePoints = messagePoints;
    }

    public void GrindTextUpdate(int messagePoints)
    {
        ShowMessage("GRIND", messagePoints.ToString(), false);
        activeMessagePoints = messagePoints;
    }

    public void TrickTextAllTricksEnd(int trickScore, int submessageScore)
    {
        ShowMessage("+" + trickScore, trickScore != submessageScore ? submessageScore.ToString() : string.Empty, true);
        activeMessagePoints = 0;
    }

    public void VariationBonusText(int bonusCount, int variationBonus)
    {
        SetLabel(labelSubmessage, "VARIATION x" + bonusCount + " +" + variationBonus);
    }

    public void TrickTextAllTricksFailed(int submessagePoints)
    {
        ShowMessage("FAILED", submessagePoints > 0 ? "-" + submessagePoints : string.Empty, true);
        activeMessagePoints = 0;
    }

    public void SetMessagesNull()
    {
        SetLabel(labelMessage, string.Empty);
        SetLabel(labelSubmessage, string.Empty);
        messageHideTime = 0f;
        activeMessagePoints = 0;
    }
    #endregion

    #region multipliers
    public void ActivateMultiplier(int index, bool fromNetwork)
    {
        if (index >= 0 && index < multipliers.Count)
        {
            ActivateMultiplier(multipliers[index], fromNetwork);
        }
    }

    /// <summary>
    /// The pickup is taken (hidden until ResetMultiplier) and its factor applies for its duration;
    /// the opponent sees it taken too.
    /// </summary>
    public void ActivateMultiplier(Multiplier multiplier, bool fromNetwork)
    {
        int index = multipliers.IndexOf(multiplier);
        if (index < 0 || !multiplier.gameObject.activeSelf)
        {
            return;
        }

        multiplier.gameObject.SetActive(false);
        activeMultiplier = multiplier.multiplier;
        multiplierTimeLeft = multiplier.duration;
        SetLabel(labelMultiplier, "x" + activeMultiplier);

        if (multiplayer && !fromNetwork)
        {
            gameSynchronizer.SendMultiplier(index);
        }
    }

    void UpdateMultiplier()
    {
        if (multiplierTimeLeft <= 0f)
        {
            return;
        }

        multiplierTimeLeft -= deltaTime;
        if (multiplierTimeLeft <= 0f)
        {
            activeMultiplier = 1;
            SetLabel(labelMultiplier, string.Empty);
        }
    }

    public void ResetMultiplier()
    {
        activeMultiplier = 1;
        multiplierTimeLeft = 0f;
        SetLabel(labelMultiplier, string.Empty);

        foreach (Multiplier multiplier in multipliers)
        {
            multiplier.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Each turn starts with every pickup back; only the player who has the turn can take them.
    /// </summary>
    public void ApplyTurnToMultipliers(bool hasTurn)
    {
        ResetMultiplier();

        foreach (Multiplier multiplier in multipliers)
        {
            Collider trigger = multiplier.GetComponent<Collider>();
            if (trigger != null)
            {
                trigger.enabled = hasTurn;
            }
        }
    }
    #endregion

    #region domination
    /// <summary>
    /// Domination and Capture the Ramp score through the ramps: the score is the sum of the ramps
    /// one owns.
    /// </summary>
    public bool IsTakeOverMode()
    {
        return gameMode == GameMode.Domination || gameMode == GameMode.CaptureTheRamp;
    }

    /// <summary>
    /// A run landed after the ramp last ridden adds to one's score there (Capture the Ramp keeps the
    /// best run); beating the opponent's score takes the ramp over and gives extra time.
    /// </summary>
    void DominateRamp(int points)
    {
        DominationData ramp = skateboard.lastTouchedRamp != null ? skateboard.lastTouchedRamp.GetComponent<DominationData>() : null;
        if (ramp == null)
        {
            return;
        }

        ramp.rampScore = gameMode == GameMode.CaptureTheRamp ? Mathf.Max(ramp.rampScore, points) : ramp.rampScore + points;

        bool takeOver = !ramp.isLocalOwner && ramp.rampScore > ramp.rampScoreOpponent;
        if (takeOver)
        {
            if (ramp.isOpponentOwner)
            {
                AddExtraTime();
            }
            ramp.isLocalOwner = true;
            ramp.isOpponentOwner = false;
        }
        UpdateRamp(ramp);

        if (multiplayer)
        {
            gameSynchronizer.SendDomination(ramp.name, ramp.rampScore, takeOver);
        }
    }

    public void DominationByOpponent(string rampName, int rampScore, bool takeOver)
    {
        DominationData ramp = ramps.Find(r => r.name == rampName);
        if (ramp == null)
        {
            return;
        }

        ramp.rampScoreOpponent = rampScore;
        if (takeOver)
        {
            ramp.isOpponentOwner = true;
            ramp.isLocalOwner = false;
        }
        UpdateRamp(ramp);
    }

    void UpdateRamp(DominationData ramp)
    {
        if (ramp.scoreShield != null && (ramp.isLocalOwner || ramp.isOpponentOwner))
        {
            ramp.scoreShield.UpdateScore(ramp.isLocalOwner, ramp.isLocalOwner ? ramp.rampScore : ramp.rampScoreOpponent);
        }

        int own = 0;
        int opponent = 0;
        foreach (DominationData r in ramps)
        {
            if (r.isLocalOwner) own += r.rampScore;
            if (r.isOpponentOwner) opponent += r.rampScoreOpponent;
        }

        score.Value = own;
        SetOpponentScore(opponent);
        if (multiplayer && GameEngineSingleton<NetworkManager>.Instance.opponentPlayer != null)
        {
            GameEngineSingleton<NetworkManager>.Instance.opponentPlayer.score.Value = opponent;
        }
    }
    #endregion

    #region chat, sound and replay
    /// <summary>
    /// The local player's taunt: his speech bubble and its sound here, the opponent's bubble there.
    /// </summary>
    public void PerformChatMessage(Chat chat)
    {
        global.hud.playerInfoLocal.speechBubble.Show(chat.text, 3f);
        GameEngineSingleton<GameEngineAudio>.Instance.PlayOneShot(chat.audioClip != null ? chat.audioClip : audioClipMessage);

        if (multiplayer)
        {
            gameSynchronizer.SendChatMessage(chat);
        }
    }

    public void PlayOpponentTimeOutHorn()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.PlayOneShot(audioClipTimeOut);
    }

    public void PlayPushSound(AudioClip audioClip)
    {
        PlayRecordableAudioClip(audioClip, skater != null ? skater.transform.position : Vector3.zero, 1f);
    }

    public void SetDanceMusicVolume(float volume)
    {
        audioSourceDance.volume = volume;
    }

    public void StopAllSounds()
    {
        audioSourceRide.Stop();
        audioSourceGrind.Stop();
        audioSourceScore.Stop();
        audioSourceDance.Stop();
    }

    public void StopRailCollide()
    {
        audioSourceGrind.Stop();
        if (skateboard != null)
        {
            skateboard.StopRailSparks();
        }
    }

    /// <summary>
    /// Recorder.LateUpdate: one frame of the replay while the round runs.
    /// </summary>
    public void recording()
    {
        if (playbackModeActive || paused || global.isPaused || start == 0 || endRun >= 3 || recorder == null)
        {
            return;
        }

        recorder.Record(life, Time.deltaTime);
        recorder.RecordNextFrame();
    }

    void RecordPlayerSkater(PlayerSkater playerSkater)
    {
        if (recorder == null)
        {
            return;
        }

        HashSet<Transform> recorded = new HashSet<Transform>();
        foreach (RecordObject recordObject in recorder.objects)
        {
            recorded.Add(recordObject.transform);
        }

        List<Transform> transforms = new List<Transform>(playerSkater.skater.GetComponentsInChildren<Transform>());
        transforms.AddRange(playerSkater.skateboard.GetComponentsInChildren<Transform>());
        foreach (Transform t in transforms)
        {
            if (recorded.Add(t))
            {
                recorder.AddObject(t, RecordObject.RecordFlags.RecordDefaults | RecordObject.RecordFlags.SavePhysics);
            }
        }
    }
    #endregion

    #region tutorial
    void UpdateTutorial()
    {
        if (!isTutor || tutorialTriggerTexts == null || global.menuManager.CurrentMenu is DialogTutor)
        {
            return;
        }

        for (int i = 0; i < skateboard.tutorTrigger.Length && i < tutorialTriggerTexts.Count; i++)
        {
            if (skateboard.tutorTrigger[i] > 0 && tutorialTriggersShown.Add(i))
            {
                ShowTutorialDialog(new List<string> { tutorialTriggerTexts[i] }, "TutorialTrigger" + i, false);
                break;
            }
        }
    }

    /// <summary>
    /// A dialog seen before (kept in the plist under key) shows its buttons at once.
    /// </summary>
    void ShowTutorialDialog(List<string> texts, string key, bool enableBackToMenuButton)
    {
        if (texts == null || texts.Count == 0)
        {
            return;
        }

        bool alreadyShown = GameEngineSingleton<GameEngineStorage>.Instance.plist.getBool(key, false);
        GameEngineSingleton<GameEngineStorage>.Instance.plist.setBool(key, true);
        global.hud.ShowDialog(tutorialTitle, texts, alreadyShown, enableBackToMenuButton: enableBackToMenuButton);
    }
    #endregion
}
