/*
 * Turns cumulative experience into ranks and leagues. UpdateRankDefinition builds the rank table
 * from per-rank XP steps in title data. xpToRank and its helpers search that table, and
 * GetRankInfo bundles rank, progress and league for display. The rank lookups call ValidateData
 * first, so the table has at least two entries when they read it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
[CreateAssetMenu(fileName = "RankDefinition", menuName = "Zendator/Create Rank Definition", order = 1)]
public class RankDefinition : ScriptableObject
{
	public void ValidateData()
	{
		if (this.ranks == null)
		{
			this.ranks = new List<Rank>();
		}
		// Any list with fewer than two ranks, even one, is replaced by two entries that share one
		// zero Rank object, so maxRank is 1 and index 1 exists.
		if (this.ranks.Count < 2)
		{
			this.ranks = new List<Rank>();
			Rank item = new Rank
			{
				xpRequired = 0,
				relativeXpRequiredForNextRank = 0
			};
			this.ranks.Add(item);
			this.ranks.Add(item);
		}
	}

	public int maxRank
	{
		get
		{
			this.ValidateData();
			// A Count of 3 gives 2, and the result is never less than 1.
			return Mathf.Max(this.ranks.Count - 1, 1);
		}
	}

	public void OnEnable()
	{
		this.ValidateData();
	}

	public void UpdateRankDefinition()
	{
		// Each XP entry is the step to the next rank, and the thresholds are their running sum.
		// Example: XP [100, 200, 300] gives xpRequired 0, 100, 300 and steps 100, 200, then
		// 10000000 for the last rank. Null XP keeps the current ranks, and an empty array leaves
		// an empty list that ValidateData refills.
		int[] xp = GameEngineSingleton<PlayerAccount>.Instance.titleData.XP;
		if (xp != null)
		{
			int xpTotal = 0;
			this.ranks = new List<Rank>();
			Rank rank = null;
			for (int i = 0; i < xp.Length; i++)
			{
				rank = new Rank();
				rank.xpRequired = xpTotal;
				rank.relativeXpRequiredForNextRank = xp[i];
				xpTotal += xp[i];
				this.ranks.Add(rank);
			}
			if (rank != null)
			{
				rank.relativeXpRequiredForNextRank = 10000000;
			}
		}
		this.ValidateData();
	}

	public int xpToRank(int xp)
	{
		this.ValidateData();
		// Returns the rank just below the first threshold above xp. With thresholds 0, 100, 300,
		// xp 150 gives 1 and xp 50 or negative xp gives 0. Xp 400 passes every threshold and gets
		// maxRank 2.
		for (int i = 1; i < this.ranks.Count; i++)
		{
			if (xp < this.ranks[i].xpRequired)
			{
				return i - 1;
			}
		}
		return Mathf.Max(this.maxRank, 1);
	}

	public int xpRelativeToRank(int xp)
	{
		this.ValidateData();
		int rank = this.xpToRank(xp);
		// Example: xp 150 at rank 1 gives 150 - 100 = 50.
		return xp - this.ranks[rank].xpRequired;
	}

	public int xpRequiredForNextRank(int xp)
	{
		this.ValidateData();
		int index = this.xpToRank(xp);
		return this.ranks[index].relativeXpRequiredForNextRank;
	}

	public League GetLeague(int rank)
	{
		// rankTo is exclusive, so the first league whose rankTo exceeds rank wins. Ranks beyond
		// all leagues get the last one, so at least one league must exist.
		for (int i = 0; i < this.leagues.Count; i++)
		{
			if (rank < this.leagues[i].rankTo)
			{
				return this.leagues[i];
			}
		}
		return this.leagues[this.leagues.Count - 1];
	}

	public RankInfo GetRankInfo(int xp)
	{
		this.ValidateData();
		RankInfo rankInfo = new RankInfo();
		rankInfo.rank = this.xpToRank(xp);
		// At the top rank, progress is shown as full. Otherwise progress is a ratio, for example
		// 50 of 200 gives 0.25.
		if (rankInfo.rank >= this.maxRank)
		{
			rankInfo.xpRelativeToRank = this.xpRelativeToRank(xp);
			rankInfo.xpRequiredForNextRank = 0;
			rankInfo.xpRequiredForNextRankPercent = 1.0;
		}
		else
		{
			rankInfo.xpRelativeToRank = this.xpRelativeToRank(xp);
			rankInfo.xpRequiredForNextRank = this.xpRequiredForNextRank(xp);
			rankInfo.xpRequiredForNextRankPercent = (double)rankInfo.xpRelativeToRank / (double)rankInfo.xpRequiredForNextRank;
		}
		rankInfo.league = this.GetLeague(rankInfo.rank);
		return rankInfo;
	}

	public PlayerAccountTitleDataTournamentConfiguration GetTournamentForLeague()
	{
		// Reads the current user's XP through the global GameProfile's rank definition, not
		// necessarily this instance, and maps the league name to its tournament settings. Unknown
		// names give null.
		RankInfo rankInfo = GameEngineSingleton<GameProfile>.Instance.rankDefinition.GetRankInfo(GameEngineSingleton<PlayerAccount>.Instance.userProfile.xp);
		string name = rankInfo.league.name;
		switch (name)
		{
		case "Rookie":
			return GameEngineSingleton<PlayerAccount>.Instance.titleData.Tournaments.LeagueRookie;
		case "Talented":
			return GameEngineSingleton<PlayerAccount>.Instance.titleData.Tournaments.LeagueTalented;
		case "Skilled":
			return GameEngineSingleton<PlayerAccount>.Instance.titleData.Tournaments.LeagueSkilled;
		case "Intermediate":
			return GameEngineSingleton<PlayerAccount>.Instance.titleData.Tournaments.LeagueIntermediate;
		case "Seasoned":
			return GameEngineSingleton<PlayerAccount>.Instance.titleData.Tournaments.LeagueSeasoned;
		case "Proficient":
			return GameEngineSingleton<PlayerAccount>.Instance.titleData.Tournaments.LeagueProficient;
		case "Experienced":
			return GameEngineSingleton<PlayerAccount>.Instance.titleData.Tournaments.LeagueExperienced;
		case "Advanced":
			return GameEngineSingleton<PlayerAccount>.Instance.titleData.Tournaments.LeagueAdvanced;
		case "Senior":
			return GameEngineSingleton<PlayerAccount>.Instance.titleData.Tournaments.LeagueSenior;
		case "Expert":
			return GameEngineSingleton<PlayerAccount>.Instance.titleData.Tournaments.LeagueExpert;
		}
		return null;
	}

	public List<League> leagues;

	public List<Rank> ranks;
}
