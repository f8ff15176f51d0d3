using UnityEngine;

/// <summary>
/// Resizes a texture in place with bilinear filtering.
/// </summary>
public static class GameEngineTextureScale
{
	public static void Bilinear(Texture2D tex, int width, int height)
	{
		Color[] src = tex.GetPixels();
		int srcWidth = tex.width;
		int srcHeight = tex.height;
		Color[] dst = new Color[width * height];
		// Each target pixel samples the source at the same relative position.
		float ratioX = width > 1 ? (srcWidth - 1f) / (width - 1f) : 0f;
		float ratioY = height > 1 ? (srcHeight - 1f) / (height - 1f) : 0f;
		for (int y = 0; y < height; y++)
		{
			float sy = y * ratioY;
			int y0 = (int)sy;
			int y1 = Mathf.Min(y0 + 1, srcHeight - 1);
			float fy = sy - y0;
			for (int x = 0; x < width; x++)
			{
				float sx = x * ratioX;
				int x0 = (int)sx;
				int x1 = Mathf.Min(x0 + 1, srcWidth - 1);
				float fx = sx - x0;
				Color bottom = Color.Lerp(src[y0 * srcWidth + x0], src[y0 * srcWidth + x1], fx);
				Color top = Color.Lerp(src[y1 * srcWidth + x0], src[y1 * srcWidth + x1], fx);
				dst[y * width + x] = Color.Lerp(bottom, top, fy);
			}
		}
		tex.Resize(width, height);
		tex.SetPixels(dst);
		tex.Apply();
	}
}
