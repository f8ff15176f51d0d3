// Stand-in for Photon PUN classic (1.x): players, rooms, lobbies, RPC info and the enums the game passes to PhotonNetwork.
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;

public class PhotonPlayer
{
	public int ID { get; internal set; }
	public string NickName { get; set; }
	public bool IsLocal { get; private set; }
	public Hashtable CustomProperties { get; private set; }
	internal int lastViewId;

	internal PhotonPlayer(bool isLocal, int id, string nickName)
	{
		IsLocal = isLocal;
		ID = id;
		NickName = nickName;
		CustomProperties = new Hashtable();
	}

	/// <summary>True for the player of the current room with the lowest actor number.</summary>
	public bool IsMasterClient
	{
		get { Room room = PhotonServer.RoomOf(this); return room != null && room.Master == this; }
	}

	/// <summary>Merges the given properties into this player's; a null value removes the key.</summary>
	public void SetCustomProperties(Hashtable propertiesToSet)
	{
		foreach (KeyValuePair<object, object> entry in propertiesToSet)
		{
			if (entry.Value == null) CustomProperties.Remove(entry.Key);
			else CustomProperties[entry.Key] = entry.Value;
		}
	}

	public override string ToString() { return "#" + ID + " '" + NickName + "'"; }
}

public class Room
{
	public string Name { get; internal set; }
	public byte MaxPlayers { get; internal set; }
	/// <summary>
	/// Only this stub's server code sets these three, while in PUN the game can assign IsOpen,
	/// IsVisible and MaxPlayers and the change is sent to the server.
	/// </summary>
	public bool IsOpen { get; internal set; }
	public bool IsVisible { get; internal set; }
	public Hashtable CustomProperties { get; internal set; }
	public int PlayerCount { get { return players.Count; } }
	internal TypedLobby lobby;
	internal string[] propertiesListedInLobby;
	internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
	internal int nextActor = 1;

	internal PhotonPlayer Master
	{
		get
		{
			PhotonPlayer master = null;
			foreach (PhotonPlayer p in players) if (master == null || p.ID < master.ID) master = p;
			return master;
		}
	}
}

public class RoomOptions
{
	public byte MaxPlayers;
	public bool IsVisible = true;
	public bool IsOpen = true;
	public Hashtable CustomRoomProperties;
	public string[] CustomRoomPropertiesForLobby;
}

public class TypedLobby
{
	public string Name;
	public LobbyType Type;
	public static readonly TypedLobby Default = new TypedLobby();

	public TypedLobby() { Name = string.Empty; }
	public TypedLobby(string name, LobbyType type) { Name = name; Type = type; }

	internal bool SameAs(TypedLobby other) { return other != null && other.Name == Name && other.Type == Type; }
}

public class TypedLobbyInfo : TypedLobby
{
	public int PlayerCount;
}

public enum LobbyType { Default, SqlLobby }

public enum MatchmakingMode { FillRoom, RandomMatching }

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }

public enum ConnectionState { Disconnected, Connecting, Connected, Disconnecting }

public enum DisconnectCause { ExceptionOnConnect, DisconnectByServerTimeout }

public enum CloudRegionCode { eu = 0, us = 1, asia = 2, jp = 3, none = 4, au = 5, usw = 6, sa = 7, cae = 8, kr = 9, @in = 10 }

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public struct PhotonMessageInfo
{
	public readonly PhotonPlayer sender;

	public PhotonMessageInfo(PhotonPlayer player)
	{
		sender = player;
	}
}

/// <summary>The peer behind PhotonNetwork: the region of the connection.</summary>
public class NetworkingPeer
{
	public CloudRegionCode CloudRegion { get; internal set; }

	internal NetworkingPeer() { CloudRegion = CloudRegionCode.none; }
}

/// <summary>The app settings asset (PhotonServerSettings); this server takes any app ID.</summary>
public class ServerSettings
{
	public string ChatAppID = string.Empty;
}

public static class SceneManagerHelper
{
	public static string ActiveSceneName { get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; } }
}
