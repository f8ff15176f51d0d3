/*
 * Holds a value tied to a platform and game version, and picks the one matching this build from a
 * list.
 */
using System.Collections.Generic;
using ExitGames.Client.Photon;

public class GameEnginePlayerAccountAppSpecificData<T>
{
    public T        Value;
    public string   Platform        = "All";
    public string   Version         = "All";

    /// <summary>
    /// Scans the whole list and keeps the last entry whose Platform is "All" or "Android" and whose
    /// Version is "All" or the build's gameVersion, so later entries override earlier ones; a null
    /// list, an empty list or no match gives defaultValue.
    /// </summary>
    public static T GetValue(List<GameEnginePlayerAccountAppSpecificData<T>> list, T defaultValue)
    {
        T returnValue = defaultValue;

        if(list == null || list.Count == 0)
            return returnValue;

        foreach(GameEnginePlayerAccountAppSpecificData<T> appSpecificData in list)
        {
            if(appSpecificData.Platform != "All" && appSpecificData.Platform != "Android")
                continue;

            if(appSpecificData.Version != "All" && appSpecificData.Version != GameEngine.buildConfiguration.gameVersion)
                continue;

            returnValue = appSpecificData.Value;
        }

        return returnValue;
    }

    public static void Test(T value)
    {

    }
}

public class GameEnginePlayerAccountTitleDataNetworkPhotonProtocol : GameEnginePlayerAccountAppSpecificData<ConnectionProtocol>
{
    public GameEnginePlayerAccountTitleDataNetworkPhotonProtocol()
    {
        Value = ConnectionProtocol.Udp;
    }
}
