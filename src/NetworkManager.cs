using ExitGames.Client.Photon;

/// <summary>
/// The game's network manager: online matches of two players in the lobby of an event. Rooms are found by the rank range of a
/// matchmaking rule (FindRoom) or made with this player's rank (CreateRoom); a challenge or a revenge joins a room by name. The players
/// carry their PlayFab ID, rank, country and avatar in their Photon player properties.
/// </summary>
public class NetworkManager : GameEngineNetworkManager<NetworkManager>
{
	// Keys of the Photon player properties, and the room property (listed in the lobby) that FindRoom filters on.
	const string kPropertyPlayFabID = "PlayFabID";
	const string kPropertyRank = "Rank";
	const string kPropertyCountry = "Country";
	const string kPropertyAvatar = "Avatar";
	const string kRoomRank = "C0";

	public NetworkPlayer opponentPlayer;

	/// <summary>
	/// The opponent's last private message of the match (or "NoRevenge" when it dropped out), for the result menu.
	/// </summary>
	public string cachedRevengeMessage;
	/// <summary>
	/// Named after the room of the last match, so both players of it meet there again.
	/// </summary>
	public string revengeRoomName;
	public bool isRevenge;
	public bool disconnectedInGame;

	/// <summary>
	/// True while this client plays an online match: it has a local player and an opponent, and, when checkConnection is set, it is
	/// still in the room.
	/// </summary>
	public bool IsMultiPlayer(bool checkConnection = true)
	{
		if (localPlayer == null || opponentPlayer == null)
		{
			return false;
		}
		return !checkConnection || PhotonNetwork.inRoom;
	}

	public override void Reset()
	{
		base.Reset();
		opponentPlayer = null;
	}

	/// <summary>
	/// Joins a random open room of the current lobby whose rank lies within [min, max] of this player's matchmaking rank (a rule's
	/// RangeMin and RangeMax, e.g. -2 and 2).
	/// </summary>
	public void FindRoom(int min, int max)
	{
		SetLocalPlayerProperties();
		int rank = GetMatchRank();
		JoinRandomRoom(null, 2, MatchmakingMode.FillRoom, null, kRoomRank + " >= " + (rank + min) + " AND " + kRoomRank + " <= " + (rank + max));
	}

	/// <summary>
	/// Joins the room of that name, making it (hidden from random matchmaking) when the other player has not yet: both players of a
	/// challenge or a revenge call this.
	/// </summary>
	public void JoinRoom(string roomName)
	{
		SetLocalPlayerProperties();
		RoomOptions options = new RoomOptions();
		options.MaxPlayers = 2;
		options.IsVisible = false;
		PhotonNetwork.JoinOrCreateRoom(roomName, options, null);
	}

	/// <summary>
	/// Makes a room for two in the current lobby, listed there with this player's matchmaking rank.
	/// </summary>
	public void CreateRoom()
	{
		SetLocalPlayerProperties();
		RoomOptions options = new RoomOptions();
		options.CustomRoomProperties = new Hashtable();
		options.CustomRoomProperties[kRoomRank] = GetMatchRank();
		options.CustomRoomPropertiesForLobby = new string[] { kRoomRank };
		CreateRoom(null, 2, null, options);
	}

	/// <summary>
	/// The rank plus the equipment balance, as the MatchMaker picks its rules by.
	/// </summary>
	int GetMatchRank()
	{
		return GameEngineSingleton<GameProfile>.Instance.rankDefinition.xpToRank(GameEngineSingleton<PlayerAccount>.Instance.userProfile.xp) + new MatchMaker(null).GetEquipmentBalance();
	}

	public PlayerState GetPlayerState(PhotonView photonView)
	{
		return Global.global.gameSynchronizer.GetPlayerState(photonView);
	}

	/// <summary>
	/// What the other players learn of this one when it joins a room.
	/// </summary>
	void SetLocalPlayerProperties()
	{
		PlayerAccountProfile profile = GameEngineSingleton<PlayerAccount>.Instance.userProfile;
		PhotonNetwork.player.NickName = profile.userDisplayName;
		Hashtable properties = new Hashtable();
		properties[kPropertyPlayFabID] = profile.userPlayerAccountID;
		properties[kPropertyRank] = profile.rank;
		properties[kPropertyCountry] = profile.userCountryCode;
		if (profile.userAccountInfo != null && profile.userAccountInfo.TitleInfo != null)
		{
			properties[kPropertyAvatar] = profile.userAccountInfo.TitleInfo.AvatarUrl;
		}
		PhotonNetwork.player.SetCustomProperties(properties);
	}

	public override void OnJoinedRoom()
	{
		cachedRevengeMessage = null;
		revengeRoomName = PhotonNetwork.room.Name + "_Revenge";
		base.OnJoinedRoom();
	}

	/// <summary>
	/// Fills in the player's account from its properties; the other player is the opponent. Its picture is loaded from its avatar URL.
	/// </summary>
	public override void OnNetworkPlayerJoined(NetworkPlayer player)
	{
		Hashtable properties = player.photonPlayer.CustomProperties;
		player.playFabId = properties[kPropertyPlayFabID] as string;
		player.rank = properties[kPropertyRank] != null ? System.Convert.ToInt32(properties[kPropertyRank]) : 0;
		player.location = properties[kPropertyCountry] as string;
		player.avatarURL = properties[kPropertyAvatar] as string;
		player.isOpponent = !player.isLocal;
		if (player.isLocal)
		{
			player.spriteProfilePicture = GameEngineSingleton<PlayerAccount>.Instance.userProfile.userProfilePicture;
		}
		else
		{
			opponentPlayer = player;
			if (!string.IsNullOrEmpty(player.avatarURL))
			{
				PlayerAccount.GetAvatarFromURL(player.avatarURL, sprite => player.spriteProfilePicture = sprite);
			}
		}
		base.OnNetworkPlayerJoined(player);
	}

	/// <summary>
	/// Back on the master server the room's players are gone; the opponent is kept for the result menu and a revenge.
	/// </summary>
	public void OnLeftRoom()
	{
		players = new System.Collections.Hashtable();
		localPlayer = null;
	}
}
