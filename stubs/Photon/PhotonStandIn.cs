// Stand-in for the other players on the Photon Cloud: the test's (or host's) handle on the in-process match and chat server. Only this
// client is real; the test adds remote players, rooms they made, their RPCs, instantiations and chat messages, reads what this client sent,
// and can make the server unreachable. What a remote player does reaches this client on a later frame.
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.Chat;
using UnityEngine;

public static class PhotonStandIn
{
	public class SentRpc
	{
		public string method;
		public PhotonTargets target;
		public object[] args;
	}

	public class SentPrivateMessage
	{
		public string target;
		public object message;
	}

	/// <summary>Every RPC this client sent, whatever the target.</summary>
	public static List<SentRpc> SentRpcs { get { return PhotonServer.sentRpcs; } }
	public static List<SentPrivateMessage> SentPrivateMessages { get { return PhotonServer.sentPrivateMessages; } }

	/// <summary>From now on connecting fails with the cause; an open match or chat connection fails too (on a later frame).</summary>
	public static void SetUnreachable(DisconnectCause cause)
	{
		PhotonServer.unreachable = cause;
		PhotonServer.LoseConnection(cause);
		foreach (ChatClient client in PhotonServer.chatClients.ToArray())
		{
			client.Later(() => { if (client.State != ChatState.Disconnected) client.Drop(); });
		}
	}

	/// <summary>A room another player made in a lobby; every property is listed in the lobby. Returns its creator (the master client).</summary>
	public static PhotonPlayer AddRoom(string roomName, TypedLobby lobby, Hashtable properties, string creatorName, Hashtable creatorProperties = null, byte maxPlayers = 2)
	{
		RoomOptions options = new RoomOptions { MaxPlayers = maxPlayers, CustomRoomProperties = properties };
		if (properties != null)
		{
			List<string> listed = new List<string>();
			foreach (object key in properties.Keys) listed.Add(key.ToString());
			options.CustomRoomPropertiesForLobby = listed.ToArray();
		}
		PhotonPlayer creator = PhotonServer.NewRemotePlayer(creatorName, creatorProperties);
		PhotonServer.AddToRoom(PhotonServer.MakeRoom(roomName, options, lobby ?? TypedLobby.Default), creator);
		return creator;
	}

	/// <summary>A player joins the room this client is in (OnPhotonPlayerConnected on a later frame).</summary>
	public static PhotonPlayer AddRemotePlayer(string nickName, Hashtable properties = null)
	{
		Room room = CurrentRoom();
		PhotonPlayer remote = PhotonServer.NewRemotePlayer(nickName, properties);
		PhotonServer.Later(() =>
		{
			if (PhotonNetwork.room != room) return;
			PhotonServer.AddToRoom(room, remote);
			PhotonServer.Send("OnPhotonPlayerConnected", remote);
		});
		return remote;
	}

	/// <summary>The player leaves the room (OnPhotonPlayerDisconnected on a later frame).</summary>
	public static void RemoveRemotePlayer(PhotonPlayer player)
	{
		Room room = PhotonServer.RoomOf(player);
		if (room == null) return;
		PhotonServer.Later(() =>
		{
			PhotonServer.RemoveFromRoom(room, player);
			if (PhotonNetwork.room == room) PhotonServer.Send("OnPhotonPlayerDisconnected", player);
		});
	}

	/// <summary>The player calls an RPC on the view with that ID in this client's room.</summary>
	public static void SendRpcFromRemote(PhotonPlayer sender, int viewID, string method, params object[] args)
	{
		Room room = CurrentRoom();
		PhotonServer.Later(() =>
		{
			if (PhotonNetwork.room != room || !room.players.Contains(sender)) return;
			PhotonView view = PhotonServer.FindView(viewID);
			if (view == null)
			{
				Debug.LogError("PhotonNetwork: received RPC \"" + method + "\" for viewID " + viewID + " but this PhotonView does not exist.");
				return;
			}
			PhotonServer.ExecuteRpc(view, method, args ?? new object[] { null }, sender);
		});
	}

	/// <summary>The player instantiates a Resources prefab over the network (PhotonNetwork.Instantiate on its side).</summary>
	public static void InstantiateFromRemote(PhotonPlayer owner, string prefabName, Vector3 position, Quaternion rotation, object[] data)
	{
		Room room = CurrentRoom();
		PhotonServer.Later(() =>
		{
			if (PhotonNetwork.room == room && room.players.Contains(owner)) PhotonServer.Instantiate(owner, prefabName, position, rotation, data);
		});
	}

	/// <summary>A chat user's online status (0 offline, above 0 online); friends of a connected chat client hear of it.</summary>
	public static void SetChatUserStatus(string userId, int status, object message = null)
	{
		PhotonServer.chatStatuses[userId] = status;
		PhotonServer.chatStatusMessages[userId] = message;
		foreach (ChatClient client in PhotonServer.chatClients)
		{
			if (client.friends.Contains(userId)) client.DeliverStatus(userId, status);
		}
	}

	/// <summary>A chat user sends a private message to the connected local chat user.</summary>
	public static void SendPrivateMessageFromRemote(string senderUserId, object message)
	{
		foreach (ChatClient client in PhotonServer.chatClients) client.DeliverPrivateMessage(senderUserId, message);
	}

	static Room CurrentRoom()
	{
		if (PhotonNetwork.room == null) throw new InvalidOperationException("PhotonStandIn: this client is not in a room.");
		return PhotonNetwork.room;
	}
}
