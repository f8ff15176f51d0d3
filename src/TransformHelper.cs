using UnityEngine;

/// <summary>
/// Finds a child anywhere below a transform by name.
/// </summary>
public static class TransformHelper
{
	/// <summary>
	/// The first descendant of root named name (depth first, inactive ones included), or null.
	/// </summary>
	public static Transform FindDescendant(this Transform root, string name)
	{
		foreach (Transform child in root)
		{
			if (child.name == name)
				return child;
			Transform found = FindDescendant(child, name);
			if (found != null)
				return found;
		}
		return null;
	}
}
