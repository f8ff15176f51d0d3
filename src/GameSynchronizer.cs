using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Photon;
using UnityEngine.SceneManagement;

/// <summary>
/// Keeps a two-player match in step over one shared PhotonView. It covers readiness, intro skip,
/// countdown, turns, chat, trick and score events, leaving, and the final multiplayer result.
/// </summary>
public class GameSynchronizer : PunBehaviour, INetworkManagerListener, IGameEngineNetworkManagerListener
{
	/// <summary>
	/// Has someone scored yet, to decided if players gives up
	/// </summary>
	public bool isMatchRunning = false;
	public bool isIntroSkipped;
	/// <summary>
	/// List of listeners of thisclass events
	/// </summary>
	public List<IGameSynchronizerListener> listeners = new List<IGameSynchronizerListener>();
	/// <summary>
	/// Network manager
	/// </summary>
	public NetworkManager networkManager;
	/// <summary>
	/// Last chat sent
	/// </summary>
	private Chat lastChatSent = null;
	/// <summary>
	/// Time since last chat message was send.
	/// Used to detect if player is leaving game because of tauntin
	/// </summary>
	private float timeSinceLastChatMessageSend = 10000.0f;
	/// <summary>
	/// Leaving game?
	/// </summary>
	private bool leavingGame = false;
	
	/// <summary>
	/// Notifies other player if
	/// TRUE, the player finished the game;
	/// FALSE, the player left the game, or disconnected from network
	/// </summary>
	private bool notifyOthersOnLeave = false;

	/// <summary>
	/// Did the opponent notified the player he's leaving the game?
	/// </summary>
	private bool showedOpponentLeave = false;

	/// <summary>
	/// Stores the time since the opponent sends
	/// updated timers.
	/// If too slow appears a message "Opponent Network Problems"
	/// </summary>
	private float timeSinceOpponentPlayTime = 0;

	/// <summary>
	/// Message points spent by the player since last message
	/// </summary>
	private int messageSpamPoints = 0;
	
	/// <summary>
	/// Starts
	/// </summary>
	public void Awake()
	{
		// Set game synchronizer view ID statically to the shared object
		PhotonView photonView = this.GetComponent<PhotonView>();
		// Both clients must use this same fixed view ID, so that RPCs sent on this view reach the
		// matching object on the other side without a network instantiation.
		photonView.viewID = 998;

		// Get network manager
		networkManager = NetworkManager.Instance;

		// Lister to opponent network manager event
		if(NetworkManager.Instance.IsMultiPlayer()){
			networkManager.AddListener (this);
		}
		// Clears any result left from an earlier match so TryCreateResult creates a new one.
		GameProfile.Instance.multiplayerResult = null;
	}

	/// <summary>
	/// Update
	/// </summary>
	void Update()
	{
		// Increment message timer
		timeSinceLastChatMessageSend += Time.deltaTime;

		// Calculates if opponent's ready and its ready to increment playtime timeout
		bool isOpponentPlaying =  networkManager.IsMultiPlayer() &&
			networkManager.localPlayer.skippedIntro && networkManager.opponentPlayer != null && // check if opponent player's ready for increment
			!networkManager.opponentPlayer.hasFinished && // the opponent can't have finished
			(!isMatchRunning || (isMatchRunning && networkManager.opponentPlayer.hasTurn)); // if the match is not running we gave just skipped the intro of the game 
		
		// Before the match runs, the timeout counts once the local intro is skipped. During the
		// match it counts only while the opponent holds the turn, because the turn holder is the
		// one sending play time and heartbeats.
		if(isOpponentPlaying)
		{
			// Update opponent play time
			timeSinceOpponentPlayTime += Time.deltaTime;
			
			// If too long whitout notifications,
			// appears opponent time problem
			if(timeSinceOpponentPlayTime > 3.0f)
			{
				Global.global.hud.ShowOpponentConnectionIssue(true);
				// The large negative value keeps the "> 3" check from passing again until
				// OnHeartbeat or SetPlayTime resets the timer to 0. At normal frame times it would
				// take about 10003 seconds to fire again.
				timeSinceOpponentPlayTime = -10000.0f; // negative to not fire again if already fired
			}
		}
	}

	/// <summary>
	/// On destroy stop listening for network manager events.
	/// </summary>
	public void OnDestroy()
	{
		// Unregisters so the network manager stops calling this object after it is destroyed.
		networkManager.RemoveListener(this);
	}
	
	/// <summary>
	/// Says if client has control on received PhotonView
	/// </summary>
	/// <param name="photonView">Photon view</param>
	/// <returns>TRUE if it has control, FALSE otherwise</returns>
	public bool HasControl(PhotonView photonView)
	{
		// Null ID or id
		if(photonView == null || photonView.ownerId == 0)
		{
			// A view with no owner is treated as locally controlled.
			return true;
		}

		// Get player view
		NetworkPlayer player = networkManager.GetPlayer(photonView.ownerId);
		if(player == null)
		{
			// An owner that is not a known player is treated as locally controlled.
			return true;
		}

		return player.hasTurn;
	}

	/// <summary>
	/// Reset turn timeout
	/// </summary>
	public void SendHeartbeat()
	{
		// Unbuffered heartbeat that resets the opponent's connection timeout.
		photonView.RPC ("OnHeartbeat", PhotonTargets.Others);
	}
	
	/// <summary>
	/// Reset turn timeout coming from network
	/// </summary>
	/// <param name="info">RPC Message</param>
	[PunRPC] 
	public void OnHeartbeat(PhotonMessageInfo info)
	{
		// Reset seconds since last refresh
		timeSinceOpponentPlayTime = 0;
		Global.global.hud.ShowOpponentConnectionIssue(false);
	}

	/// <summary>
	/// Marks the player ready and notifies its status to the opponent
	/// </summary>
	public void PlayerReady()
	{
		// Notify other
		photonView.RPC ("OnPlayerReady", PhotonTargets.AllBuffered);
	}
	
	/// <summary>
	/// Opponent player is ready
	/// </summary>
	/// <param name="info">RPC Message</param>
	[PunRPC] 
	public void OnPlayerReady(PhotonMessageInfo info)
	{
		// Find player and mark it ready
		NetworkPlayer player = NetworkManager.Instance.GetPlayer(info.sender.ID);
		// OnPlayerReady is sent AllBuffered, so the sender also runs this for itself. That marks
		// the local player ready through the same path.
		player.isReady = true;

		// If ready start match
		if(PhotonNetwork.player.IsMasterClient && 
		   networkManager.localPlayer.isReady && networkManager.opponentPlayer.isReady)
		{
			// Only the master starts the match, and only once both players are ready. AllBuffered
			// also delivers the start to a player who joins later.
			photonView.RPC ("OnStartMatch", PhotonTargets.AllBuffered);
		}
	}
	
	
	/// <summary>
	/// Starts the match
	/// </summary>
	/// <param name="info">RPC Message</param>
	[PunRPC]
	public void OnStartMatch(PhotonMessageInfo info)
	{
		// Hide profile
		Global.global.hud.HideProfile();

		// Notifies its start
		isMatchRunning = true;
		
		// Notify listeners
		List<IGameSynchronizerListener> listenersCopy = new List<IGameSynchronizerListener>(listeners);
		// A copy is iterated so listeners can add or remove themselves during the callback.
		foreach(IGameSynchronizerListener listener in listenersCopy)
		{
			listener.OnStartMatch();
		}
	}
	
	/// <summary>
	/// One player leaves the game
	/// </summary>
	/// <param name="info">RPC Message</param>
	[PunRPC]
	public void OnLeaveGame(PhotonMessageInfo info)
	{
		// get player
		NetworkPlayer player = networkManager.GetPlayer(info.sender.ID);
		
		// Notify left
		PlayerLeftGame(player);
	}
	
	public void PlayerLeftGame(NetworkPlayer player, bool localDisconnected = false)
	{
		// Check if the player just left (else was already left and left this member checked to the next if)
		Boolean playerJustLeft = !player.leftGame;
		// playerJustLeft is read before the flag is set, so only the first call for this player
		// counts as a fresh departure. The flag must be set before TryCreateResult so the result
		// reason sees this player as gone.
		player.leftGame = true;

		TryCreateResult(localDisconnected);

		if(player.isOpponent && !showedOpponentLeave)
		{
			// Opponent left, will appear in his dialog
			if(!networkManager.localPlayer.hasFinished || !networkManager.opponentPlayer.hasFinished)
			{
				Global.global.hud.playerInfoOpponent.speechBubble.Show("I give up!", 3.0f);
				showedOpponentLeave = true;
			}
		}

		// Opponent left the game
		if(player == NetworkManager.Instance.opponentPlayer)
		{
			if(networkManager.localPlayer.hasFinished)
			{
				// While the summary is open the scene is kept, so the player can choose to play
				// again.
				if(!Global.global.hud.IsMultiplayerSummaryOpen()) // if user is watching the score screen, don't close the game, we want him to be able to play another time
				{
					LeaveGame(1.5f, false);
				}
			}
			else if(!networkManager.localPlayer.hasTurn)
			{
				// If the opponent leaves during their own turn, the turn passes to the local
				// player when allowed. Otherwise the game closes after 1.5 s.
				if(CanChangeTurn())
				{
					// If the opponent leaves, and is the opponent turn we change turn then
					OnChangeTurn();
				}
				else
				{
					LeaveGame(1.5f, false);
				}
			}
			
			// Update cached message if opponent did not left voluntarily
			if(playerJustLeft && !player.hasFinished && player.connectionState == GameEngineNetworkPlayer.ConnectionState.Disconnected)
			{
				// Set only on the first departure of an opponent who had not finished and whose
				// connection state is Disconnected.
				NetworkManager.Instance.cachedRevengeMessage = "NoRevenge";
			}

			Global.global.hud.SetInvalidOpponentTime(false);
		}
		else // local player left the game, shut down this game
		{
			// This path takes any player that is not the opponent, including the local player from
			// OnNetworkDisconnected.
			LeaveGame();
		}
	}
	
	/// <summary>
	/// Cancels participation in the leaving of the game
	/// </summary>
	public void CancelLeaveGame()
	{
		if(!leavingGame)
		{
			// Once the leave has actually started, cancelling no longer applies.
			CancelInvoke("LeaveGame");
		}
	}

	/// <summary>
	/// Leaves the game after some delay
	/// </summary>
	/// <param name="delay">Delay until leaving</param>
	public void LeaveGame(float delay,  bool notifyOthers = true)
	{
		// notify other player on leave or not
		notifyOthersOnLeave = notifyOthers;

		// A delay of 0 leaves right away. Otherwise the parameterless overload runs later and
		// reads notifyOthersOnLeave at that time, so a second call before the timer fires changes
		// what gets sent.
		if(delay == 0)
		{
			LeaveGame();
		}
		else
		{
			Invoke ("LeaveGame", delay);
		}
	}

	/// <summary>
	/// Call to back to the menu scene
	/// </summary>
	public void LeaveGame()
	{
		if(leavingGame)
		{
			// Guards against a second scene load when a delayed Invoke and a direct call both
			// arrive.
			return; // we already left the game, avoid it to be called again and loaded again
		}

		// Notify other player
		if (notifyOthersOnLeave)
		{
			// OthersBuffered keeps the call in the room buffer, so it is delivered to a player who
			// joins later.
			photonView.RPC ("OnLeaveGame", PhotonTargets.OthersBuffered);
		}

		// Notify early stop
		leavingGame = true;
		
		// Notify listeners
		List<IGameSynchronizerListener> listenersCopy = new List<IGameSynchronizerListener>(listeners);
		// leavingGame is already true here, so a listener that calls LeaveGame again returns at
		// the guard.
		foreach(IGameSynchronizerListener listener in listenersCopy)
		{
			listener.OnLeaveGame();
		}

		// Marking the local player as left before TryCreateResult makes the result GiveUpLocal, or
		// BothLeft if the opponent had already gone.
		networkManager.localPlayer.leftGame = true;
		TryCreateResult();

		// Remove own buffered RPCs
		if(NetworkManager.Instance.IsConnected())
		{
			networkManager.RemoveRPCs(networkManager.localPlayer);
		}

		// Pause messages and leave the room
		networkManager.PauseMessageQueue();
		// Leaving the room happens after own buffered RPCs are removed, while this client is still
		// in the room.
		networkManager.LeaveRoom();

		// Load menu scene
		SceneManager.LoadScene("Menu");
	}

	/// <summary>
	/// Returns state of the player, depending on the 
	/// photon view belonging to
	/// </summary>
	/// <param name="photonView">Photon view of player to check</param>
	/// <returns></returns>
	public PlayerState GetPlayerState(PhotonView photonView)
	{
		// if no view, is a single player skater
		if(photonView == null)
		{
			// A skater without a view is single player. The same applies to any view outside
			// multiplayer.
			return PlayerState.SinglePlayer;
		}
		
		if(NetworkManager.Instance.IsMultiPlayer())
		{
			if(photonView.isMine)
			{
				return PlayerState.MultiplayerMine;
			}
			else
			{
				return PlayerState.MultiplayerRemote;
			}
		}
		
		return PlayerState.SinglePlayer;
	}

	/// <summary>
	/// The opponent counts as out if they finished, left, or are marked Disconnected.
	/// </summary>
	public bool HasOpponentFinishedOrDisconnected()
	{
		return networkManager.opponentPlayer.hasFinished ||
			networkManager.opponentPlayer.leftGame ||
			networkManager.opponentPlayer.connectionState ==
			GameEngineNetworkPlayer.ConnectionState.Disconnected;
	}

	/// <summary>
	/// Can change turn?
	/// </summary>
	/// <returns></returns>
	private bool CanChangeTurn()
	{
		// Turns never change before OnStartMatch has set isMatchRunning.
		if(!isMatchRunning)
		{
			return false;
		}
		
		// When the local player holds the turn and the opponent is out, the turn stays local so
		// play can go on alone.
		if(networkManager.localPlayer.hasTurn && HasOpponentFinishedOrDisconnected())
		{
			return false;
		}
		
		// A disconnected or departed local player never changes turn.
		if(networkManager.localPlayer.connectionState == GameEngineNetworkPlayer.ConnectionState.Disconnected || networkManager.localPlayer.leftGame)
		{
			return false;
		}
		
		// Once both have finished there are no turns left to pass.
		if(networkManager.localPlayer.hasFinished && networkManager.opponentPlayer.hasFinished)
		{
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Send turn change to the server
	/// </summary>
	public void RequestTurnChange()
	{
		// Only the current turn holder may ask. AllViaServer also routes the request to the master
		// client, which is the only client that acts on it.
		if(NetworkManager.Instance.IsMultiPlayer() && CanChangeTurn() && networkManager.localPlayer.hasTurn)
		{
			photonView.RPC ("OnRequestTurnChange", PhotonTargets.AllViaServer);
		}
	}

	/// <summary>
	/// Controls if the Game Timer is running.
	/// </summary>
	/// <param name="activate">True value to activate the timer; false value to disable.</param>
	public void ActivateGameTimer(bool activate){
		if (Global.global != null)
		{
			if (Global.global.game != null){
				Global.global.game.timerActive = activate;
			}
		}
	}

	/// <summary>
	/// Received 
	/// </summary>
	/// <param name="info"></param>
	[PunRPC]
	public void OnRequestTurnChange(PhotonMessageInfo info)
	{
		// Only the server will receive the message from this client
		if(PhotonNetwork.player.IsMasterClient)
		{
			// Get player and change turn if he has it (it have to)
			NetworkPlayer player = networkManager.GetPlayer(info.sender.ID);
			// The request is dropped unless the sender holds the turn when the master handles it.
			if(player != null && player.hasTurn)
			{	
				// Pause timer countdown for both players.
				ActivateGameTimer(false);
				// Call "OnChangeTurn" for both
				photonView.RPC ("OnChangeTurn", PhotonTargets.AllViaServer);
			}
		}
	}

	/// <summary>
	/// RPC entry point that forwards to the parameterless overload also used locally.
	/// </summary>
	[PunRPC]
	public void OnChangeTurn(PhotonMessageInfo info)
	{
		OnChangeTurn();
	}

	/// <summary>
	/// Change the turn for all players
	/// </summary>
	public void OnChangeTurn()
	{
		// Change turn if we can
		if(CanChangeTurn())
		{
			// Both skaters flip on every client, so each side ends up with mirrored turn state.
			networkManager.localPlayer.playerSkater.ChangeTurn();
			networkManager.opponentPlayer.playerSkater.ChangeTurn();
				
			// Reset state for both player
			Global.global.game.ResetForChangeTurn ();
		}
		// Related to the "RequestTurnChange" method above
		// Resume timer countdown in both clients. Upon changing turns.
		ActivateGameTimer(true);
	}
	
	/// <summary>
	/// Sends an extra time to opponent
	/// </summary>
	public void SendExtraTime()
	{
		// OthersBuffered so a player who joins later replays the event.
		photonView.RPC ("OnExtraTime", PhotonTargets.OthersBuffered);
	}
	
	/// <summary>
	/// Extra time to add in opponent
	/// received by RPC
	/// </summary>
	/// <param name="info">Info of the messge</param>
	[PunRPC]
	public void OnExtraTime(PhotonMessageInfo info)
	{
		Global.global.hud.AddOpponentExtraTime();
	}
	
	/// <summary>
	/// Sends a multiplier event
	/// </summary>
	/// <param name="index"></param>
	public void SendMultiplier(int index)
	{
		photonView.RPC ("OnMultiplier", PhotonTargets.OthersBuffered, index);
	}

	/// <summary>
	/// Multiplier received from network
	/// </summary>
	/// <param name="info">Multiplier index received</param>
	[PunRPC]
	public void OnMultiplier(int index, PhotonMessageInfo info)
	{
		Global.global.game.ActivateMultiplier(index, true);
	}
	
	/// <summary>
	/// Send a chat message to the opponent
	/// </summary>
	/// <param name="message">Message</param>
	public void SendChatMessage(Chat chat)
	{		
		// If last chat was send too soon
		if(timeSinceLastChatMessageSend <= 3.0f)
		{
			// Calculate spam points based on how soon was sent the message
			this.messageSpamPoints += (int)GameEngineMath.ScaleValueInvertedWithSourceClamped(this.timeSinceLastChatMessageSend, 0.0f, 3.0f, 5.0f, 1.0f);

			// If message == last message, highly attack penalization
			if(chat == this.lastChatSent)
			{
				// Repeating the same chat as last time adds one extra spam point.
				messageSpamPoints++;
			}
		}
		else
		{
			// After a gap of more than 3 s, points drop by 1.25 per second waited, truncated. For
			// example, a 10 s gap removes 12 points. The value never goes below 0.
			messageSpamPoints -= (int)(this.timeSinceLastChatMessageSend * 1.25f);
			if(messageSpamPoints < 0)
			{
				messageSpamPoints = 0;
			}
		}
		
		// Reset last chat delay
		timeSinceLastChatMessageSend = 0;
		
		// The delay timer and spam points were updated above even for a null or blocked chat, so
		// every attempt counts. Messages are sent only while points are below 15.
		if(chat != null && this.messageSpamPoints < 15)
		{
			if(NetworkManager.Instance.IsConnected())
			{
				photonView.RPC ("OnChatMessage", PhotonTargets.Others, chat.text, chat.id);
			}

			// An opponent who already left the room gets the text as a private message instead.
			// Null or empty text is not sent.
			if(NetworkManager.Instance.opponentPlayer != null && NetworkManager.Instance.opponentPlayer.leftGame && chat.text != null && chat.text != String.Empty)
			{
				NetworkManager.Instance.SendPrivateMessage (new GameEngineChatMessage(NetworkManager.Instance.opponentPlayer.playFabId, chat.text, null));
			}

			// Store message
			lastChatSent = chat;

			// and lower other music if applies
			if(chat.audioClip != null)
			{
				// The sender also lowers its own music for the clip.
				LowerVolumeOnChatMessage(chat.audioClip);
			}
			
		}
	}

	/// <summary>
	/// Message received from opponent
	/// </summary>
	/// <param name="message">Message received from opponent</param>
	[PunRPC] 
	public void OnChatMessage(string text, string chatId, PhotonMessageInfo info)
	{
		// The text is shown even when chatId matches no known chat. Sound plays only for a known
		// chat.
		if(text != null )
		{
			Global.global.hud.playerInfoOpponent.speechBubble.Show(text, 3.0f);
		}

		// search for chat
		Chat chat = GameProfile.Instance.GetChat(chatId);
		// Notify opponent message
		if( chat != null )
		{
			// Plays sound, if found
			AudioClip audioClip = chat.audioClip;
			if(audioClip == null)
			{
				// A known chat without its own clip falls back to the generic message sound.
				audioClip = Global.global.game.audioClipMessage; 
			}

			GameEngineAudio.Instance.PlayOneShot(audioClip);

			// Lowers the volume
			LowerVolumeOnChatMessage(audioClip);
		}
	}
	
	private void LowerVolumeOnChatMessage(AudioClip clip)
	{
		if(clip != null)
		{
			// Notifies listeners voice
			List<IGameSynchronizerListener> listenersCopy = new List<IGameSynchronizerListener>(listeners);
			bool handled = false;
			// Every listener is called; there is no early break. Any one returning true counts as
			// handled.
			foreach(IGameSynchronizerListener listener in listenersCopy)
			{
				bool handle = listener.OnTauntSound(clip);
				if(handle)
				{
					handled = true;
				}
			}

			// If has not been handled reduce background volume and continue
			if(isMatchRunning && !handled)
			{				
				// Reduce background volume and recover it after the clip length
				GameEngineAudio.Instance.SetBackGroundMusicVolume(Defs.kBackgroundTauntVolume, 0.0f);
				// Background music is lowered only during the match and only when no listener
				// handled the clip. It is restored after the clip's length.
				Invoke("RecoverBackgroundVolume", clip.length);

			}

			// Reduce dance volume and recover it after the clip length
			Global.global.game.SetDanceMusicVolume(Defs.kBackgroundTauntVolume);
			// Dance music is lowered and restored for every clip, whether or not a listener
			// handled it.
			Invoke("RecoverDanceVolume", clip.length);
		}
	}
	
	public void RecoverBackgroundVolume()
	{
		// Check summary state to now what value to recover
		float defaultVolume = !Global.global.hud.IsSummaryOpen() ? Defs.kBackgroundVolume : Defs.kBackgroundSummaryVolume;

		float volume = GameEngineAudio.Instance.GetBackGroundMusicVolume();
		// Volume is only ever raised back to the default, never lowered, so a level already at or
		// above the default is left alone.
		if(volume < defaultVolume)
		{
			GameEngineAudio.Instance.SetBackGroundMusicVolume(defaultVolume, 0.1f);
		}
	}
	
	public void RecoverDanceVolume()
	{
		// Dance music returns to full volume, 1.0.
		Global.global.game.SetDanceMusicVolume(1.0f);
	}

	/// <summary>
	/// Send skip of the intro
	/// </summary>
	public void SendSkipIntro()
	{
		// The local flag is set before TryStartCountdown, so whichever side records the second
		// skip sees both flags set.
		NetworkManager.Instance.localPlayer.skippedIntro = true;
		photonView.RPC ("OnSkipIntro", PhotonTargets.OthersBuffered);
		TryStartCountdown();
	}
	
	/// <summary>
	/// Opponent skipped intro on the receiving side
	/// </summary>
	/// <param name="info"></param>
	[PunRPC]
	public void OnSkipIntro(PhotonMessageInfo info)
	{
		NetworkManager.Instance.opponentPlayer.skippedIntro = true;
		TryStartCountdown();
	}
	
	/// <summary>
	/// Try to start a countdown, if both players are ready
	/// </summary>
	private void TryStartCountdown()
	{
		// Start countdown if we are master and both players
		// have skipped the intro
		if(NetworkManager.Instance.localPlayer.photonPlayer.IsMasterClient
		   && NetworkManager.Instance.localPlayer.skippedIntro && NetworkManager.Instance.opponentPlayer.skippedIntro)
		{
			// Only the master sends the countdown, so it starts once for both players.
			SendStartCountdown();
		}
	}
	
	/// <summary>
	/// Send start count down
	/// </summary>
	void SendStartCountdown()
	{
		// Notify to the players
		photonView.RPC ("OnStartCountdown", PhotonTargets.AllViaServer);
	}
	
	/// <summary>
	/// Receives the notification to start the countdown
	/// </summary>
	/// <param name="info"></param>
	[PunRPC]
	public void OnStartCountdown(PhotonMessageInfo info)
	{
		// Notify listeners
		List<IGameSynchronizerListener> listenersCopy = new List<IGameSynchronizerListener>(listeners);
		foreach(IGameSynchronizerListener listener in listenersCopy)
		{
			listener.OnStartCountdown();
		}
	}
	
	/// <summary>
	/// Sends the game timer to opponent
	/// </summary>
	/// <param name="time"></param>
	public void SendPlayTime(int time)
	{
		// Unbuffered, because only the latest time matters. It also serves as a heartbeat on the
		// receiving side.
		photonView.RPC ("SetPlayTime", PhotonTargets.Others, time);
	}
	
	/// <summary>
	/// New time received from network
	/// </summary>
	/// <param name="time">New remaining time</param>
	[PunRPC]
	public void SetPlayTime(int time, PhotonMessageInfo info)
	{
		Global.global.hud.SetOpponentTime(time);	
		
		// From now on we have a recent opponent time
		// so we avoid start sending disconnections
		timeSinceOpponentPlayTime = 0;
		// A fresh time resets the connection timeout and hides the warning.
		Global.global.hud.ShowOpponentConnectionIssue(false);

		// Check time == 0
		if(time <= 0)
		{
			Global.global.game.PlayOpponentTimeOutHorn();
			
			if(NetworkManager.Instance.opponentPlayer != null)
			{
				NetworkManager.Instance.opponentPlayer.timeOver = true;	
			}
		}
	}

	/// <summary>
	/// Get trick definition with matching trick No
	/// </summary>
	/// <param name="trickNo"></param>
	/// <returns></returns>
	TrickDefinition GetTrickDefinition(int trickNo)
	{
		// Linear search that returns the first definition with a matching trickNo, or null if none
		// match.
		foreach(TrickDefinition trickDefinition in GameProfile.Instance.trickDefinitions)
		{
			if(trickDefinition.trickNo == trickNo)
			{
				return trickDefinition;
			}
		}
		
		return null;
	}
		
	/// <summary>
	/// Sends to emit an start opponent log
	/// </summary>
	/// <param name="boardRotationAirStart"></param>
	/// <param name="rot3dNow"></param>
	public void SendStartOpponentLog(float boardRotationAirStart, float rot3dNow)
	{
		photonView.RPC("OnStartOpponentLog", PhotonTargets.Others, boardRotationAirStart, rot3dNow);
	}
	
	/// <summary>
	/// Opponent log received
	/// </summary>
	/// <param name="boardRotationAirStart"></param>
	/// <param name="rot3dNow"></param>
	[PunRPC]
	public void OnStartOpponentLog(float boardRotationAirStart, float rot3dNow, PhotonMessageInfo info)
	{		
		NetworkManager.Instance.opponentPlayer.playerSkater.skateboard.inAirStartRot3d = boardRotationAirStart;
		NetworkManager.Instance.opponentPlayer.playerSkater.skateboard.rot3dnowSync = rot3dNow;
		// Activate this for the opponent and not the local player
		Global.global.game.showOpponentMessages = true;
	}

	/// <summary>
	/// Text all tricks end received
	/// </summary>
	/// <param name="info"></param>
	public void SendTrickTextAllTricksEnd(int trickScore, int submessageScore, int overallScore, bool nullMessages, int bonusCount, int variationBonus)
	{
		// Don't send this event of trick end if player has not turn
		if(networkManager.localPlayer.hasTurn)
		{
			// Only the turn holder reports trick ends, so the receiver does not apply its own
			// score events twice.
			photonView.RPC("SetTrickTextAllTricksEnd", PhotonTargets.Others, trickScore, submessageScore, overallScore, nullMessages, bonusCount, variationBonus);
		}
	}
	
	/// <summary>
	/// Text of all tricks received
	/// </summary>
	[PunRPC]
	public void SetTrickTextAllTricksEnd(int trickScore, int submessageScore, int overallScore, bool nullMessages, int bonusCount, int variationBonus, PhotonMessageInfo info)
	{
		Game game = Global.global.game;
		game.TrickTextAllTricksEnd(trickScore, submessageScore);
		// In take-over mode the opponent's overall score is not updated here.
		if(!game.IsTakeOverMode())
		{
			game.SetOpponentScore(overallScore);

			NetworkManager.Instance.opponentPlayer.score.Value = overallScore;
		}
			
		if(variationBonus != 0)
		{
			game.VariationBonusText(bonusCount, variationBonus);
		}
		
		if(nullMessages)
		{
			game.SetMessagesNull();
		}
			
		// Clears the flag set in OnStartOpponentLog, ending the display of opponent messages.
		game.showOpponentMessages = false;
	}
	
	/// <summary>
	/// Text single trick end
	/// </summary>
	public void SendTrickTextSingleTrickEnd(int rotationSinceAirStart, int messagePoints, int submessagePoints)
	{
		photonView.RPC("SetTrickTextSingleTrickEnd", PhotonTargets.Others, rotationSinceAirStart, messagePoints, submessagePoints);
	}
	
	/// <summary>
	/// Text for single trick end
	/// </summary>
	[PunRPC]
	public void SetTrickTextSingleTrickEnd(int rotationSinceAirStart, int messagePoints, int submessagePoints, PhotonMessageInfo info)
	{
		Game game = Global.global.game;
		game.showOpponentMessages = false;
		game.TrickTextSingleTrickEnd(rotationSinceAirStart, messagePoints, submessagePoints);
	}
	
	/// <summary>
	/// Message of all tricks failed
	/// </summary>
	public void SendTrickTextAllTricksFailed(bool nullMessages, int submessagePoints, bool playPain = false)
	{
		if(NetworkManager.Instance.IsMultiPlayer() && networkManager.localPlayer.hasTurn)
		{
			photonView.RPC("SetTrickTextAllTricksFailed", PhotonTargets.Others, nullMessages, submessagePoints, playPain);
		}
	}
	
	/// <summary>
	/// Message of all tricks failed
	/// </summary>
	[PunRPC]
	public void SetTrickTextAllTricksFailed(bool nullMessages, int submessagePoints, bool playPain, PhotonMessageInfo info)
	{
		Game game = Global.global.game;
		game.TrickTextAllTricksFailed(submessagePoints);
		game.showOpponentMessages = false;

		if(nullMessages)
		{
			game.SetMessagesNull();
		}
		
		// If opponent send fail, play pain sound
		if(playPain && networkManager.opponentPlayer != null && 
			networkManager.opponentPlayer.playerSkater != null && 
			networkManager.opponentPlayer.playerSkater.skater != null)
		{
			networkManager.opponentPlayer.playerSkater.skater.PlayPainSound();
		}
	}
	
	/// <summary>
	/// Message of grind text update
	/// </summary>
	public void SendGrindTextUpdate(int messagePoints)
	{
		photonView.RPC("SetGrindTextUpdate", PhotonTargets.Others, messagePoints);
	}
	
	/// <summary>
	/// Message received for update the grind
	/// </summary>
	[PunRPC]
	public void SetGrindTextUpdate(int messagePoints, PhotonMessageInfo info)
	{
		Game game = Global.global.game;
		game.GrindTextUpdate(messagePoints);
	}
	
	/// <summary>
	/// Send opponent attach a rail
	/// </summary>
	public void SendAttachingRail(bool attaching, Vector3 position)
	{
		photonView.RPC("SetAttachingRail", PhotonTargets.Others, attaching, position);
	}
	
	/// <summary>
	/// Opponent skater attached to another rail
	/// </summary>
	/// <param name="attaching">The other skater is attaching</param>
	/// <param name="position">Position on the rail</param>
	[PunRPC]
	public void SetAttachingRail(bool attaching, Vector3 position, PhotonMessageInfo info)
	{
		Game game = Global.global.game;
		if(game.opponentPlayerSkater != null && game.opponentPlayerSkater.skateboard != null)
		{
			game.opponentPlayerSkater.skateboard.OpponentAttachingRail(attaching, position);
		}
	}
	
	/// <summary>
	/// Sends domination over an opponent's ramp
	/// </summary>
	/// <param name="rampName"></param>
	/// <param name="rampScore"></param>
	/// <param name="takeOver"></param>
	public void SendDomination(string rampName, int rampScore, bool takeOver)
	{
		photonView.RPC("SetDomination", PhotonTargets.Others, rampName, rampScore, takeOver);
	}
	
	/// <summary>
	/// Self ramp has been ramp by an opponent's domination
	/// </summary>
	/// <param name="info"></param>
	[PunRPC]
	public void SetDomination(string rampName, int rampScore, bool takeOver, PhotonMessageInfo info)
	{		
		Game game = Global.global.game;
		game.DominationByOpponent(rampName, rampScore, takeOver);
	}

	private void CheckRefundable(bool localDisconnected)
	{
		// A refund needs all of these: the local player disconnected, the opponent is still in
		// with connection state None, the result is a GiveUpLocal loss that is not a draw, the
		// user is logged in, and game.life has reached the configured minimum seconds played.
		if(localDisconnected && GameProfile.Instance.multiplayerResult != null && !networkManager.opponentPlayer.leftGame &&
		   networkManager.opponentPlayer.connectionState == GameEngineNetworkPlayer.ConnectionState.None && !GameProfile.Instance.multiplayerResult.win && !GameProfile.Instance.multiplayerResult.draw &&
		   GameProfile.Instance.multiplayerResult.reason == MultiplayerResult.Reason.GiveUpLocal && PlayerAccount.Instance.IsUserLoggedIn() &&
		   Global.global.game.life >= PlayerAccount.Instance.titleData.GameConfiguration.DisconnectRefunds.MinSecondsPlayed)
		{
			// Only refundable if left by disconnect and while both player where connected and
			// has not finished any match
			GameProfile.Instance.multiplayerResult.refundableDisconnect = true;
		}
	}
	
	/// <summary>
	/// Try to create multiplayer result if gave up player
	/// or both players finished (called when we left our or opponent's game
	/// </summary>
	public bool TryCreateResult(bool localDisconnected = false)
	{
		// Both player finished
		if(networkManager.localPlayer.hasFinished && networkManager.opponentPlayer.hasFinished)
		{
			// The result is created only once. Whichever branch matches first fixes the reason,
			// and later calls keep it. Both-finished is checked first, so finished players get
			// MatchEnd even if one of them left afterwards.
			if(GameProfile.Instance.multiplayerResult == null)
			{					
				// Create result
				MultiplayerResult result = new MultiplayerResult(MultiplayerResult.Reason.MatchEnd, networkManager.localPlayer, networkManager.opponentPlayer, Global.global.game.score.Value, networkManager.opponentPlayer.score.Value);
				GameProfile.Instance.multiplayerResult = result;
				
				// Analytics
				GameEngineAnalytics.Instance.DesignEvent("Match:End:BothFinished");
				GameEngineAnalytics.Instance.DesignEvent("Match:Done:Finished");
			}
			
			return true;
		}
		// We gave up, but opponent left before we left
		else if(!networkManager.localPlayer.leftGame && networkManager.opponentPlayer.leftGame)
		{
			if(GameProfile.Instance.multiplayerResult == null)
			{					
				// Create result
				MultiplayerResult result = new MultiplayerResult(MultiplayerResult.Reason.GiveUpOpponent, networkManager.localPlayer, networkManager.opponentPlayer, Global.global.game.score.Value, networkManager.opponentPlayer.score.Value);
				GameProfile.Instance.multiplayerResult = result;
				
				// Analytics
				GameEngineAnalytics.Instance.DesignEvent("Match:End:OpponentGiveUp");
			}
			
			return true;
		}
		// We leaved before the opponent left
		else if(!networkManager.opponentPlayer.leftGame && networkManager.localPlayer.leftGame)
		{
			if(GameProfile.Instance.multiplayerResult == null)
			{
				// Create result
				MultiplayerResult result = new MultiplayerResult(MultiplayerResult.Reason.GiveUpLocal, networkManager.localPlayer, networkManager.opponentPlayer, Global.global.game.score.Value, networkManager.opponentPlayer.score.Value);
				GameProfile.Instance.multiplayerResult = result;

				// Analytics
				GameEngineAnalytics.Instance.DesignEvent("Match:End:GiveUp");
			}

			// This runs even when a result already existed, so a disconnect that arrives after the
			// result was created can still mark it refundable.
			CheckRefundable(localDisconnected);
			return true;
		}
		// Both left the game, happens eg. when local player left and opponent did after 1.5f
		else if(networkManager.localPlayer.leftGame && networkManager.opponentPlayer.leftGame)
		{
			if(GameProfile.Instance.multiplayerResult == null)
			{
				// Create result
				MultiplayerResult result = new MultiplayerResult(MultiplayerResult.Reason.MatchEnd, networkManager.localPlayer, networkManager.opponentPlayer, Global.global.game.score.Value, networkManager.opponentPlayer.score.Value);
				GameProfile.Instance.multiplayerResult = result;
				
				// Analytics
				GameEngineAnalytics.Instance.DesignEvent("Match:End:BothLeft");
			}
			
			return true;
		}
	
		// False while nobody has left and at least one player has not finished. Callers treat that
		// as "no summary yet".
		return false;
	}

	/// <summary>
	/// Tries to create result and shows summary of the match
	/// </summary>
	public void TryShowSummary()
	{
		bool shouldShowSummary = TryCreateResult();
		
		if(shouldShowSummary)
		{		
			Global.global.hud.ShowSummary();
		}
	}

	/// <summary>
	/// Sends player has finished the match
	/// </summary>
	/// <param name="score"></param>
	public void SendFinalScore(int score)
	{
		// Local score and finished flag are set before TryShowSummary, so TryCreateResult can see
		// that the local player has finished.
		NetworkManager.Instance.localPlayer.score.Value = score;
		NetworkManager.Instance.localPlayer.hasFinished = true;
		
		photonView.RPC ("OnFinalScore", PhotonTargets.OthersBuffered, score);
		
		// Show summary if we can
		TryShowSummary();
	}
	
	/// <summary>
	/// Opponent has finished the match
	/// </summary>
	/// <param name="score"></param>
	[PunRPC]
	public void OnFinalScore(int score, PhotonMessageInfo info)
	{
		// Find player and set final score
		NetworkPlayer player = NetworkManager.Instance.GetPlayer(info.sender.ID);
		if(player != null)
		{
			player.score.Value = score;
			player.hasFinished = true;

			if(player.isOpponent)
			{
				Global.global.hud.SetOpponentScore(score);
			}
		}
		
		// Reset multiplier and others.
		Global.global.game.ResetMultiplier();
		
		// Show summary if we can
		TryShowSummary();
	}
	
	/// <summary>
	/// Connect objects between the two opponents and tell them
	/// that if they can start (eg they have the same level)
	/// </summary>
	public void AssignOpponents()
	{		
		// Only the master calls this in the shown code, so the master's own skater starts with the
		// turn.
		networkManager.localPlayer.playerSkater.SetTurn(true, false);
		networkManager.opponentPlayer.playerSkater.SetTurn(false, false);
	}
	
	/// <summary>
	/// Receives a player instantiated flag
	/// </summary>
	/// <param name="id">Player ID</param>
	public void OnPlayerInstantiated(int id)
	{
		// Mark player instantiated
		NetworkPlayer player = networkManager.GetPlayer(id);
		if(player != null)
		{
			player.instantiated = true;	
		}
		
		// If both instantiated notify it to all
		if(PhotonNetwork.player.IsMasterClient && 
		   networkManager.localPlayer.instantiated && networkManager.opponentPlayer.instantiated)
		{
			// Link objects to players
			AssignOpponents();
			
			// Continue
			photonView.RPC ("OnAllPlayersCreated", PhotonTargets.AllBufferedViaServer);
		}
	}
	
	/// <summary>
	/// All players has been created
	/// </summary>
	[PunRPC]
	public void OnAllPlayersCreated(PhotonMessageInfo info)
	{
	}
	
	/// <summary>
	/// Simulate win
	/// </summary>
	public void SimulateWin(bool notifyOther = true)
	{
		// Set result
		MultiplayerResult result = new MultiplayerResult(MultiplayerResult.Reason.Simulate, networkManager.localPlayer, networkManager.opponentPlayer, UnityEngine.Random.Range(5000, 10000), UnityEngine.Random.Range(1000, 4000));
		
		// Notify if wanted just in case happens on an online match
		if(notifyOther)
		{
			// Paired with the opposite result on the other client. The receiver passes false so
			// the message does not bounce back.
			photonView.RPC ("SetSimulateLoose", PhotonTargets.Others);
		}
		
		// Set result
		GameProfile.Instance.multiplayerResult = result;
		
		// Leaves the game
		LeaveGame();
	}
	
	/// <summary>
	/// Simulate loose
	/// </summary>
	public void SimulateLoose(bool notifyOther = true)
	{
		// Set result
		MultiplayerResult result = new MultiplayerResult(MultiplayerResult.Reason.Simulate, networkManager.localPlayer, networkManager.opponentPlayer, UnityEngine.Random.Range(1000, 4000), UnityEngine.Random.Range(5000, 10000));
		
		// Notify if wanted just in case happens on an online match
		if(notifyOther)
		{
			photonView.RPC ("SetSimulateWin", PhotonTargets.Others);
		}
		
		// Set result
		GameProfile.Instance.multiplayerResult = result;
		
		// Leaves the game
		LeaveGame();
	}
	
	[PunRPC]
	public void SetSimulateWin(PhotonMessageInfo info)
	{
		// false stops this client from sending the result back again.
		SimulateWin(false);
	}
	
	[PunRPC]
	public void SetSimulateLoose(PhotonMessageInfo info)
	{
		SimulateLoose(false);
	}
	
	/// <summary>
	/// Network connected
	/// </summary>
	public void OnNetworkConnected()
	{
		
	}
	
	/// <summary>
	/// Network connected to master
	/// </summary>
	public void OnNetworkConnectedMaster()
	{
	
	}
	
	private bool HaveBothFinished()
	{
		return networkManager.localPlayer.hasFinished && networkManager.opponentPlayer.hasFinished;
	}
	
	/// <summary>
	/// Network disconnected
	/// </summary>
	public void OnNetworkDisconnected()
	{
		if(NetworkManager.Instance.localPlayer != null)
		{
			// Analytics
			GameEngineAnalytics.Instance.DesignEvent("Match:Done:Disconnect");

			// Only an unexpected drop is reported: one with no result yet and where the local
			// player had not already left.
			if(GameProfile.Instance.multiplayerResult == null && !NetworkManager.Instance.localPlayer.leftGame)
			{
				// Information
				NetworkManager.Instance.disconnectedInGame = true;
				ReportDisconnect();
			}

			// localDisconnected true lets CheckRefundable mark the loss as refundable.
			PlayerLeftGame(NetworkManager.Instance.localPlayer, true);
		}
	}

	/// <summary>
	/// Report unexpected disconnection
	/// </summary>
	void ReportDisconnect()
	{
		Dictionary<string, object> data = new Dictionary<string, object>();
		// The cause is stored as a string in the event data.
		data.Add ("Cause", NetworkManager.Instance.lastDisconnectCause.ToString());

		if(GameProfile.Instance.selectedEventConfiguration != null)
		{
			data.Add ("Event", GameProfile.Instance.selectedEventConfiguration.eventDefinition.name);
		}

		// Local player data
		if(networkManager.localPlayer != null)
		{
			data.Add ("Score", networkManager.localPlayer.score.Value);
			data.Add ("HasTurn", networkManager.localPlayer.hasTurn);
			data.Add ("TimeLeft", Global.global.game.time);
			data.Add ("Finished", networkManager.localPlayer.hasFinished);
		}

		// Opponent data
		if(networkManager.opponentPlayer != null)
		{
			data.Add ("ScoreOpponent", networkManager.opponentPlayer.score.Value);
			data.Add ("HasTurnOpponent", networkManager.opponentPlayer.hasTurn);
			data.Add ("TimeLeftOpponent", Global.global.hud.opponentTime);
			data.Add ("FinishedOpponent", networkManager.opponentPlayer.hasFinished);
		}

		GameEngineSingleton<PlayerAccount>.Instance.WritePlayerEvent("player_disconnected", data);
	}
	
	/// <summary>
	/// Network connection failed
	/// </summary>
	public void OnNetworkConnectFailed(DisconnectCause cause){}
	
	/// <summary>
	/// Lobby joined, so we can join a room good idea then
	/// </summary>
	/// <param name="name">Name of the lobby</param>
	public void OnNetworkLobbyJoined(string name)
	{
		
	}
	
	/// <summary>
	/// Lobby statistics updated
	/// </summary>
	public void OnNetworkLobbyStatisticsUpdated()
	{
	
	}
	
	/// <summary>
	/// Random room cannot be joined
	/// </summary>
	/// <param name="errorCode">Error code of the connection fail</param>
	public void OnNetworkRoomJoinRandomFailed(int errorCode)
	{
		
	}
	
	/// <summary>
	/// Room cannot be joined
	/// </summary>
	/// <param name="errorCode">Error code of the connection fail</param>
	public void OnNetworkRoomJoinFailed(int errorCode)
	{
		
	}
	
	/// <summary>
	/// Room joined
	/// </summary>
	public void OnNetworkRoomJoined()
	{
	
	}
	
	/// <summary>
	/// New player joined to the room
	/// </summary>
	/// <param name="player">Player that just entered the room</param>
	public void OnNetworkPlayerJoined(NetworkPlayer player){}
	
	/// <summary>
	/// Player left the room
	/// </summary>
	/// <param name="player">Player that just left the room</param>
	public void OnNetworkPlayerDisconnected(NetworkPlayer player)
	{
		// If the local player sent a chat less than 1.5 s before the opponent dropped, that text
		// is resent as a private message so it still reaches them outside the room.
		if (player.isOpponent)
		{
			// We are sure it's opponent player because it just can be in the same room

			// If opponent player has just sent a message... Send cached revenge message
			if(NetworkManager.Instance.opponentPlayer != null && timeSinceLastChatMessageSend < 1.5f
				&& lastChatSent != null && lastChatSent.text != null && lastChatSent.text != String.Empty)
			{
				NetworkManager.Instance.SendPrivateMessage (new GameEngineChatMessage(NetworkManager.Instance.opponentPlayer.playFabId, lastChatSent.text, null));
			}
		}

		PlayerLeftGame(player);
	}
	// Chat messages
	public virtual void OnChatGetMessages( string channelName, string[] senders, object[] messages){
	}
	public virtual void OnChatPrivateMessage(GameEngineChatMessage chatMessage){
		// Cache opponent player
		if(NetworkManager.Instance.opponentPlayer != null && chatMessage.senderPlayerID == NetworkManager.Instance.opponentPlayer.playFabId)
		{
			// Only private messages from the current opponent, matched by playFabId, overwrite the
			// cached revenge message.
			NetworkManager.Instance.cachedRevengeMessage = chatMessage.message; 
		}
	}
	public virtual void OnChatConnected(){

	}
	public virtual void OnChatOnlineStatusChanged(GameEngineChatFriend friend){

	}
	// Challenge requests
	public virtual void OnChallengeRequestReceived(GameEngineChallengeRequest challengeRequest_){
		
	}
	public virtual void OnChallengeRequestAborted(GameEngineChallengeRequest challengeRequest_){

	}
	public virtual void OnChallengeRequestRejected(GameEngineChallengeRequest challengeRequest_, string reason){

	}
	//RPC's
	public virtual void OnNetworkRPC(string message, object param){
	}
	public virtual void OnMatchPropertiesReceived(){

	}
	
}
