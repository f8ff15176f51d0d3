/// <summary>
/// Result of GetRankInfo: the rank, the progress toward the next rank, and the league.
/// </summary>
public class RankInfo
{
	public int rank;

	public int xpRelativeToRank;

	public int xpRequiredForNextRank;

	public double xpRequiredForNextRankPercent;

	public League league;
}
