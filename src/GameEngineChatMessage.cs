/// <summary>
/// A private chat message: to another player's PlayFab ID when sent, from one when received. Extra data, if any, travels with the
/// message text.
/// </summary>
public class GameEngineChatMessage
{
	public string senderPlayerID;
	public string receiverPlayerID;
	public string message;
	public object extra;

	public GameEngineChatMessage(string toPlayFabId, string message, object extra = null)
	{
		receiverPlayerID = toPlayFabId;
		this.message = message;
		this.extra = extra;
	}
}
