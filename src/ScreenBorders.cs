/*
 * Computes four screen-edge segments inset by indent pixels from Screen.width and Screen.height,
 * and tests a line segment against one of them. GetIntersection picks the border by type and hands
 * off to the static segment test, which reports a hit through its out flag and returns the
 * crossing point, or zero on a miss.
 */
using UnityEngine;



public class ScreenBorders
{
    // 4 borders for the whole screen
    public Vector2 topBorderStart;
    public Vector2 topBorderEnd;
    public Vector2 bottomBorderStart;
    public Vector2 bottomBorderEnd;
    public Vector2 leftBorderStart;
    public Vector2 leftBorderEnd;
    public Vector2 rightBorderStart;
    public Vector2 rightBorderEnd;

    /// <summary>
    /// Matches the four BorderType cases handled by GetIntersection.
    /// </summary>
    public static int kBorderTypeCounts = 4;



    public ScreenBorders(float indent)
    {
        BuildBorders(indent);
    }



    /// <summary>
    /// Reads the screen size at call time, so it must run again after a resolution change. Example:
    /// indent 10 on 800 by 600 gives a top border from (10, 590) to (790, 590).
    /// </summary>
    public void BuildBorders(float indent)
    {
        topBorderStart = new Vector2(indent, Screen.height - indent);
        topBorderEnd = new Vector2(Screen.width - indent, Screen.height - indent);

        bottomBorderStart = new Vector2(indent, indent);
        bottomBorderEnd = new Vector2(Screen.width - indent, indent);

        leftBorderStart = new Vector2(indent, indent);
        leftBorderEnd = new Vector2(indent, Screen.height - indent);

        rightBorderStart = new Vector2(Screen.width - indent, indent);
        rightBorderEnd = new Vector2(Screen.width - indent, Screen.height - indent);
    }




    public Vector2 GetIntersection(BorderType type, Vector2 lineStart, Vector2 lineEnd, out bool intersects)
    {
        intersects = false;

        switch (type)
        {
            case BorderType.Bottom:
                return Intersects(lineStart, lineEnd, bottomBorderStart, bottomBorderEnd, out intersects);
            case BorderType.Left:
                return Intersects(lineStart, lineEnd, leftBorderStart, leftBorderEnd, out intersects);
            case BorderType.Right:
                return Intersects(lineStart, lineEnd, rightBorderStart, rightBorderEnd, out intersects);
            case BorderType.Top:
                return Intersects(lineStart, lineEnd, topBorderStart, topBorderEnd, out intersects);
            // Unknown types return zero with intersects left false.
            default:
                return Vector2.zero;
        }
    }



    // a1 is line1 start, a2 is line1 end, b1 is line2 start, b2 is line2 end
    public static Vector2 Intersects(Vector2 a1, Vector2 a2, Vector2 b1, Vector2 b2, out bool intersects)
    {
        // Solves a1 + t*b = b1 + u*d; bDotDPerp is the 2D cross product of the two directions.
        Vector2 b = a2 - a1;
        Vector2 d = b2 - b1;
        float bDotDPerp = b.x * d.y - b.y * d.x;

        // if b dot d == 0, it means the lines are parallel so have infinite intersection points
        if (bDotDPerp == 0)
        {
            intersects = false;
            return Vector2.zero;
        }

        Vector2 c = b1 - a1;
        float t = (c.x * d.y - c.y * d.x) / bDotDPerp;
        // t outside 0 to 1 puts the crossing beyond the first segment's ends.
        if (t < 0 || t > 1)
        {
            intersects = false;
            return Vector2.zero;
        }

        float u = (c.x * b.y - c.y * b.x) / bDotDPerp;
        // u checks the second segment the same way, so both must hold. Example: (0,0)-(2,2)
        // against (0,2)-(2,0) gives t = u = 0.5 and the point (1,1).
        if (u < 0 || u > 1)
        {
            intersects = false;
            return Vector2.zero;
        }

        intersects = true;

        return a1 + t * b;
    }
}
