using UnityEngine;

/// <summary>
/// The child finder as an object: FindChiled is TransformHelper.FindChiled.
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

	public Transform FindChiled(Transform root, string name)
	{
		return TransformHelper.FindChiled(root, name);
	}
}
