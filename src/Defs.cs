/// <summary>
/// Game constants.
/// </summary>
public static class Defs
{
	/// <summary>
	/// Frames kept by the instant replay (5 s at 60 fps).
	/// </summary>
	public const int recordFrames = 300;

	/// <summary>
	/// The skateboard counts as fallen off the level when it is below kFallOffY, falling faster
	/// than kFallOffSpeedY and has been in the air longer than kFallOffAirTime seconds.
	/// </summary>
	public const float kFallOffY = -1f;
	public const float kFallOffSpeedY = -5f;
	public const float kFallOffAirTime = 1f;

	/// <summary>
	/// Background music volume in a match, while an opponent's taunt plays, and on the summary.
	/// </summary>
	public const float kBackgroundVolume = 1f;
	public const float kBackgroundTauntVolume = 0.3f;
	public const float kBackgroundSummaryVolume = 0.5f;

	/// <summary>
	/// Seconds added to the clock by an extra time.
	/// </summary>
	public const float kExtraTime = 30f;

	/// <summary>
	/// Chat tokens of a rematch request and its refusal, and the speech-bubble texts for them.
	/// </summary>
	public const string kRevengeRequestYes = "#REVENGE_YES#";
	public const string kRevengeRequestNo = "#REVENGE_NO#";
	public const string kRevengeYes = "REVENGE!";
	public const string kRevengeNo = "NO REVENGE";
}
