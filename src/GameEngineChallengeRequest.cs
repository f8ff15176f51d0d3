using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A challenge to a match between two friends, sent and answered by private chat messages. playerID is the other player: the one
/// challenged on the sender's side, the sender on the receiver's side. uid tells two requests of the same player apart.
/// </summary>
public class GameEngineChallengeRequest
{
	public string playerID;
	public string playerName;
	public Sprite playerProfileImage;
	public string uid;
	/// <summary>
	/// Set when the request is made, so the match menu sends it once it has opened.
	/// </summary>
	public bool sendRequest;
	/// <summary>
	/// Fee, UniqueEventID, UniqueRoomID, SenderCountry, SenderRank.
	/// </summary>
	public Dictionary<string, object> data;

	public GameEngineChallengeRequest(string playerID, string playerName, Sprite img)
	{
		this.playerID = playerID;
		this.playerName = playerName;
		playerProfileImage = img;
		uid = Guid.NewGuid().ToString("N");
		data = new Dictionary<string, object>();
	}
}
