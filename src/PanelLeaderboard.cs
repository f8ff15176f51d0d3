/*
 * Fills a leaderboard panel. UpdateLeaderboard resets the list and the player's own row to
 * placeholders, requests entries for a statistic, and on success builds rows through
 * UpdateLeaderboardFromEntries. Each row shows rank, name and value, as CN currency or as a
 * formatted score depending on which label its prefab has. Clicking a row opens the profile popup
 * for that player. The panel also keeps the next reset time and the name of the player at position
 * 1; the optional callback runs after success or failure.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PanelLeaderboard : MonoBehaviour
{
/* Fields */
	public LeaderboardEntry prefabLeaderboardEntry;
	public LeaderboardEntry playerEntry;
	public GameEngineScrollView scrollView;
	public ScrollRect scrollRect;
	public MenuPlayerProfilePopup menuProfilePopup;
	public DateTime? nextReset;
	public string topPlayerName;

/* Methods */
	public void Awake()
	{
		// Sprites are cleared so the null-sprite checks in UpdateLeaderboard hide those images on
		// first use.
		playerEntry.imageCountry.sprite = null;
		playerEntry.imageProfile.sprite = null;
		playerEntry.labelName.text = string.Empty;
		playerEntry.rankStatus.imageRank.sprite = null;
	}

	public void UpdateLeaderboardFromEntries(GameEnginePlayerAccountLeaderboardResults result, LeaderboardEntry _prefabLeaderboardEntry, bool scrollToTop = true)
	{
		nextReset = result.nextReset;

		if (result.playerEntry != null)
		{
			// Concatenating with string.Empty turns a null value into an empty label.
			playerEntry.labelRank.text =  (string.Empty + result.playerEntry.position);
			playerEntry.labelName.text = (string.Empty + result.playerEntry.userDisplayName);

			if (playerEntry.labelCurrency != null)
			{
				playerEntry.labelCurrency.SetVirtualCurrency("CN", result.playerEntry.value);
			}
			else
			if (playerEntry.labelScore != null)
			{
				// N0 adds group separators and drops decimals, e.g. 12345 becomes 12,345 in an
				// English culture.
				playerEntry.labelScore.text = (string.Empty + result.playerEntry.value.ToString("N0"));
			}

			playerEntry.country = result.playerEntry.countryCode;
			playerEntry.avatarURL = result.playerEntry.avatarURL;

			// The player's own rank badge comes from local XP, not from the leaderboard entry.
			RankInfo rankInfo = GameEngineSingleton<GameProfile>.Instance.rankDefinition.GetRankInfo(GameEngineSingleton<PlayerAccount>.Instance.userProfile.xp);
			playerEntry.rankStatus.SetRank(rankInfo);
			playerEntry.UpdateProfile(result.playerEntry);
		}

		foreach (GameEnginePlayerAccountLeaderboardEntry leaderboardEntry in result.entries)
		{
			LeaderboardEntry leaderboardEntry_ = null;
			leaderboardEntry_ = GameObject.Instantiate(_prefabLeaderboardEntry.gameObject, scrollRect.content).GetComponent<LeaderboardEntry>();
			leaderboardEntry_.labelRank.text = (string.Empty + leaderboardEntry.position);
			leaderboardEntry_.labelName.text = (string.Empty + leaderboardEntry.userDisplayName);
			if (leaderboardEntry_.labelCurrency != null)
			{
				leaderboardEntry_.labelCurrency.SetVirtualCurrency("CN", leaderboardEntry.value);
			}
			else
			if (leaderboardEntry_.labelScore != null)
			{
				leaderboardEntry_.labelScore.text = (string.Empty + leaderboardEntry.value.ToString("N0"));
			}

			leaderboardEntry_.avatarURL = leaderboardEntry.avatarURL;
			leaderboardEntry_.country = leaderboardEntry.countryCode;

			if (leaderboardEntry_.rankStatus != null)
			{
				// Rank 0 hides the whole rank status; any other rank shows its image.
				if (leaderboardEntry.rank == 0)
				{
				    leaderboardEntry_.rankStatus.gameObject.SetActive(false);
				}
				else
				{
				    leaderboardEntry_.rankStatus.imageRank.gameObject.SetActive(true);
				    leaderboardEntry_.rankStatus.SetRank(leaderboardEntry.rank);
				}
			}

			leaderboardEntry_.UpdateProfile(leaderboardEntry);

			if (leaderboardEntry.position == 1)
			{
				topPlayerName = leaderboardEntry.userDisplayName;
			}

			// Each iteration captures its own foreach variable, so every row opens the profile of
			// its own player.
			leaderboardEntry_.onClicked += () => {
				menuProfilePopup.playerID = leaderboardEntry.playerID;
				GameEngineMenuManager.menuManager.PushMenu(menuProfilePopup);
			};
		}

		if (scrollToTop)
		{
			scrollView.Scroll(GameEngineScrollView.ScrollTo.Top);
		}
	}

	public void UpdateLeaderboard(Menu menu, string statistic, LeaderboardEntry _prefabLeaderboardEntry, bool useCachedVersion, bool scrollToTop, Action _result)
	{
		// A null prefab falls back to the panel's default row prefab.
		if (_prefabLeaderboardEntry == null)
		{
			_prefabLeaderboardEntry = prefabLeaderboardEntry;
		}

		nextReset = null;
		topPlayerName = null;
		GameEngineMisc.DestroyChildGameObjects(scrollRect.content.transform);

		// Placeholders stay visible until results arrive, and also after an error.
		playerEntry.labelRank.text = "---";
		if (playerEntry.labelCurrency != null)
		{
			playerEntry.labelCurrency.SetVirtualCurrency("CN", 0);
		}
		else
		{
			playerEntry.labelScore.text = string.Empty;
		}

		if (playerEntry.imageCountry.sprite == null)
		{
			playerEntry.imageCountry.gameObject.SetActive(false);
		}

		if (playerEntry.imageProfile.sprite == null)
		{
			playerEntry.imageProfile.gameObject.SetActive(false);
		}

		if (playerEntry.rankStatus.imageRank.sprite == null)
		{
			playerEntry.rankStatus.imageRank.gameObject.SetActive(false);
		}

		GameEngineSingleton<PlayerAccount>.Instance.GetLeaderboardEntries(statistic, useCachedVersion,
			(GameEnginePlayerAccountLeaderboardResults result) =>
			{
				// Rows are cleared again on arrival, so if overlapping requests both complete, the
				// list holds only the last response's rows.
				GameEngineMisc.DestroyChildGameObjects(scrollRect.content.transform);
				UpdateLeaderboardFromEntries(result, _prefabLeaderboardEntry, scrollToTop);

				if (_result != null)
				{
					_result();
				}
			},
			(GameEnginePlayerAccountError error) =>
			{
				// On error the list stays empty, but the callback still runs.
				if (_result != null)
				{
					_result();
				}
			}
		);
	}
}
