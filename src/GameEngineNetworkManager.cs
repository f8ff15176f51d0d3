using UnityEngine;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.Chat;
using System.Collections.Generic;

[Prefab("GameEngineNetworkManager")]
public abstract class GameEngineNetworkManager<T> : GameEngineSingleton<T>, IChatClientListener where T : GameEngineSingleton<T>
{
	protected GameEngineNetworkManager()
	{
	}

	[SerializeField]
	protected List<INetworkManagerListener> listeners;

	public System.Collections.Hashtable players;
	public NetworkPlayer localPlayer;

	public CloudRegionCode connectRegionCode = CloudRegionCode.none;
	public PhotonView photonView;

	private ChatClient chatClient;
	
	public List<GameEngineChatFriend> chatFriends;
	public List<GameEngineChallengeRequest> challengeRequests;
	private int chatOnlineStatus = 2;
	private string chatOnlineMessage = "Online";
	
	public ConnectionProtocol connectProtocol;
	private string lastChatUser;
	
	private int reconnectTries = 0;
	public DisconnectCause lastDisconnectCause;

	private NetworkingPeerModifiedByZendator dummy;

	public Dictionary<string, object> matchProperties;

	// Private chat messages that carry a challenge request and its answers.
	const string kChallengeRequest = "ChallengeRequest";
	const string kChallengeAbort = "ChallengeAbort";
	const string kChallengeIgnore = "ChallengeIgnore";
	// The RPC message that carries the master client's match properties.
	const string kNegotiateMatchProperties = "NegotiateMatchProperties";
	// Scene view ID of this object's PhotonView, the same on every client.
	const int kPhotonViewID = 999;

	// When CheckConnection may next look at the connection, and next try to connect.
	private float nextConnectionCheck;
	private float nextConnectTry;

	public virtual void Awake()
	{
		if (listeners == null)
		{
			listeners = new List<INetworkManagerListener>();
		}
		if (chatFriends == null)
		{
			chatFriends = new List<GameEngineChatFriend>();
		}
		if (challengeRequests == null)
		{
			challengeRequests = new List<GameEngineChallengeRequest>();
		}
		Reset();

		// SendRPC and OnRPC go through a PhotonView on this object.
		photonView = GetComponent<PhotonView>();
		if (photonView == null)
		{
			photonView = gameObject.AddComponent<PhotonView>();
		}
		photonView.viewID = kPhotonViewID;
	}

	/// <summary>
	/// How long the connection is kept while the app is in the background.
	/// </summary>
	public void SetBackgroundTimeOut(float time)
	{
		PhotonNetwork.BackgroundTimeout = time;
	}

	void LogListeners()
	{
		foreach (INetworkManagerListener listener in listeners)
		{
			Debug.Log("GameEngineNetworkManager: listener " + listener);
		}
	}

	public virtual void AddListener(INetworkManagerListener listener)
	{
		if (!listeners.Contains(listener))
		{
			listeners.Add(listener);
		}
	}

	public virtual void RemoveListener(INetworkManagerListener listener)
	{
		listeners.Remove(listener);
	}

	/// <summary>
	/// Calls every listener. A copy of the list is walked, since listeners add and remove themselves in their callbacks.
	/// </summary>
	protected void NotifyListeners(System.Action<INetworkManagerListener> callback)
	{
		foreach (INetworkManagerListener listener in listeners.ToArray())
		{
			callback(listener);
		}
	}

	/// <summary>
	/// Does not throw when the index is at or past the end of the list. It sets indexOk to false
	/// and returns null instead.
	/// </summary>
	public INetworkManagerListener GetListener(int index, out bool indexOk)
	{
		if (index >= listeners.Count)
		{
			indexOk = false;
			return null;
		}

		indexOk = true;
		return listeners[index];
	}

	/// <summary>
	/// Another account logged in: the chat is remade under its user ID with its own friends, and the match connection under its name.
	/// </summary>
	public virtual void PlayerAccountChanged()
	{
		if (chatClient != null)
		{
			chatClient.Disconnect();
			chatClient = null;
		}
		chatFriends.Clear();
		challengeRequests.Clear();
		lastChatUser = null;
		if (PhotonNetwork.connected)
		{
			PhotonNetwork.Disconnect();
		}
		reconnectTries = 0;
		nextConnectTry = 0;
	}

	/// <summary>
	/// Connects to the match server in the region from the title data, or the best one when none is set.
	/// </summary>
	public virtual void Connect()
	{
		if (PhotonNetwork.connectionState != ConnectionState.Disconnected)
		{
			return;
		}
		PhotonNetwork.SwitchToProtocol(connectProtocol);
		PhotonNetwork.EnableLobbyStatistics = true;
		PhotonNetwork.player.NickName = PlayerAccount.Instance.userProfile.userDisplayName;
		if (connectRegionCode == CloudRegionCode.none)
		{
			PhotonNetwork.ConnectToBestCloudServer(GameEngine.buildConfiguration.gameVersion);
		}
		else
		{
			PhotonNetwork.ConnectToRegion(connectRegionCode, GameEngine.buildConfiguration.gameVersion);
		}
	}

	public virtual void ConnectChat(string userID)
	{
		lastChatUser = userID;
		chatClient = new ChatClient(this, connectProtocol);
		chatClient.Connect(PhotonNetwork.PhotonServerSettings.ChatAppID, GameEngine.buildConfiguration.gameVersion, new AuthenticationValues(userID));
	}

	/// <summary>
	/// Keeps a logged-in player connected to the match server and the chat, trying again after a failure with a growing wait (2 s
	/// more each try, at most 30 s). Looks once a second.
	/// </summary>
	public virtual void CheckConnection()
	{
		if (Time.realtimeSinceStartup < nextConnectionCheck)
		{
			return;
		}
		nextConnectionCheck = Time.realtimeSinceStartup + 1f;

		if (!PlayerAccount.Instance.IsUserLoggedIn())
		{
			return;
		}

		string userID = PlayerAccount.Instance.userProfile.userPlayerAccountID;
		if (string.IsNullOrEmpty(userID))
		{
			// The account's info has not come yet.
			return;
		}
		if (lastChatUser != null && lastChatUser != userID)
		{
			PlayerAccountChanged();
		}

		if (chatClient == null || chatClient.State == ChatState.Disconnected)
		{
			ConnectChat(userID);
		}

		if (PhotonNetwork.connectionState == ConnectionState.Disconnected && Time.realtimeSinceStartup >= nextConnectTry)
		{
			reconnectTries++;
			nextConnectTry = Time.realtimeSinceStartup + Mathf.Min(2f * reconnectTries, 30f);
			Connect();
		}
	}

	/// <summary>
	/// Returns null while no chat client exists. A user already in chatFriends gets the existing
	/// entry back and no second friend request to the chat service, so each user ID is held once.
	/// </summary>
	public virtual GameEngineChatFriend AddChatFriend(string userID)
	{
		if (chatClient == null)
		{
			return null;
		}

		GameEngineChatFriend inFriend = GetChatFriend(userID);
		if (inFriend != null)
		{
			// Already exists
			return inFriend;
		}

		inFriend = new GameEngineChatFriend();
		inFriend.userID = userID;
		// The friend goes into the local list before the chat client is told, so GetChatFriend
		// finds it at once.
		chatFriends.Add(inFriend);

		chatClient.AddFriends(new[] { userID });

		return inFriend;
	}

	public virtual GameEngineChatFriend GetChatFriend(string userID)
	{
		foreach (GameEngineChatFriend friend in chatFriends)
		{
			if (friend.userID == userID)
			{
				return friend;
			}
		}

		return null;
	}

	public virtual void Disconnect()
	{
		PhotonNetwork.Disconnect();
	}

	public virtual void OnDisconnectedFromPhoton()
	{
		if (localPlayer != null)
		{
			localPlayer.connectionState = GameEngineNetworkPlayer.ConnectionState.Disconnected;
		}
		NotifyListeners(listener => listener.OnNetworkDisconnected());
	}

	public virtual void OnConnectedToPhoton()
	{
		NotifyListeners(listener => listener.OnNetworkConnected());
	}

	public virtual void OnConnectedToMaster()
	{
		reconnectTries = 0;
		NotifyListeners(listener => listener.OnNetworkConnectedMaster());
	}

	public virtual void OnFailedToConnectToPhoton(DisconnectCause cause)
	{
		lastDisconnectCause = cause;
		NotifyListeners(listener => listener.OnNetworkConnectFailed(cause));
	}

	/// <summary>
	/// An established connection failed; OnDisconnectedFromPhoton follows.
	/// </summary>
	public virtual void OnConnectionFail(DisconnectCause cause)
	{
		lastDisconnectCause = cause;
	}

	public virtual bool IsConnected()
	{
		return PhotonNetwork.connected;
	}

	/// <summary>
	/// Connected and not on the way into or out of a room, so lobbies and rooms can be joined.
	/// </summary>
	public virtual bool IsConnectedAndReady()
	{
		return PhotonNetwork.connectedAndReady;
	}

	public virtual void JoinLobby(string lobbyName, LobbyType lobbyType = LobbyType.Default)
	{
		PhotonNetwork.JoinLobby(new TypedLobby(lobbyName, lobbyType));
	}

	public virtual void OnJoinedLobby()
	{
		NotifyListeners(listener => listener.OnNetworkLobbyJoined(PhotonNetwork.lobby.Name));
	}

	public virtual void OnLobbyStatisticsUpdate()
	{
		NotifyListeners(listener => listener.OnNetworkLobbyStatisticsUpdated());
	}

	/// <summary>
	/// Returns -1 both when no lobby statistics have arrived yet and when no lobby of that name is
	/// listed, so the two cases look the same. 0 is a real count.
	/// </summary>
	public virtual int GetPlayerCountInLobby(string lobbyName)
	{
		if (PhotonNetwork.LobbyStatistics != null)
		{
			foreach (TypedLobbyInfo info in PhotonNetwork.LobbyStatistics)
			{
				if (info.Name == lobbyName)
				{
					return info.PlayerCount;
				}
			}
			return -1;
		}

		return -1;
	}

	/// <summary>
	/// Leaves the current room, if any; OnLeftRoom and then OnConnectedToMaster follow.
	/// </summary>
	public virtual void LeaveRoom()
	{
		if (PhotonNetwork.inRoom)
		{
			PhotonNetwork.LeaveRoom();
		}
	}

	public virtual void JoinRandomRoom(Hashtable expectedCustomRoomProperties = null, byte expectedMaxPlayers = 0, MatchmakingMode matchingType = MatchmakingMode.FillRoom, TypedLobby typedLobby = null, string sqlLobbyFilter = null, string[] expectedUsers = null)
	{
		PhotonNetwork.JoinRandomRoom(expectedCustomRoomProperties, expectedMaxPlayers, matchingType, typedLobby, sqlLobbyFilter, expectedUsers);
	}

	/// <summary>
	/// codeAndMsg holds the error code (32760: no room matched) and a message.
	/// </summary>
	public virtual void OnPhotonRandomJoinFailed(object[] codeAndMsg)
	{
		NotifyListeners(listener => listener.OnNetworkRoomJoinRandomFailed(System.Convert.ToInt32(codeAndMsg[0])));
	}

	public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg)
	{
		NotifyListeners(listener => listener.OnNetworkRoomJoinFailed(System.Convert.ToInt32(codeAndMsg[0])));
	}

	/// <summary>
	/// A room that could not be made could not be joined either.
	/// </summary>
	public void OnPhotonCreateRoomFailed(object[] codeAndMsg)
	{
		NotifyListeners(listener => listener.OnNetworkRoomJoinFailed(System.Convert.ToInt32(codeAndMsg[0])));
	}

	/// <summary>
	/// Makes a room for maxPlayers and joins it; a null name lets the server pick one.
	/// </summary>
	public virtual void CreateRoom(string roomName, int maxPlayers, TypedLobby typedLobby = null, RoomOptions roomOptions = null)
	{
		if (roomOptions == null)
		{
			roomOptions = new RoomOptions();
		}
		roomOptions.MaxPlayers = (byte)maxPlayers;
		PhotonNetwork.CreateRoom(roomName, roomOptions, typedLobby);
	}

	/// <summary>
	/// The players table is made anew from the room's players, and every listener hears of the room and of each player in it.
	/// </summary>
	public virtual void OnJoinedRoom()
	{
		Reset();
		List<NetworkPlayer> joined = new List<NetworkPlayer>();
		foreach (PhotonPlayer photonPlayer in PhotonNetwork.playerList)
		{
			joined.Add(AddPlayer(photonPlayer));
		}

		NotifyListeners(listener => listener.OnNetworkRoomJoined());
		foreach (NetworkPlayer player in joined)
		{
			OnNetworkPlayerJoined(player);
		}
	}

	public virtual void OnPhotonPlayerConnected(PhotonPlayer photonPlayer)
	{
		NetworkPlayer player = AddPlayer(photonPlayer);
		if (player != null)
		{
			OnNetworkPlayerJoined(player);
		}
	}

	public virtual void OnNetworkPlayerJoined(NetworkPlayer player)
	{
		NotifyListeners(listener => listener.OnNetworkPlayerJoined(player));
	}

	/// <summary>
	/// The player is marked disconnected and taken out of the players table; references to it stay valid.
	/// </summary>
	public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
	{
		NetworkPlayer player = GetPlayer(otherPlayer.ID);
		if (player == null)
		{
			return;
		}
		player.connectionState = GameEngineNetworkPlayer.ConnectionState.Disconnected;
		players.Remove(player.id);
		OnNetworkPlayerDisconnected(player);
	}

	public virtual void OnNetworkPlayerDisconnected(NetworkPlayer discPlayer)
	{
		NotifyListeners(listener => listener.OnNetworkPlayerDisconnected(discPlayer));
	}

	/// <summary>
	/// players is keyed by the boxed Photon player ID. An ID not in the table gives null.
	/// </summary>
	public virtual NetworkPlayer GetPlayer(int id)
	{
		if (players.ContainsKey(id))
		{
			return players[id] as NetworkPlayer;
		}
		return null;
	}

	/// <summary>
	/// A second entry for the same Photon ID is refused: it logs an error and returns null, and the
	/// first entry and localPlayer stay as they were. Hashtable.Add would otherwise throw on the
	/// duplicate key.
	/// </summary>
	NetworkPlayer AddPlayer(PhotonPlayer photonPlayer)
	{
		NetworkPlayer player = GetPlayer(photonPlayer.ID);

		if (player != null)
		{
			Debug.LogError("GameEngineNetworkManager: Player with ID " + photonPlayer.ID + " already added");
			return null;
		}

		player = new NetworkPlayer();
		player.id = photonPlayer.ID;
		player.photonPlayer = photonPlayer;
		player.name = photonPlayer.NickName;
		player.isLocal = photonPlayer.IsLocal;
		// The local player is kept in its own field so it can be reached without searching
		// players.
		if (player.isLocal)
		{
			localPlayer = player;
		}
		players.Add(player.id, player);
		return player;
	}

	public virtual int CountPlayers()
	{
		return players.Keys.Count;
	}

	/// <summary>
	/// Drops every player and the local player reference by swapping in a new table.
	/// </summary>
	public virtual void Reset()
	{
		players = new System.Collections.Hashtable();
		localPlayer = null;
	}

	/// <summary>
	/// While paused, incoming Photon messages are held back rather than dispatched, until
	/// ResumeMessageQueue lets them through.
	/// </summary>
	public virtual void PauseMessageQueue()
	{
		PhotonNetwork.isMessageQueueRunning = false;
	}

	public virtual void ResumeMessageQueue()
	{
		PhotonNetwork.isMessageQueueRunning = true;
	}

	/// <summary>
	/// Display name for the region of the current connection. Any code not listed, including none,
	/// reads as Unknown.
	/// </summary>
	public virtual string GetConnectedRegion()
	{
		switch (PhotonNetwork.networkingPeer.CloudRegion)
		{
			case CloudRegionCode.eu: return "Europe";
			case CloudRegionCode.us: return "US East";
			case CloudRegionCode.asia: return "Asia";
			case CloudRegionCode.jp: return "Japan";
			case CloudRegionCode.au: return "Australia";
			case CloudRegionCode.usw: return "US West";
			case CloudRegionCode.sa: return "South America";
			case CloudRegionCode.cae: return "Canada";
			case CloudRegionCode.kr: return "South Korea";
			case CloudRegionCode.@in: return "India";
			default: return "Unknown";
		}
	}

	public virtual void DebugReturn(DebugLevel level, string message)
	{
		if (level == DebugLevel.ERROR)
		{
			Debug.LogError("Chat: " + message);
		}
		else if (level == DebugLevel.WARNING)
		{
			Debug.LogWarning("Chat: " + message);
		}
		else
		{
			Debug.Log("Chat: " + message);
		}
	}

	/// <summary>
	/// Without the chat nothing is known of the friends any more: each one reads as offline until the chat is back.
	/// </summary>
	public virtual void OnDisconnected()
	{
		foreach (GameEngineChatFriend friend in chatFriends.ToArray())
		{
			if (friend.onlineStatus != 0)
			{
				friend.onlineStatus = 0;
				NotifyListeners(listener => listener.OnChatOnlineStatusChanged(friend));
			}
		}
	}

	/// <summary>
	/// The chat tells the friends this player's last status, and is told again of every friend known so far.
	/// </summary>
	public virtual void OnConnected()
	{
		chatClient.SetOnlineStatus(chatOnlineStatus, chatOnlineMessage);
		if (chatFriends.Count > 0)
		{
			chatClient.AddFriends(chatFriends.ConvertAll(friend => friend.userID).ToArray());
		}
		UpdateChatFriends();
		NotifyListeners(listener => listener.OnChatConnected());
	}

	public virtual void UpdateChatFriends()
	{
		if (PlayerAccount.Instance.ErrorOnInvalidState())
		{
			return;
		}

		// Friends from the player account are merged into the chat friend list, and AddChatFriend
		// skips ones already there. An error is ignored and leaves the list unchanged.
		PlayerAccount.Instance.GetFriendsList(
			(GameEnginePlayerAccountFriendsListResults result) =>
			{
				foreach (GameEnginePlayerAccountFriendsListEntry entry in result.entries)
				{
					AddChatFriend(entry.playerID);
				}
			},
			(GameEnginePlayerAccountError error) =>
			{

			}
		);
	}

	public virtual void SetChatOnlineStatus(int status, string statusMessage)
	{
		// The status is stored even when no chat client exists, so these fields always hold the
		// last values set.
		chatOnlineStatus = status;
		chatOnlineMessage = statusMessage;
		if (chatClient != null)
		{
			chatClient.SetOnlineStatus(status, statusMessage);
		}
	}

	public virtual void OnChatStateChange(ChatState state)
	{
		// Nothing to do on the way: OnConnected and OnDisconnected follow the states that matter.
	}

	public virtual void OnGetMessages(string channelName, string[] senders, object[] messages)
	{
		NotifyListeners(listener => listener.OnChatGetMessages(channelName, senders, messages));
	}

	/// <summary>
	/// A message is either plain text or an array of the text and its extra data (see SendPrivateMessage). Challenge messages go to
	/// OnReceivedChallengeMessage, the others to the listeners.
	/// </summary>
	public virtual void OnPrivateMessage(string sender, object message, string channelName)
	{		
		GameEngineChatMessage chatMessage = new GameEngineChatMessage(lastChatUser, message as string);
		object[] textAndExtra = message as object[];
		if (textAndExtra != null && textAndExtra.Length == 2)
		{
			chatMessage.message = textAndExtra[0] as string;
			chatMessage.extra = textAndExtra[1];
		}
		chatMessage.senderPlayerID = sender;

		if (chatMessage.message == kChallengeRequest || chatMessage.message == kChallengeAbort || chatMessage.message == kChallengeIgnore)
		{
			OnReceivedChallengeMessage(chatMessage);
		}
		else
		{
			NotifyListeners(listener => listener.OnChatPrivateMessage(chatMessage));
		}
	}

	public virtual void OnSubscribed(string[] channels, bool[] results)
	{
	}

	public virtual void OnUnsubscribed(string[] channels)
	{
	}

	/// <summary>
	/// Only friends in chatFriends are followed; status above 0 is online (3: playing).
	/// </summary>
	public virtual void OnStatusUpdate(string user, int status, bool gotMessage, object message)
	{
		GameEngineChatFriend friend = GetChatFriend(user);
		if (friend == null)
		{
			return;
		}
		friend.onlineStatus = status;
		NotifyListeners(listener => listener.OnChatOnlineStatusChanged(friend));
	}

	public virtual void Update()
	{
		if (chatClient != null)
		{
			chatClient.Service();
		}
		CheckConnection();
	}

	/// <summary>
	/// A message with one parameter to the players of the room; they hear it as OnNetworkRPC.
	/// </summary>
	public void SendRPC(string message, object param, PhotonTargets targets)
	{
		photonView.RPC("OnRPC", targets, message, param);
	}

	[PunRPC]
	public void OnRPC(string message, object param, PhotonMessageInfo info)
	{
		if (message == kNegotiateMatchProperties)
		{
			OnNegotiateMatchProperties(param as Dictionary<string, object>);
			return;
		}
		NotifyListeners(listener => listener.OnNetworkRPC(message, param));
	}

	/// <summary>
	/// Drops the RPCs the player left buffered in the room.
	/// </summary>
	public void RemoveRPCs(NetworkPlayer player)
	{
		PhotonNetwork.RemoveRPCs(player.photonPlayer);
	}

	//build match properties ... to be implemented in subclass extending this
	public virtual void BuildMatchProperties(Dictionary<string, object> properties)
	{

	}

	/// <summary>
	/// The master client builds the match properties and sends them to every player of the room, itself included; the others wait
	/// for them.
	/// </summary>
	public virtual void NegotiateMatchProperties()
	{
		if (!PhotonNetwork.isMasterClient)
		{
			return;
		}
		Dictionary<string, object> properties = new Dictionary<string, object>();
		BuildMatchProperties(properties);
		SendRPC(kNegotiateMatchProperties, properties, PhotonTargets.AllViaServer);
	}

	public virtual void OnMatchPropertiesReceived()
	{
		NotifyListeners(listener => listener.OnMatchPropertiesReceived());
	}

	public void OnNegotiateMatchProperties(Dictionary<string, object> properties)
	{
		matchProperties = properties;
		OnMatchPropertiesReceived();
	}

	/// <summary>
	/// Asks the server to send the offline friend a push notification inviting to a challenge.
	/// </summary>
	public void SendChallengeRequestInvitationPush(string playerID)
	{
		Dictionary<string, object> arguments = new Dictionary<string, object>();
		arguments.Add("PlayerID", playerID);
		arguments.Add("SenderName", PlayerAccount.Instance.userProfile.userDisplayName);
		PlayerAccount.Instance.ExecuteCloudScript("SendChallengeRequestInvitationPush", arguments, (result, resultArguments) => { }, error =>
		{
			Debug.LogWarning("GameEngineNetworkManager: challenge invitation push to " + playerID + " failed");
		});
	}

	/// <summary>
	/// Sends the request to the challenged friend by private message, with this player's name, the request's uid and its data.
	/// </summary>
	public void SendChallengeRequest(GameEngineChallengeRequest challengeRequest)
	{
		Dictionary<string, object> extra = new Dictionary<string, object>();
		extra.Add("uid", challengeRequest.uid);
		extra.Add("name", PlayerAccount.Instance.userProfile.userDisplayName);
		extra.Add("data", challengeRequest.data);
		SendPrivateMessage(new GameEngineChatMessage(challengeRequest.playerID, kChallengeRequest, extra));
	}

	/// <summary>
	/// Queues a received request (a second one with the same uid is dropped) and tells the listeners.
	/// </summary>
	public void AddIncomingChallengeRequest(GameEngineChatMessage chatMessage)
	{
		GameEngineChallengeRequest request = ChallengeRequestFromMessage(chatMessage);
		if (challengeRequests.Exists(r => r.playerID == request.playerID && r.uid == request.uid))
		{
			return;
		}
		challengeRequests.Add(request);
		NotifyListeners(listener => listener.OnChallengeRequestReceived(request));
	}

	/// <summary>
	/// The sender withdrew a request: it leaves the queue, and the listeners hear of it even when it was already taken from the queue
	/// (they compare playerID and uid).
	/// </summary>
	public void RemoveIncomingChallengeRequest(GameEngineChatMessage chatMessage)
	{
		GameEngineChallengeRequest request = ChallengeRequestFromMessage(chatMessage);
		challengeRequests.RemoveAll(r => r.playerID == request.playerID && r.uid == request.uid);
		NotifyListeners(listener => listener.OnChallengeRequestAborted(request));
	}

	/// <summary>
	/// A request (from another player), its withdrawal, or the answer that a request of this player was rejected.
	/// </summary>
	public virtual void OnReceivedChallengeMessage(GameEngineChatMessage chatMessage)
	{
		if (chatMessage.message == kChallengeRequest)
		{
			AddIncomingChallengeRequest(chatMessage);
		}
		else if (chatMessage.message == kChallengeAbort)
		{
			RemoveIncomingChallengeRequest(chatMessage);
		}
		else if (chatMessage.message == kChallengeIgnore)
		{
			GameEngineChallengeRequest request = ChallengeRequestFromMessage(chatMessage);
			Dictionary<string, object> extra = chatMessage.extra as Dictionary<string, object>;
			string reason = extra != null && extra.ContainsKey("reason") ? extra["reason"] as string : null;
			NotifyListeners(listener => listener.OnChallengeRequestRejected(request, reason));
		}
	}

	/// <summary>
	/// The request as this side sees it: playerID is the sender of the message.
	/// </summary>
	GameEngineChallengeRequest ChallengeRequestFromMessage(GameEngineChatMessage chatMessage)
	{
		Dictionary<string, object> extra = chatMessage.extra as Dictionary<string, object> ?? new Dictionary<string, object>();
		GameEngineChallengeRequest request = new GameEngineChallengeRequest(chatMessage.senderPlayerID, extra.ContainsKey("name") ? extra["name"] as string : null, null);
		if (extra.ContainsKey("uid"))
		{
			request.uid = extra["uid"] as string;
		}
		if (extra.ContainsKey("data") && extra["data"] is Dictionary<string, object>)
		{
			request.data = (Dictionary<string, object>)extra["data"];
		}
		return request;
	}

	/// <summary>
	/// Tells the sender that its request was turned down, and why.
	/// </summary>
	public void SendIgnoreChallengeRequest(GameEngineChallengeRequest challengeRequest, string reason)
	{
		challengeRequests.Remove(challengeRequest);
		Dictionary<string, object> extra = new Dictionary<string, object>();
		extra.Add("uid", challengeRequest.uid);
		extra.Add("reason", reason);
		SendPrivateMessage(new GameEngineChatMessage(challengeRequest.playerID, kChallengeIgnore, extra));
	}
	
	/// <summary>
	/// Tells the challenged friend that this player withdrew the request.
	/// </summary>
	public void SendAbortChallengeRequest(GameEngineChallengeRequest challengeRequest)
	{
		Dictionary<string, object> extra = new Dictionary<string, object>();
		extra.Add("uid", challengeRequest.uid);
		SendPrivateMessage(new GameEngineChatMessage(challengeRequest.playerID, kChallengeAbort, extra));
	}
	
	/// <summary>
	/// Removes and returns the oldest request, which is the first entry. Returns null when the list
	/// is null or empty.
	/// </summary>
	public GameEngineChallengeRequest GetChallengeRequest()
	{
		if (challengeRequests == null || challengeRequests.Count == 0)
		{
			return null;
		}

		GameEngineChallengeRequest request = challengeRequests[0];
		challengeRequests.Remove(request);

		return request;
	}

	/// <summary>
	/// Plain text goes as it is, text with extra data as an array of both. Nothing is sent while the chat is not connected.
	/// </summary>
	public virtual void SendPrivateMessage(GameEngineChatMessage chatMessage)
	{
		if (chatClient == null || !chatClient.CanChat)
		{
			Debug.LogWarning("GameEngineNetworkManager: chat not connected, message to " + chatMessage.receiverPlayerID + " not sent");
			return;
		}
		object message = chatMessage.extra == null ? (object)chatMessage.message : new object[] { chatMessage.message, chatMessage.extra };
		chatClient.SendPrivateMessage(chatMessage.receiverPlayerID, message);
	}
}
