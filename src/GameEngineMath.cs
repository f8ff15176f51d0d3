using UnityEngine;

/// <summary>
/// Value remapping and small geometry helpers. ScaleValue* maps v linearly from
/// [srcMin, srcMax] to [dstMin, dstMax]; the Inverted forms serve a falling destination range
/// (dstMin above dstMax); Clamped keeps the result inside the destination range.
/// </summary>
public static class GameEngineMath
{
	public static float ScaleValueWithSource(float v, float srcMin, float srcMax, float dstMin, float dstMax)
	{
		return dstMin + (v - srcMin) / (srcMax - srcMin) * (dstMax - dstMin);
	}

	public static float ScaleValueWithSourceClamped(float v, float srcMin, float srcMax, float dstMin, float dstMax)
	{
		return Mathf.Clamp(ScaleValueWithSource(v, srcMin, srcMax, dstMin, dstMax), dstMin, dstMax);
	}

	public static float ScaleValueInvertedWithSource(float v, float srcMin, float srcMax, float dstMin, float dstMax)
	{
		return dstMin - (v - srcMin) / (srcMax - srcMin) * (dstMin - dstMax);
	}

	public static float ScaleValueInvertedWithSourceClamped(float v, float srcMin, float srcMax, float dstMin, float dstMax)
	{
		return Mathf.Clamp(ScaleValueInvertedWithSource(v, srcMin, srcMax, dstMin, dstMax), dstMax, dstMin);
	}

	/// <summary>
	/// True when p lies in r, whose origin is its left bottom corner (screen coordinates).
	/// </summary>
	public static bool DoesLeftBottomRectContainPoint(Rect r, Vector2 p)
	{
		return p.x >= r.x && p.x <= r.x + r.width && p.y >= r.y && p.y <= r.y + r.height;
	}

	/// <summary>
	/// Angle in degrees of the line from a to b in the x/y plane (0 along +x, 90 along +y).
	/// </summary>
	public static float AngleFromToD(Vector3 a, Vector3 b)
	{
		return Mathf.Atan2(b.y - a.y, b.x - a.x) * Mathf.Rad2Deg;
	}
}
