/// <summary>
/// Who drives a skater: the only player of a single-player game, or in an online match this client (Mine) or the opponent (Remote).
/// </summary>
public enum PlayerState
{
	SinglePlayer,
	MultiplayerMine,
	MultiplayerRemote
}
