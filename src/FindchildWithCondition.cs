using UnityEngine;

/// <summary>
/// The child finder as an object: FindDescendant is TransformHelper.FindDescendant.
/// </summary>
public class FindchildWithCondition
{
	static FindchildWithCondition _instance;

	public static FindchildWithCondition Instance
	{
		get
		{
			if (_instance == null)
				_instance = new FindchildWithCondition();
			return _instance;
		}
	}

	public Transform FindDescendant(Transform root, string name)
	{
		return TransformHelper.FindDescendant(root, name);
	}
}
