/*
 * A property attribute carrying an optional enum name, which the string constructor sets.
 */
using UnityEngine;

public class EnumFlagAttribute : PropertyAttribute
{
    public string enumName;

    public EnumFlagAttribute()
    {
    }

    public EnumFlagAttribute(string name)
    {
        enumName = name;
    }
}
