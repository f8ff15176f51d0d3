using UnityEngine;

/// <summary>
/// A player of an online match: its account (PlayFab ID, rank, country, avatar, read from its Photon player properties) and its state
/// in the match.
/// </summary>
public class NetworkPlayer : GameEngineNetworkPlayer
{
	public string playFabId;
	public int rank;
	public Sprite spriteProfilePicture;
	/// <summary>
	/// Country code (ISO 3166-1 alpha-2).
	/// </summary>
	public string location;
	public string avatarURL;

	public bool isOpponent;
	public bool hasTurn;
	public bool isReady;
	public bool leftGame;
	public bool hasFinished;
	public bool instantiated;
	public bool skippedIntro;
	public bool timeOver;
	public bool paidFee;

	public PlayerSkater playerSkater;
	public Score score = new Score();
}
