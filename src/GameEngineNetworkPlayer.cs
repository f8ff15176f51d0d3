/// <summary>
/// One player of the current network room as the network manager keeps it: the Photon player behind it and whether it is still
/// connected.
/// </summary>
public class GameEngineNetworkPlayer
{
	public enum ConnectionState
	{
		None,
		Disconnected
	}

	/// <summary>
	/// The Photon actor number, also the key of the manager's players table.
	/// </summary>
	public int id;
	public PhotonPlayer photonPlayer;
	public string name;
	public bool isLocal;
	/// <summary>
	/// None while the player is in the room; Disconnected once it left it or this client lost the connection.
	/// </summary>
	public ConnectionState connectionState = ConnectionState.None;
}
