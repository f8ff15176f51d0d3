using UnityEngine;

/// <summary>
/// The outcome of an online match as the result menu shows it and the server books it: both scores, who won, and both players' names,
/// ranks, countries and pictures.
/// </summary>
public class MultiplayerResult
{
	public enum Reason
	{
		MatchEnd,
		GiveUpLocal,
		GiveUpOpponent,
		Simulate
	}

	public Reason reason;
	public Score score;
	public Score opponentScore;
	public bool win;
	public bool draw;
	/// <summary>
	/// The local player gave up, so it earns no XP.
	/// </summary>
	public bool xpLoss;
	public bool refundableDisconnect;
	public bool resultHandled;

	public string name;
	public int rank;
	public string country;
	public Sprite profileImage;

	public string opponentName;
	public string opponentPlayerID;
	public int opponentRank;
	public string opponentCountry;
	public string opponentAvatarURL;
	public Sprite opponentProfileImage;

	/// <summary>
	/// A player who gives up loses; one whose opponent gave up wins; otherwise the higher score wins. The local side comes from the
	/// logged-in account when no local player is given (simulated results); the opponent's fields stay empty then. With checkXPLoss
	/// false (refunds, simulations) no XP is lost.
	/// </summary>
	public MultiplayerResult(Reason reason, NetworkPlayer local, NetworkPlayer opponent, int score, int opponentScore, bool checkXPLoss = true)
	{
		this.reason = reason;
		this.score = new Score(score);
		this.opponentScore = new Score(opponentScore);

		if (reason == Reason.GiveUpLocal)
		{
			win = false;
		}
		else if (reason == Reason.GiveUpOpponent)
		{
			win = true;
		}
		else
		{
			win = score > opponentScore;
			draw = score == opponentScore;
		}
		xpLoss = checkXPLoss && reason == Reason.GiveUpLocal;

		if (local != null)
		{
			name = local.name;
			rank = local.rank;
			country = local.location;
			profileImage = local.spriteProfilePicture;
		}
		else
		{
			PlayerAccountProfile profile = GameEngineSingleton<PlayerAccount>.Instance.userProfile;
			name = profile.userDisplayName;
			rank = profile.rank;
			country = profile.userCountryCode;
			profileImage = profile.userProfilePicture;
		}

		if (opponent != null)
		{
			opponentName = opponent.name;
			opponentPlayerID = opponent.playFabId;
			opponentRank = opponent.rank;
			opponentCountry = opponent.location;
			opponentAvatarURL = opponent.avatarURL;
			opponentProfileImage = opponent.spriteProfilePicture;
		}
	}
}
