/// <summary>
/// A listener of the network manager: the connection and room events, and the match's messages: chat, challenge requests, RPCs and
/// the negotiated match properties.
/// </summary>
public interface INetworkManagerListener : IGameEngineNetworkManagerListener
{
	void OnChatGetMessages(string channelName, string[] senders, object[] messages);
	void OnChatPrivateMessage(GameEngineChatMessage chatMessage);
	void OnChatConnected();
	void OnChatOnlineStatusChanged(GameEngineChatFriend friend);
	void OnChallengeRequestReceived(GameEngineChallengeRequest challengeRequest);
	void OnChallengeRequestAborted(GameEngineChallengeRequest challengeRequest);
	void OnChallengeRequestRejected(GameEngineChallengeRequest challengeRequest, string reason);
	void OnNetworkRPC(string message, object param);
	void OnMatchPropertiesReceived();
}
