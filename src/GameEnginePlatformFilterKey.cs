using System;

/// <summary>
/// One rule of a catalog item's "Filter": the platforms it names (comma list) and the build versions it covers.
/// </summary>
[Serializable]
public class GameEnginePlatformFilterKey
{
    public string platform;
    public string minVersion;
    public string maxVersion;
}
