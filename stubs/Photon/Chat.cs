// Stand-in for Photon Chat (ExitGames.Client.Photon.Chat): a chat client of the in-process server (PhotonServer.cs). Private messages,
// friends and online status; the answers are queued and handed to the listener by Service() on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ExitGames.Client.Photon.Chat
{
	public enum ChatState { Uninitialized, ConnectingToNameServer, ConnectedToFrontEnd, Disconnected }

	public interface IChatClientListener
	{
		void DebugReturn(DebugLevel level, string message);
		void OnDisconnected();
		void OnConnected();
		void OnChatStateChange(ChatState state);
		void OnGetMessages(string channelName, string[] senders, object[] messages);
		void OnPrivateMessage(string sender, object message, string channelName);
		void OnSubscribed(string[] channels, bool[] results);
		void OnUnsubscribed(string[] channels);
		void OnStatusUpdate(string user, int status, bool gotMessage, object message);
	}

	public class AuthenticationValues
	{
		public string UserId { get; set; }

		public AuthenticationValues(string userId) { UserId = userId; }
	}

	public class ChatClient
	{
		readonly IChatClientListener listener;
		readonly List<KeyValuePair<int, Action>> pending = new List<KeyValuePair<int, Action>>();
		internal readonly HashSet<string> friends = new HashSet<string>();

		public ChatState State { get; private set; }
		public string UserId { get; private set; }
		public bool CanChat { get { return State == ChatState.ConnectedToFrontEnd; } }

		/// <summary>
		/// The protocol is ignored in this stub; the Photon Chat client uses it for its connection.
		/// </summary>
		public ChatClient(IChatClientListener listener, ConnectionProtocol protocol = ConnectionProtocol.Udp)
		{
			this.listener = listener;
		}

		internal void Later(Action action)
		{
			pending.Add(new KeyValuePair<int, Action>(Time.frameCount, action));
		}

		void SetState(ChatState state)
		{
			State = state;
			listener.OnChatStateChange(state);
		}

		/// <summary>
		/// appId and appVersion are not checked in this stub, while the Photon chat server refuses
		/// a connection with an unknown app ID.
		/// </summary>
		public bool Connect(string appId, string appVersion, AuthenticationValues authValues)
		{
			if (State != ChatState.Uninitialized && State != ChatState.Disconnected) return false;
			UserId = authValues != null ? authValues.UserId : null;
			if (string.IsNullOrEmpty(UserId))
			{
				listener.DebugReturn(DebugLevel.ERROR, "Connect failed: no UserId specified in authentication values.");
				return false;
			}
			SetState(ChatState.ConnectingToNameServer);
			PhotonServer.chatClients.Add(this);
			Later(() =>
			{
				if (State != ChatState.ConnectingToNameServer) return;
				if (PhotonServer.unreachable.HasValue) { Drop(); return; }
				SetState(ChatState.ConnectedToFrontEnd);
				listener.OnConnected();
			});
			return true;
		}

		/// <summary>Hands the queued answers and messages of earlier frames to the listener.</summary>
		public void Service()
		{
			int now = Time.frameCount;
			while (true)
			{
				int index = pending.FindIndex(p => p.Key < now);
				if (index < 0) break;
				Action action = pending[index].Value;
				pending.RemoveAt(index);
				action();
			}
		}

		public void Disconnect()
		{
			if (State == ChatState.Uninitialized || State == ChatState.Disconnected) return;
			PhotonServer.chatClients.Remove(this);
			State = ChatState.Disconnected;
			friends.Clear();
			Later(() => { listener.OnChatStateChange(ChatState.Disconnected); listener.OnDisconnected(); });
		}

		internal void Drop()
		{
			PhotonServer.chatClients.Remove(this);
			friends.Clear();
			SetState(ChatState.Disconnected);
			listener.OnDisconnected();
		}

		/// <summary>
		/// In this stub the message is only recorded in PhotonServer.sentPrivateMessages and
		/// reaches no other client, unlike Photon Chat, which sends it to the target user.
		/// </summary>
		public bool SendPrivateMessage(string target, object message)
		{
			if (!CanChat) return false;
			PhotonServer.sentPrivateMessages.Add(new PhotonStandIn.SentPrivateMessage { target = target, message = message });
			return true;
		}

		/// <summary>Friends that are online at the time get their status sent back.</summary>
		public bool AddFriends(string[] friends)
		{
			if (!CanChat) return false;
			foreach (string friend in friends)
			{
				int status;
				if (this.friends.Add(friend) && PhotonServer.chatStatuses.TryGetValue(friend, out status) && status > 0)
				{
					DeliverStatus(friend, status);
				}
			}
			return true;
		}

		internal void DeliverStatus(string user, int status)
		{
			object message;
			bool gotMessage = PhotonServer.chatStatusMessages.TryGetValue(user, out message);
			Later(() => { if (CanChat) listener.OnStatusUpdate(user, status, gotMessage, message); });
		}

		internal void DeliverPrivateMessage(string sender, object message)
		{
			Later(() => { if (CanChat) listener.OnPrivateMessage(sender, message, sender + ":" + UserId); });
		}

		public bool SetOnlineStatus(int status, object message)
		{
			if (!CanChat) return false;
			PhotonServer.chatStatuses[UserId] = status;
			PhotonServer.chatStatusMessages[UserId] = message;
			return true;
		}
	}
}
