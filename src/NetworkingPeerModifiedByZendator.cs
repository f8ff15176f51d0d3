/// <summary>
/// Type of an unused field of GameEngineNetworkManager.
/// </summary>
public class NetworkingPeerModifiedByZendator
{
}
