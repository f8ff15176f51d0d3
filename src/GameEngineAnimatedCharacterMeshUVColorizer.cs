using UnityEngine;
using System.Collections.Generic;

public class GameEngineAnimatedCharacterMeshUVColorizer : MonoBehaviour
{
	[Header("Texture Configuration")]
	public SkinnedMeshRenderer meshRenderer;
	// define meshParts (left arm, left_leg, etc)
	public string[] parts;
	// define part segments in percent, which part fills how much of the uv map
	public float partsSizeNormalized = 0.2f;
	// how many colours per layer on a texture
	public int colorsCount = 4;
	// how much of a texture does a colour row occupy
	public float colorsSizeNormalized = 0.2f;
	
	private Mesh newMesh;
	private Mesh originalMesh;
	
	private List<Vector2> originalUvs;
	
	/// <summary>
	/// The first shared mesh and its UVs are cached once; every call makes a fresh copy of that
	/// original, which discards earlier recolouring.
	/// </summary>
	public void CreateResetMesh()
	{
		if (originalMesh == null)
		{
			originalMesh = meshRenderer.sharedMesh;
		}
		
		if (originalUvs == null)
		{
			originalUvs = new List<Vector2>();
			originalMesh.GetUVs(0, originalUvs);
		}
		
		// The copy made by the last reset is released before it is replaced.
		if (newMesh != null)
		{
			Destroy(newMesh);
		}
		newMesh = Instantiate(originalMesh);
		meshRenderer.sharedMesh = newMesh;
	}
	
	public void Colorize(int part, int colorIndex)
	{
		if (part < 0 || part >= parts.Length)
		{
			return;
		}
		
		if (colorIndex < 0 || colorIndex >= colorsCount)
		{
			return;
		}
		
		if (originalMesh == null)
		{
			CreateResetMesh();
		}
		
		// Source region is the top colour row of the texture, part column by part: with 0.2 sizes,
		// part 2 covers x 0.4 to 0.6, y 0.8 to 1.0.
		Rect uvRect = new Rect(partsSizeNormalized * part, 0.0f + (1.0f - colorsSizeNormalized), partsSizeNormalized, colorsSizeNormalized);
		// Colour 0 shifts up by a whole 1.0 and each later colour 0.2 less, so colour 1 moves UVs
		// by 0.8.
		Vector2 partOffsetShift = new Vector2(0.0f, 1.0f - (colorIndex * colorsSizeNormalized));
		
		List<Vector2> newUvs = new List<Vector2>();
		
		// get current mesh textures
		newMesh.GetUVs(0, newUvs);
		
		// offset part textures to new location
		for (int i = 0; i < newUvs.Count; i++)
		{
			// get the original uv set
			Vector2 uv = originalUvs[i];
			
			// if this uv location is within the part segment, move it to another location
			if (uvRect.Contains(uv))
			{
				newUvs[i] = uv + partOffsetShift;
			}
		}
		
		// update new mesh
		newMesh.SetUVs(0, newUvs);
	}
	
	public int GetPartIndex(string part)
	{
		int index = 0;
		
		foreach (string partName in parts)
		{
			if (partName == part)
			{
				return index;
			}
			
			index++;
		}
		
		return -1;
	}
	
	public void ModifyColor(int part, int colorIndex, Color color, bool applyTexture = true)
	{
		if (part < 0 || part >= parts.Length)
		{
			return;
		}
		
		if (colorIndex < 0 || colorIndex >= colorsCount)
		{
			return;
		}
		
		// The texture must be a readable Texture2D; row colorIndex is counted down from the top
		// edge.
		Texture2D tex = meshRenderer.material.mainTexture as Texture2D;
		
		// Pixel sizes truncate: a 512 wide texture with 0.2 gives 102 pixel columns per part.
		int texWidth = (int)(tex.width * partsSizeNormalized);
		int x = texWidth * part;
		int texHeight = (int)(tex.height * colorsSizeNormalized);
		int y = tex.height - (texHeight * (colorIndex + 1));
		
		for (int xx = 0; xx < texWidth; xx++)
		{
			for (int yy = 0; yy < texHeight; yy++)
			{
				tex.SetPixel(x + xx, y + yy, color);
			}
		}
		
		if (applyTexture)
		{
			tex.Apply(false, false);
		}
	}
	
	public void ApplyTexture()
	{
		Texture2D tex = meshRenderer.material.mainTexture as Texture2D;
		tex.Apply(false, false);
	}
}
