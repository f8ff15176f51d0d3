// Stand-in for the Photon Cloud (PUN classic's match server and the chat server), in-process and with this client only: the state of the
// connection, lobbies, rooms and players; a queue of answers delivered on a later frame (EngineHost.BeforeUpdate); the callbacks sent by
// method name to every live behaviour; RPC dispatch to [PunRPC] methods; the SQL lobby filter. Everything is dropped on EngineHost.Resetting.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
using ExitGames.Client.Photon;
using UnityEngine;

internal static class PhotonServer
{
	internal enum Phase { Disconnected, Connecting, Disconnecting, OnMaster, Joining, Leaving, InRoom }

	const short GameDoesNotExist = 32758, NoRandomMatchFound = 32760, GameClosed = 32764, GameFull = 32765, GameIdAlreadyExists = 32766;

	internal static Phase phase;
	internal static PhotonPlayer local;
	internal static Room room;
	internal static TypedLobby lobby;
	internal static bool insideLobby;
	internal static bool queueRunning;
	internal static ServerSettings settings;
	internal static NetworkingPeer peer;
	internal static List<TypedLobbyInfo> lobbyStatistics;
	static string lobbyStatisticsKey;

	internal static List<Room> rooms;
	internal static DisconnectCause? unreachable;
	internal static CloudRegionCode bestRegion;
	internal static List<PhotonStandIn.SentRpc> sentRpcs;
	internal static List<PhotonStandIn.SentPrivateMessage> sentPrivateMessages;
	internal static Dictionary<string, int> chatStatuses;
	internal static Dictionary<string, object> chatStatusMessages;
	internal static List<ExitGames.Client.Photon.Chat.ChatClient> chatClients;

	struct Pending { public int frame; public Action action; }
	static List<Pending> queue;

	static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> methodCache = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

	static PhotonServer()
	{
		ResetAll();
		EngineHost.BeforeUpdate += Deliver;
		EngineHost.Resetting += ResetAll;
	}

	static void ResetAll()
	{
		phase = Phase.Disconnected;
		local = new PhotonPlayer(true, -1, string.Empty);
		room = null;
		lobby = TypedLobby.Default;
		insideLobby = false;
		queueRunning = true;
		settings = new ServerSettings();
		peer = new NetworkingPeer();
		lobbyStatistics = null;
		lobbyStatisticsKey = null;
		rooms = new List<Room>();
		unreachable = null;
		bestRegion = CloudRegionCode.eu;
		sentRpcs = new List<PhotonStandIn.SentRpc>();
		sentPrivateMessages = new List<PhotonStandIn.SentPrivateMessage>();
		chatStatuses = new Dictionary<string, int>();
		chatStatusMessages = new Dictionary<string, object>();
		chatClients = new List<ExitGames.Client.Photon.Chat.ChatClient>();
		queue = new List<Pending>();
		PhotonNetwork.MaxResendsBeforeDisconnect = 7;
		PhotonNetwork.QuickResends = 0;
		PhotonNetwork.BackgroundTimeout = 60f;
		PhotonNetwork.EnableLobbyStatistics = false;
	}

	/// <summary>Queues work as the server's answer: it runs on a later frame, while the message queue runs.</summary>
	internal static void Later(Action action)
	{
		queue.Add(new Pending { frame = Time.frameCount, action = action });
	}

	static void Deliver()
	{
		if (!queueRunning) return;
		int now = Time.frameCount;
		while (queueRunning)
		{
			int index = queue.FindIndex(p => p.frame < now);
			if (index < 0) break;
			Action action = queue[index].action;
			queue.RemoveAt(index);
			action();
		}
		SendLobbyStatistics();
	}

	// ---- callbacks: sent by name to every live behaviour, as PUN's SendMonoMessage does ----

	internal static void Send(string method, params object[] args)
	{
		SendTo(UnityEngine.Object.FindObjectsOfType<UnityEngine.MonoBehaviour>(), method, args);
	}

	/// <summary>Like SendMessage: the method of that name, of any access, taking the arguments or none.</summary>
	static void SendTo(UnityEngine.MonoBehaviour[] behaviours, string method, object[] args)
	{
		foreach (UnityEngine.MonoBehaviour behaviour in behaviours)
		{
			if (behaviour == null) continue; // destroyed by an earlier receiver
			MethodInfo info = FindMethod(behaviour.GetType(), method);
			if (info == null) continue;
			int count = info.GetParameters().Length;
			if (count != 0 && count != args.Length) continue;
			Invoke(info, behaviour, count == 0 ? new object[0] : args);
		}
	}

	static MethodInfo FindMethod(Type type, string name)
	{
		KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
		MethodInfo found;
		if (methodCache.TryGetValue(key, out found)) return found;
		for (Type t = type; t != null && found == null; t = t.BaseType)
		{
			foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (m.Name == name) { found = m; break; }
			}
		}
		methodCache[key] = found;
		return found;
	}

	static void Invoke(MethodInfo method, object target, object[] args)
	{
		try { method.Invoke(target, args); }
		catch (TargetInvocationException e) { Debug.LogError(e.InnerException.ToString()); }
	}

	// ---- connection ----

	internal static bool Connect(CloudRegionCode region)
	{
		if (phase != Phase.Disconnected)
		{
			Debug.LogWarning("PhotonNetwork: Connect() only works when disconnected. Current state: " + phase);
			return false;
		}
		phase = Phase.Connecting;
		Later(() =>
		{
			if (phase != Phase.Connecting) return;
			if (unreachable.HasValue)
			{
				phase = Phase.Disconnected;
				Send("OnFailedToConnectToPhoton", unreachable.Value);
				Send("OnDisconnectedFromPhoton");
				return;
			}
			peer.CloudRegion = region;
			phase = Phase.OnMaster;
			lobbyStatisticsKey = null;
			Send("OnConnectedToPhoton");
			Send("OnConnectedToMaster");
		});
		return true;
	}

	internal static void Disconnect()
	{
		if (phase == Phase.Disconnected || phase == Phase.Disconnecting) return;
		phase = Phase.Disconnecting;
		Later(() => { Drop(); Send("OnDisconnectedFromPhoton"); });
	}

	/// <summary>The server became unreachable: an open connection fails on a later frame.</summary>
	internal static void LoseConnection(DisconnectCause cause)
	{
		if (phase < Phase.OnMaster) return;
		Later(() =>
		{
			if (phase < Phase.OnMaster) return;
			Drop();
			Send("OnConnectionFail", cause);
			Send("OnDisconnectedFromPhoton");
		});
	}

	static void Drop()
	{
		if (room != null) RemoveFromRoom(room, local);
		room = null;
		local.ID = -1;
		insideLobby = false;
		lobbyStatistics = null;
		peer.CloudRegion = CloudRegionCode.none;
		phase = Phase.Disconnected;
	}

	// ---- lobbies ----

	internal static bool JoinLobby(TypedLobby typedLobby)
	{
		if (phase != Phase.OnMaster)
		{
			Debug.LogWarning("PhotonNetwork: JoinLobby() failed. Client is not on the master server or not ready. State: " + phase);
			return false;
		}
		lobby = typedLobby;
		Later(() =>
		{
			if (phase != Phase.OnMaster || lobby != typedLobby) return;
			insideLobby = true;
			// This stub never sends OnReceivedRoomListUpdate, whereas PUN calls it after a default
			// lobby is joined and whenever the room list changes.
			Send("OnJoinedLobby");
		});
		return true;
	}

	static void SendLobbyStatistics()
	{
		if (!PhotonNetwork.EnableLobbyStatistics || phase != Phase.OnMaster) return;
		List<TypedLobbyInfo> infos = new List<TypedLobbyInfo>();
		foreach (Room r in rooms) Count(infos, r.lobby, r.PlayerCount);
		if (insideLobby) Count(infos, lobby, 1);
		string key = string.Empty;
		foreach (TypedLobbyInfo info in infos) key += info.Name + "/" + info.Type + "/" + info.PlayerCount + ";";
		if (key == lobbyStatisticsKey) return;
		lobbyStatisticsKey = key;
		lobbyStatistics = infos;
		Send("OnLobbyStatisticsUpdate");
	}

	static void Count(List<TypedLobbyInfo> infos, TypedLobby typedLobby, int players)
	{
		TypedLobbyInfo info = infos.Find(i => i.SameAs(typedLobby));
		if (info == null)
		{
			info = new TypedLobbyInfo { Name = typedLobby.Name, Type = typedLobby.Type };
			infos.Add(info);
		}
		info.PlayerCount += players;
	}

	// ---- rooms ----

	/// <summary>Room operations are sent from the master server only; the answer comes on a later frame.</summary>
	internal static bool RoomOperation(string name, Action work)
	{
		if (phase != Phase.OnMaster)
		{
			Debug.LogError("PhotonNetwork: " + name + "() failed. Client is not on the master server or not ready. State: " + phase);
			return false;
		}
		phase = Phase.Joining;
		Later(() => { if (phase == Phase.Joining) work(); });
		return true;
	}

	internal static Room FindRoom(string name) { return rooms.Find(r => r.Name == name); }

	internal static Room MakeRoom(string name, RoomOptions options, TypedLobby typedLobby)
	{
		if (options == null) options = new RoomOptions();
		Room made = new Room();
		made.Name = string.IsNullOrEmpty(name) ? Guid.NewGuid().ToString() : name;
		made.MaxPlayers = options.MaxPlayers;
		made.IsOpen = options.IsOpen;
		made.IsVisible = options.IsVisible;
		made.CustomProperties = new Hashtable();
		if (options.CustomRoomProperties != null) foreach (KeyValuePair<object, object> e in options.CustomRoomProperties) made.CustomProperties[e.Key] = e.Value;
		made.propertiesListedInLobby = options.CustomRoomPropertiesForLobby ?? new string[0];
		made.lobby = typedLobby ?? lobby;
		rooms.Add(made);
		return made;
	}

	internal static void CreateRoom(string name, RoomOptions options, TypedLobby typedLobby)
	{
		if (!string.IsNullOrEmpty(name) && FindRoom(name) != null)
		{
			phase = Phase.OnMaster;
			Send("OnPhotonCreateRoomFailed", (object)new object[] { GameIdAlreadyExists, "A game with the specified id already exist." });
			return;
		}
		Enter(MakeRoom(name, options, typedLobby), true);
	}

	internal static void JoinRoom(string name, RoomOptions options, TypedLobby typedLobby, bool createIfMissing)
	{
		Room found = FindRoom(name);
		if (found == null && createIfMissing)
		{
			Enter(MakeRoom(name, options, typedLobby), true);
			return;
		}
		short error = found == null ? GameDoesNotExist : !found.IsOpen ? GameClosed : IsFull(found) ? GameFull : (short)0;
		if (error != 0)
		{
			phase = Phase.OnMaster;
			Send("OnPhotonJoinRoomFailed", (object)new object[] { error, "Join failed: " + error });
			return;
		}
		Enter(found, false);
	}

	internal static void JoinRandomRoom(Hashtable expected, byte expectedMaxPlayers, MatchmakingMode mode, TypedLobby typedLobby, string sqlFilter)
	{
		TypedLobby where = typedLobby ?? lobby;
		List<Room> matches = rooms.FindAll(r => r.lobby.SameAs(where) && r.IsOpen && r.IsVisible && !IsFull(r)
			&& (expectedMaxPlayers == 0 || r.MaxPlayers == expectedMaxPlayers)
			&& HasProperties(r, expected)
			&& (where.Type != LobbyType.SqlLobby || string.IsNullOrEmpty(sqlFilter) || SqlFilter.Matches(sqlFilter, r)));
		if (matches.Count == 0)
		{
			phase = Phase.OnMaster;
			Send("OnPhotonRandomJoinFailed", (object)new object[] { NoRandomMatchFound, "No match found" });
			return;
		}
		Enter(mode == MatchmakingMode.RandomMatching ? matches[UnityEngine.Random.Range(0, matches.Count)] : matches[0], false);
	}

	static bool IsFull(Room r) { return r.MaxPlayers != 0 && r.PlayerCount >= r.MaxPlayers; }

	/// <summary>
	/// This stub matches against every custom property of the room, while Photon matches only the
	/// properties a room lists in its lobby.
	/// </summary>
	static bool HasProperties(Room r, Hashtable expected)
	{
		if (expected == null) return true;
		foreach (KeyValuePair<object, object> e in expected)
		{
			if (!Equals(r.CustomProperties[e.Key], e.Value)) return false;
		}
		return true;
	}

	static void Enter(Room target, bool created)
	{
		local.ID = target.nextActor++;
		target.players.Add(local);
		room = target;
		insideLobby = false;
		phase = Phase.InRoom;
		if (created) Send("OnCreatedRoom");
		Send("OnJoinedRoom");
	}

	internal static bool LeaveRoom()
	{
		if (phase != Phase.InRoom)
		{
			Debug.LogWarning("PhotonNetwork: LeaveRoom() failed. Not in a room. State: " + phase);
			return false;
		}
		Room left = room;
		phase = Phase.Leaving;
		Later(() =>
		{
			if (phase != Phase.Leaving) return;
			RemoveFromRoom(left, local);
			room = null;
			local.ID = -1;
			phase = Phase.OnMaster;
			Send("OnLeftRoom");
			Send("OnConnectedToMaster");
		});
		return true;
	}

	internal static void RemoveFromRoom(Room r, PhotonPlayer p)
	{
		r.players.Remove(p);
		if (r.players.Count == 0) rooms.Remove(r);
	}

	internal static Room RoomOf(PhotonPlayer p) { return rooms.Find(r => r.players.Contains(p)); }

	internal static PhotonPlayer FindPlayer(int id)
	{
		return room == null ? null : room.players.Find(p => p.ID == id);
	}

	internal static PhotonPlayer[] SortedPlayers(Room r)
	{
		List<PhotonPlayer> sorted = new List<PhotonPlayer>(r.players);
		sorted.Sort((a, b) => a.ID.CompareTo(b.ID));
		return sorted.ToArray();
	}

	// ---- players of the test ("remote" clients) ----

	internal static PhotonPlayer NewRemotePlayer(string nickName, Hashtable properties)
	{
		PhotonPlayer remote = new PhotonPlayer(false, 0, nickName);
		if (properties != null) remote.SetCustomProperties(properties);
		return remote;
	}

	internal static void AddToRoom(Room r, PhotonPlayer p)
	{
		p.ID = r.nextActor++;
		r.players.Add(p);
	}

	// ---- RPCs and instantiation ----

	internal static void SendRpc(PhotonView view, string method, PhotonTargets target, object[] args)
	{
		if (phase != Phase.InRoom)
		{
			Debug.LogWarning("PhotonView: RPC " + method + " not sent: RPCs can only be sent in rooms.");
			return;
		}
		// Buffered targets are not kept in this stub, so no RPC is replayed, unlike on the Photon
		// server, which sends buffered RPCs to players who join later.
		sentRpcs.Add(new PhotonStandIn.SentRpc { method = method, target = target, args = args });
		Room sentIn = room;
		if (target == PhotonTargets.All || target == PhotonTargets.AllBuffered || (target == PhotonTargets.MasterClient && local.IsMasterClient))
		{
			ExecuteRpc(view, method, args, local);
		}
		else if (target == PhotonTargets.AllViaServer || target == PhotonTargets.AllBufferedViaServer)
		{
			Later(() => { if (room == sentIn && view != null) ExecuteRpc(view, method, args, local); });
		}
	}

	/// <summary>Calls the [PunRPC] methods of that name on the view's object, with a trailing PhotonMessageInfo where declared.</summary>
	internal static void ExecuteRpc(PhotonView view, string method, object[] args, PhotonPlayer sender)
	{
		bool found = false;
		foreach (UnityEngine.MonoBehaviour behaviour in view.GetComponents<UnityEngine.MonoBehaviour>())
		{
			HashSet<MethodInfo> seen = new HashSet<MethodInfo>();
			for (Type t = behaviour.GetType(); t != null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != method || !m.IsDefined(typeof(PunRPC), true) || !seen.Add(m.GetBaseDefinition())) continue;
					ParameterInfo[] parameters = m.GetParameters();
					object[] call = args;
					if (parameters.Length == args.Length + 1 && parameters[args.Length].ParameterType == typeof(PhotonMessageInfo))
					{
						call = new object[args.Length + 1];
						args.CopyTo(call, 0);
						call[args.Length] = new PhotonMessageInfo(sender);
					}
					else if (parameters.Length != args.Length) continue;
					found = true;
					Invoke(m, behaviour, call);
				}
			}
		}
		if (!found) Debug.LogError("PhotonView with ID " + view.viewID + " has no method \"" + method + "\" marked with the [PunRPC] attribute that takes " + args.Length + " argument(s).");
	}

	internal static PhotonView FindView(int viewID)
	{
		foreach (PhotonView view in UnityEngine.Object.FindObjectsOfType<PhotonView>())
		{
			if (view.viewID == viewID) return view;
		}
		return null;
	}

	/// <summary>As PUN: the prefab's views get the owner, new view IDs and the data before the copy wakes, then OnPhotonInstantiate goes to
	/// the copy's root.</summary>
	internal static GameObject Instantiate(PhotonPlayer owner, string prefabName, Vector3 position, Quaternion rotation, object[] data)
	{
		GameObject prefab = Resources.Load(prefabName, typeof(GameObject)) as GameObject;
		if (prefab == null)
		{
			Debug.LogError("PhotonNetwork: failed to Instantiate prefab " + prefabName + ". Verify the prefab is in a Resources folder.");
			return null;
		}
		PhotonView[] views = prefab.GetComponentsInChildren<PhotonView>(true);
		foreach (PhotonView view in views)
		{
			view.ownerId = owner.ID;
			view.viewID = owner.ID * 1000 + (++owner.lastViewId);
			view.instantiationData = data;
		}
		GameObject made = UnityEngine.Object.Instantiate(prefab, position, rotation);
		foreach (PhotonView view in views)
		{
			view.ownerId = 0;
			view.viewID = 0;
			view.instantiationData = null;
		}
		SendTo(made.GetComponents<UnityEngine.MonoBehaviour>(), "OnPhotonInstantiate", new object[] { new PhotonMessageInfo(owner) });
		return made;
	}

	// ---- the SQL lobby filter ----

	/// <summary>Evaluates a filter such as "C0 >= 3 AND C0 <= 7" (AND, OR, parentheses, = <> != < <= > >=, numbers and 'strings')
	/// against the properties a room lists in its lobby. A property the room does not list compares false.</summary>
	static class SqlFilter
	{
		static readonly Regex token = new Regex(@"\s*(\(|\)|<=|>=|<>|!=|=|<|>|'[^']*'|[A-Za-z_][A-Za-z0-9_]*|-?[0-9]+(?:\.[0-9]+)?)");

		internal static bool Matches(string filter, Room r)
		{
			List<string> tokens = new List<string>();
			int at = 0;
			while (at < filter.Length && filter.Substring(at).Trim().Length > 0)
			{
				Match m = token.Match(filter, at);
				if (!m.Success || m.Index != at) throw new FormatException("SQL lobby filter not understood at " + at + ": " + filter);
				tokens.Add(m.Groups[1].Value);
				at += m.Length;
			}
			int position = 0;
			bool result = Or(tokens, ref position, r);
			if (position != tokens.Count) throw new FormatException("SQL lobby filter not understood: " + filter);
			return result;
		}

		static bool Or(List<string> t, ref int i, Room r)
		{
			bool value = And(t, ref i, r);
			while (i < t.Count && t[i].ToUpperInvariant() == "OR") { i++; value = And(t, ref i, r) | value; }
			return value;
		}

		static bool And(List<string> t, ref int i, Room r)
		{
			bool value = Comparison(t, ref i, r);
			while (i < t.Count && t[i].ToUpperInvariant() == "AND") { i++; value = Comparison(t, ref i, r) & value; }
			return value;
		}

		static bool Comparison(List<string> t, ref int i, Room r)
		{
			if (t[i] == "(")
			{
				i++;
				bool inner = Or(t, ref i, r);
				i++; // ")"
				return inner;
			}
			string name = t[i], op = t[i + 1], literal = t[i + 2];
			i += 3;
			object property = Array.IndexOf(r.propertiesListedInLobby, name) >= 0 ? r.CustomProperties[name] : null;
			if (property == null) return false;
			int order;
			double number;
			if (literal.StartsWith("'")) order = string.CompareOrdinal(Convert.ToString(property, CultureInfo.InvariantCulture), literal.Substring(1, literal.Length - 2));
			else if (double.TryParse(literal, NumberStyles.Float, CultureInfo.InvariantCulture, out number)) order = Convert.ToDouble(property, CultureInfo.InvariantCulture).CompareTo(number);
			else throw new FormatException("SQL lobby filter: not a value: " + literal);
			switch (op)
			{
				case "=": return order == 0;
				case "<>": case "!=": return order != 0;
				case "<": return order < 0;
				case "<=": return order <= 0;
				case ">": return order > 0;
				default: return order >= 0;
			}
		}
	}
}
