using UnityEngine;

/// <summary>
/// Children placed in rows that wrap at the group's width; columnCount is how many active children
/// fit in the first row.
/// </summary>
public class GameEngineFlowLayoutGroup : MonoBehaviour
{
	public float spacing;

	public int columnCount
	{
		get
		{
			float width = ((RectTransform)transform).rect.width;
			float x = 0f;
			int count = 0;
			foreach (Transform child in transform)
			{
				if (!child.gameObject.activeSelf)
					continue;
				float w = ((RectTransform)child).rect.width;
				if (count > 0 && x + spacing + w > width)
					break;
				x += (count > 0 ? spacing : 0f) + w;
				count++;
			}
			return count;
		}
	}
}
