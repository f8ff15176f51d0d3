using System.Collections.Generic;

/// <summary>
/// The account's PlayFab side under its older name: it hands on to the player account.
/// </summary>
public class GameEnginePlayerAccountPlayFab : GameEngineSingleton<GameEnginePlayerAccountPlayFab>
{
    public void WritePlayerEvent(string eventName, Dictionary<string, object> body)
    {
        GameEngineSingleton<PlayerAccount>.Instance.WritePlayerEvent(eventName, body);
    }
}
