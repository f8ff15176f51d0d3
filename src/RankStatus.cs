/*
 * Shows a rank number with its league badge and picks a smaller font when the label is longer than
 * two characters.
 */
using UnityEngine;
using UnityEngine.UI;

public class RankStatus : MonoBehaviour
{
	public void SetRank(RankInfo rankInfo)
	{
		this.labelRank.text = string.Empty + rankInfo.rank;
		this.imageRank.sprite = rankInfo.league.sprite;
		this.UpdateFont();
	}

	public void SetRank(int rank)
	{
		League league = GameEngineSingleton<GameProfile>.Instance.rankDefinition.GetLeague(rank);
		this.labelRank.text = string.Empty + rank;
		this.imageRank.sprite = league.sprite;
		this.UpdateFont();
	}

	public void SetRank()
	{
		// When no rank is known, shows "---" with the league of rank 1, and since that is three
		// characters the small font is used.
		League league = GameEngineSingleton<GameProfile>.Instance.rankDefinition.GetLeague(1);
		this.labelRank.text = "---";
		this.imageRank.sprite = league.sprite;
		this.UpdateFont();
	}

	public void UpdateFont()
	{
		// "99" keeps the big font, while "100" switches to the small one.
		if (this.labelRank.text.Length > 2)
		{
			this.labelRank.font = this.fontSmall;
		}
		else
		{
			this.labelRank.font = this.fontBig;
		}
	}

	public Text labelRank;

	public Image imageRank;

	public Font fontBig;

	public Font fontSmall;
}
