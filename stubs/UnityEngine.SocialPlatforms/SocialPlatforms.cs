// Stand-in for the Unity engine (UnityEngine.SocialPlatforms): the score and profile shapes the leaderboard code reads; nothing here signs in.
namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string id { get; }
		string userName { get; }
	}

	public interface IScore
	{
		int rank { get; }
		string userID { get; }
		long value { get; }
	}
}
