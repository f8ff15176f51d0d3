using System;
using UnityEngine;

[Serializable]
[CreateAssetMenu(fileName = "CountryFlags", menuName = "Zendator/Create CountryFlags", order = 1)]
public class CountryFlags : ScriptableObject
{
    public Sprite[] countryFlags;

    /// <summary>
    /// Matches on sprite name without regard to case. Returns null for an empty code or when no
    /// flag matches.
    /// </summary>
    public Sprite GetFlagForCountryCode(string isoCountryCode)
    {
        if (String.IsNullOrEmpty(isoCountryCode))
            return null;

        isoCountryCode = isoCountryCode.ToLower();

        foreach (Sprite spriteFlag in countryFlags)
        {
            if (spriteFlag.name.ToLower() == isoCountryCode)
            {
                return spriteFlag;
            }
        }

        return null;
    }
}
