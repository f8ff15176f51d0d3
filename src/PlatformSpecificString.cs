using System;

/// <summary>
/// A string with one value per store platform; get() gives the one of this build.
/// </summary>
[Serializable]
public class PlatformSpecificString
{
    public string android;
    public string ios;

    public string get()
    {
#if UNITY_IOS
        return ios;
#else
        return android;
#endif
    }
}
