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

	public virtual void Awake()
	{
	}

	public void SetBackgroundTimeOut(float time)
	{
	}

	void LogListeners()
	{
	}

	public virtual void AddListener(INetworkManagerListener listener)
	{
	}

	public virtual void RemoveListener(INetworkManagerListener listener)
	{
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

	public virtual void PlayerAccountChanged()
	{
	}

	public virtual void Connect()
	{
	}

	public virtual void ConnectChat(string userID)
	{
	}

	public virtual void CheckConnection()
	{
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
	}

	public virtual void OnConnectedToPhoton()
	{
	}

	public virtual void OnConnectedToMaster()
	{
	}

	public virtual void OnFailedToConnectToPhoton(DisconnectCause cause)
	{
	}

	public virtual void OnConnectionFail(DisconnectCause cause)
	{
	}

	public virtual bool IsConnected()
	{
		return true;
	}

	public virtual bool IsConnectedAndReady()
	{
		return true;
	}

	public virtual void JoinLobby(string lobbyName, LobbyType lobbyType = LobbyType.Default)
	{
	}

	public virtual void OnJoinedLobby()
	{
	}

	public virtual void OnLobbyStatisticsUpdate()
	{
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

	public virtual void LeaveRoom()
	{
	}

	public virtual void JoinRandomRoom(Hashtable expectedCustomRoomProperties = null, byte expectedMaxPlayers = 0, MatchmakingMode matchingType = MatchmakingMode.FillRoom, TypedLobby typedLobby = null, string sqlLobbyFilter = null, string[] expectedUsers = null)
	{
	}

	public virtual void OnPhotonRandomJoinFailed(object[] codeAndMsg)
	{
	}

	public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg)
	{
	}

	public void OnPhotonCreateRoomFailed()
	{
	}

	public virtual void CreateRoom(string roomName, int maxPlayers, TypedLobby typedLobby = null, RoomOptions roomOptions = null)
	{
	}

	public virtual void OnJoinedRoom()
	{
	}

	public virtual void OnPhotonPlayerConnected(PhotonPlayer photonPlayer)
	{
	}

	public virtual void OnNetworkPlayerJoined(NetworkPlayer player)
	{
	}

	public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
	{
	}

	public virtual void OnNetworkPlayerDisconnected(NetworkPlayer discPlayer)
	{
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
	}

	public virtual void OnDisconnected()
	{
	}

	public virtual void OnConnected()
	{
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
	}

	public virtual void OnGetMessages(string channelName, string[] senders, object[] messages)
	{
	}

	public virtual void OnPrivateMessage(string sender, object message, string channelName)
	{		
	}

	public virtual void OnSubscribed(string[] channels, bool[] results)
	{
	}

	public virtual void OnUnsubscribed(string[] channels)
	{
	}

	public virtual void OnStatusUpdate(string user, int status, bool gotMessage, object message)
	{
	}

	public virtual void Update()
	{
	}

	public void SendRPC(string message, object param, PhotonTargets targets)
	{
	}

	[PunRPC]
	public void OnRPC(string message, object param, PhotonMessageInfo info)
	{
	}

	public void RemoveRPCs(NetworkPlayer player)
	{
	}

	//build match properties ... to be implemented in subclass extending this
	public virtual void BuildMatchProperties(Dictionary<string, object> properties)
	{

	}

	public virtual void NegotiateMatchProperties()
	{
	}

	public virtual void OnMatchPropertiesReceived()
	{

	}

	public void OnNegotiateMatchProperties(Dictionary<string, object> properties)
	{
	}

	public void SendChallengeRequestInvitationPush(string playerID)
	{

	}

	public void SendChallengeRequest(GameEngineChallengeRequest challengeRequest)
	{
	}

	public void AddIncomingChallengeRequest(GameEngineChatMessage chatMessage)
	{
	}

	public void RemoveIncomingChallengeRequest(GameEngineChatMessage chatMessage)
	{
	}

	public virtual void OnReceivedChallengeMessage(GameEngineChatMessage chatMessage)
	{
	}

	public void SendIgnoreChallengeRequest(GameEngineChallengeRequest challengeRequest, string reason)
	{
	}
	
	public void SendAbortChallengeRequest(GameEngineChallengeRequest challengeRequest)
	{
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

	public virtual void SendPrivateMessage(GameEngineChatMessage chatMessage)
	{
	}
}
