/*
 * Shows one player's name, rank, avatar, country flag and optional score in a match preview or
 * result screen, and can mark the winner. Every Set overload ends in the string-score version. The
 * bool overload reads the current multiplayer result from GameProfile and builds the score text
 * for either side. Awake hides the score panel, winner label, friend button and particles, so
 * later calls must turn them on.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerMatchPreviewNode : MonoBehaviour {
	public Text		labelName;
	public Image	imagePreview;
	public Text		labelWinner;

	public RankStatus rankStatus;

	public Text labelCoins;
	public Text labelScore;
	public RectTransform panelScore;

	public Image imageCountry;

	public Button buttonAddFriend;
	public Text labelAddFriend;

	public ParticleSystem particleStripes;

	public void Awake() {
		buttonAddFriend.gameObject.SetActive(false);
		labelWinner.gameObject.SetActive(false);
		panelScore.gameObject.SetActive(false);
		particleStripes.gameObject.SetActive(false);
	}

	public void Set(string name, int rank, Sprite profileImage, string countryCode) {
		Set(name, rank, profileImage, countryCode, null);
	}

	public void Set(string name, int rank, Sprite profileImage, string countryCode, int score) {
		Set(name, rank, profileImage, countryCode, score.ToString());
	}

	/// <summary>
	/// A null scoreText leaves the score panel in its current state. Nothing here hides the panel
	/// again once it has been shown.
	/// </summary>
	public void Set(string name, int rank, Sprite profileImage, string countryCode, string scoreText) {
		labelName.text = name;
		rankStatus.SetRank(rank);
		imagePreview.sprite = profileImage;

		if (scoreText != null) {
			panelScore.gameObject.SetActive(true);
			labelScore.text = scoreText;
		}

		// When no flag matches the country code, the flag image is hidden.
		Sprite flag = GameProfile.Instance.countryFlags.GetFlagForCountryCode(countryCode);
		if (flag == null) { 
			imageCountry.gameObject.SetActive(false);
		} else {
			imageCountry.gameObject.SetActive(true);
			imageCountry.sprite = flag;
		}
	}

	/// <summary>
	/// doRefund shows "-" in place of the score and adds no suffix. On the local side, a disconnect
	/// suffix takes precedence over a local give-up. For example, a score of 120 with GiveUpLocal
	/// and no disconnect gives "120 (retired)".
	/// </summary>
	public void Set(bool opponent, bool showGiveUps = true, bool doRefund = false) {
		MultiplayerResult multiplayerResult = GameProfile.Instance.multiplayerResult;
		if (opponent) {
			string text = string.Empty;
			if (doRefund) {
				text = "-";
			} else {
				text = multiplayerResult.opponentScore.ToString();
				if (showGiveUps && multiplayerResult.reason == MultiplayerResult.Reason.GiveUpOpponent) {
					text += " (retired)";
				}
			}
			Set(multiplayerResult.opponentName, multiplayerResult.opponentRank, multiplayerResult.opponentProfileImage, multiplayerResult.opponentCountry, text);
		} else {
			string text = string.Empty;
			if (doRefund) {
				text = "-";
			} else {
				text = multiplayerResult.score.ToString();
				if (showGiveUps) {
					if (NetworkManager.Instance.disconnectedInGame) {
						text += " (disconnected)";
					} else if (multiplayerResult.reason == MultiplayerResult.Reason.GiveUpLocal) {
						text += " (retired)";
					}
				}
			}
			Set(multiplayerResult.name, multiplayerResult.rank, multiplayerResult.profileImage, multiplayerResult.country, text);
		}
	}

	/// <summary>
	/// The winner label and the stripe particles are always switched on or off together.
	/// </summary>
	public void Winner(bool isWinner) {
		labelWinner.gameObject.SetActive(isWinner);
		particleStripes.gameObject.SetActive(isWinner);
	}
}
