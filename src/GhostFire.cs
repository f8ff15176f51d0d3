using UnityEngine;

/// <summary>
/// Plays a sprite-sheet animation on this object's material each frame and keeps it upright above
/// ghostHead; rowNumber and colNumber shift the start cell.
/// </summary>
public class GhostFire : MonoBehaviour {

	// the number of rows count
	public int rowNumber;
	// the number of col count
	public int colNumber;
	 
	public int colCount = 4;
	public int rowCount = 4;
 
	public int totalCells = 4;
	public int fps = 10;
	public Transform ghostHead;
	public Vector3 positionOffset;
	private Vector3 orgRotation;

	private Vector2 size;
 
    // Use this for initialization
	void Awake () {
		orgRotation = transform.rotation.eulerAngles;
   		// Size of every cell
		float sizeX = 1.0f / colCount;
		// With 4 columns and 4 rows each cell is 0.25 by 0.25 of the texture; zero counts divide
		// by zero.
		float sizeY = 1.0f / rowCount;
		size = new Vector2(sizeX, sizeY);
 
		// Renderer.material makes a per-object copy, so other users of the shared material keep
		// their tiling.
		GetComponent<Renderer>().material.SetTextureScale ("_MainTex", size);
	}

	void LateUpdate() {
		SetSpriteAnimation (colCount, rowCount, rowNumber, colNumber, totalCells, fps);
	}
	 
	/**
	 * colsCount - the number of columns in the material
	 * rowCount - the number of rows in the material
 	 * rowNumber - the number of the row in the material
 	 * colNumber - the numper of the column in the material
 	 * totalCells - number of cells 
 	 * fps - frame rate
 	 */ 
	private void SetSpriteAnimation(int colCount, int rowCount, int rowNumber, int colNumber, int totalCells, int fps){
    	// Calculate index
    	int index  = (int)(Time.time * fps);
    	// Repeat when exhausting all cells
    	index = index % totalCells;
 
    	// split into horizontal and vertical index
    	var uCell = index % colCount;
    	// With colCount 4, index 6 gives uCell 2 and vCell 1.
    	var vCell = index / colCount;
 
    	// build offset
    	// v coordinate is the bottom of the image in opengl so we need to invert.
		var offset = new Vector2 ( (uCell+colNumber) * size.x, 1.0f - size.y -(vCell+rowNumber) * size.y);
 
    	GetComponent<Renderer>().material.SetTextureOffset ("_MainTex", offset);
		// Reapplied every frame so the sheet keeps its starting rotation even if a parent turns.
		transform.rotation = Quaternion.Euler (orgRotation);

		if (ghostHead != null) {
			// Sits half a unit along the head's up axis, plus positionOffset in world space.
			transform.position = ghostHead.position + ghostHead.up * 0.5f + positionOffset;
		}
	}

}
