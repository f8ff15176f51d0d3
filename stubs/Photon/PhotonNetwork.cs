// Stand-in for Photon PUN classic (1.x): PhotonNetwork, the client's view of the in-process match server (PhotonServer.cs). Requests change
// the client's state at once; the server's answers and events arrive as callbacks on a later frame.
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;

public static class PhotonNetwork
{
	public static ServerSettings PhotonServerSettings { get { return PhotonServer.settings; } }
	public static NetworkingPeer networkingPeer { get { return PhotonServer.peer; } }
	public static PhotonPlayer player { get { return PhotonServer.local; } }
	public static Room room { get { return PhotonServer.room; } }
	/// <summary>The lobby last asked for; rooms are made and looked for in it when no other is named.</summary>
	public static TypedLobby lobby { get { return PhotonServer.lobby; } set { PhotonServer.lobby = value ?? TypedLobby.Default; } }
	public static bool inRoom { get { return PhotonServer.phase == PhotonServer.Phase.InRoom; } }
	public static bool connected { get { return PhotonServer.phase >= PhotonServer.Phase.OnMaster; } }
	/// <summary>Connected and not between servers (joining or leaving a room), so operations can be sent.</summary>
	public static bool connectedAndReady { get { return PhotonServer.phase == PhotonServer.Phase.OnMaster || PhotonServer.phase == PhotonServer.Phase.InRoom; } }

	public static ConnectionState connectionState
	{
		get
		{
			switch (PhotonServer.phase)
			{
				case PhotonServer.Phase.Disconnected: return ConnectionState.Disconnected;
				case PhotonServer.Phase.Connecting: return ConnectionState.Connecting;
				case PhotonServer.Phase.Disconnecting: return ConnectionState.Disconnecting;
				default: return ConnectionState.Connected;
			}
		}
	}

	public static bool isMasterClient { get { return player.IsMasterClient; } }

	public static PhotonPlayer[] playerList
	{
		get { return room != null ? PhotonServer.SortedPlayers(room) : new PhotonPlayer[0]; }
	}

	/// <summary>While false, the server's answers, events and RPCs are held back, not dropped.</summary>
	public static bool isMessageQueueRunning { get { return PhotonServer.queueRunning; } set { PhotonServer.queueRunning = value; } }

	public static int MaxResendsBeforeDisconnect { get; set; }
	public static int QuickResends { get; set; }
	/// <summary>Seconds the connection is kept while the app is in the background.</summary>
	public static float BackgroundTimeout { get; set; }
	/// <summary>Must be set before connecting for OnLobbyStatisticsUpdate to come.</summary>
	public static bool EnableLobbyStatistics { get; set; }
	public static List<TypedLobbyInfo> LobbyStatistics { get { return PhotonServer.lobbyStatistics; } }

	public static void SwitchToProtocol(ConnectionProtocol cp) { }

	public static bool ConnectToRegion(CloudRegionCode region, string gameVersion) { return PhotonServer.Connect(region); }

	public static bool ConnectToBestCloudServer(string gameVersion) { return PhotonServer.Connect(PhotonServer.bestRegion); }

	public static void Disconnect() { PhotonServer.Disconnect(); }

	public static bool JoinLobby(TypedLobby typedLobby) { return PhotonServer.JoinLobby(typedLobby ?? TypedLobby.Default); }

	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		return PhotonServer.RoomOperation("CreateRoom", () => PhotonServer.CreateRoom(roomName, roomOptions, typedLobby));
	}

	public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		return PhotonServer.RoomOperation("JoinOrCreateRoom", () => PhotonServer.JoinRoom(roomName, roomOptions, typedLobby, true));
	}

	public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers, MatchmakingMode matchingType, TypedLobby typedLobby, string sqlLobbyFilter, string[] expectedUsers = null)
	{
		return PhotonServer.RoomOperation("JoinRandomRoom", () => PhotonServer.JoinRandomRoom(expectedCustomRoomProperties, expectedMaxPlayers, matchingType, typedLobby, sqlLobbyFilter));
	}

	public static bool LeaveRoom() { return PhotonServer.LeaveRoom(); }

	/// <summary>No RPC is kept for players who join later: there is nothing to drop.</summary>
	public static void RemoveRPCs(PhotonPlayer targetPlayer) { }

	/// <summary>Makes a networked copy of the Resources prefab, owned by the local player (OnPhotonInstantiate on its root).</summary>
	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
	{
		if (!inRoom)
		{
			Debug.LogError("PhotonNetwork: failed to Instantiate prefab " + prefabName + ". Client should be in a room.");
			return null;
		}
		return PhotonServer.Instantiate(player, prefabName, position, rotation, data);
	}
}
