/*
 * Cycles one material of the attached mesh through a texture laid out as a grid of rows by columns
 * cells. It shows cell 0 on start, then moves the main texture offset to the next cell every
 * timeBetweenScroll seconds and wraps to cell 0 after the last.
 */
using UnityEngine;

public class AdvertBanner : MonoBehaviour {

	public int materialIndex;
	public int rows;
	public int columns;
	public bool scroll;
	public Material material;
	public float timeBetweenScroll = 3;
	public float scrollTime = 1;

	public float offsetY;
	public bool scrollDown;

	int parts;
	int currentPart;

	void Start () {
		offsetY = 0;
		material = GetComponent<MeshRenderer>().sharedMaterials[materialIndex];
		scrollDown = true;

		parts = rows * columns;
		ShowPart(0);

		InvokeRepeating("Scroll", timeBetweenScroll, timeBetweenScroll);
	}

	public void Scroll() {
		int p = currentPart + 1;
		if (p >= parts) {
			p = 0;
		}
		ShowPart(p);
	}

	public void ShowPart(int part) {
		currentPart = part;

		int row = part / columns;
		int column = part % columns;
		ShowColumnAndRow(column, row);
	}

	public void ShowColumnAndRow(int column, int row) {
		// Each step is one cell's share of the texture; with 2 rows and 3 columns, part 4 gives
		// row 1, column 1 and offset (1/3, 1/2).
		material.mainTextureOffset = new Vector2(1.0f / columns * column, 1.0f / rows * row);
	}

	public void Update () {
	}
}
