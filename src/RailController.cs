/*
 * Models a straight rail in the XZ plane from its child points and answers proximity, height and
 * stepping queries for a moving object. Start takes the endpoints, picks the dominant axis and
 * builds a wide rectangle for being near the rail and a narrow one for being over it.
 * GetRailHeight interpolates along that axis, and the height checks and NextPosition all use it.
 */
using System;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class RailController : MonoBehaviour
{
    private Game game;
    private RailPoint[] railPoints;
    public bool horizontal;
    public Vector3 start;
    public Vector3 end;
    private Rect nearRect;
    private Rect overRect;

    void Start()
    {
        game = Global.global.game;
        railPoints = GetComponentsInChildren<RailPoint>();
        RailPoint last = null;
        // The first point becomes start and each later one overwrites end, so middle points are
        // ignored.
        foreach(RailPoint p in railPoints)
        {
            if (last == null)
                start = p.transform.position;
            else end = p.transform.position;
            last = p;
        }
        // For example, start (0,0,0) and end (10,1,2) give |dz| 2 < |dx| 10, so the rail is
        // horizontal.
        horizontal = Mathf.Abs(start.z-end.z) < Mathf.Abs(start.x-end.x);
        nearRect.xMin = Mathf.Min(start.x, end.x);
        nearRect.xMax = Mathf.Max(start.x, end.x);
        nearRect.yMin = Mathf.Min(start.z, end.z);
        nearRect.yMax = Mathf.Max(start.z, end.z);
        overRect = nearRect;
        // Rect y holds world z; only the side across the rail is widened, by 2 for near and 0.3
        // for over.
        if (horizontal)
        {
            nearRect.yMin -= 2;
            nearRect.yMax += 2;
            overRect.yMin -= 0.3f;
            overRect.yMax += 0.3f;
        }
        else
        {
            nearRect.xMin -= 2;
            nearRect.xMax += 2;
            overRect.xMin -= 0.3f;
            overRect.xMax += 0.3f;
        }
    }

    public bool isHigherThanRail(Vector3 pos)
    {
        float railHeight = GetRailHeight(pos);
        // The bands meet at 0.25 without overlap, so at exactly 0.25 above the rail neither check
        // is true.
        return (pos.y > railHeight + 0.25f && pos.y < railHeight + 1);
    }

    public bool isSameHeightAsRail(Vector3 pos)
    {
        float railHeight = GetRailHeight(pos);
        return (pos.y > railHeight - 0.1f && pos.y < railHeight + 0.25f);
    }

    public float GetRailHeight(Vector3 pos)
    {
        float t = 0;
        if (horizontal)
        {
            // InverseLerp clamps t to [0,1], so past either end that end's height is returned.
            t = Mathf.InverseLerp(start.x, end.x, pos.x);
        }
        else
        {
            t = Mathf.InverseLerp(start.z, end.z, pos.z);
        }
        return Mathf.Lerp(start.y, end.y, t);
    }

    public bool isNearRail(Vector3 pos, Vector3 velocity)
    {
        if (!nearRect.Contains(new Vector2(pos.x, pos.z)))
            return false;

        Vector3 railVec = (start - end).normalized;
        // Below 0.5, the motion is more than 60 degrees off the rail in either direction; zero
        // velocity gives 0 and fails.
        float d = Mathf.Abs(Vector3.Dot(railVec, velocity.normalized));
        if (d < 0.5f) 
            return false;

        float dy = Mathf.Abs(start.y-end.y);
        if (dy > 1 && velocity.y > 0)
            return false;

        return true;
    }

    public Vector3 NextPosition(Vector3 pos, Vector3 velocity, float railSpeed, bool isOnRail)
    {
        velocity.Normalize();
        Vector3 cpos = pos;
        Vector3 cnext = Vector3.zero;
        if (!isOnRail)
        {
            Vector3 v = velocity / 15.0f;
            // Marches up to 60 steps of 1/15 unit (4 units) to the first point over the rail.
            for (int i=0; i<60; i++)
            {
                if (overRect.Contains(new Vector2(pos.x, pos.z)))
                {
                    cnext = pos;
                    break;
                }
                pos += v;
            }
        }
        if (cnext == Vector3.zero)
        {
            cnext = cpos;
            cnext += velocity; // predict next position
        }
        // The step is railSpeed/60, e.g. 30 gives 0.5 units, then the point is snapped onto the
        // rail line.
        cnext = cpos + (cnext-cpos).normalized * (railSpeed / 60.0f);
        cnext.y = GetRailHeight(cnext);
        if (horizontal) cnext.z = start.z;
        else cnext.x = start.x;
        return cnext;
    }

    public bool isOverRail(Vector3 pos)
    {
        return overRect.Contains(new Vector2(pos.x, pos.z));
    }

    public void OnDrawGizmos()
    {
        railPoints = GetComponentsInChildren<RailPoint>();
        Gizmos.color = Color.yellow;
        RailPoint last = null;
        foreach (RailPoint p in railPoints)
        {
            Gizmos.color = Color.yellow;
            Gizmos.DrawSphere(p.transform.position, 0.1f);
            if (last != null)
                Gizmos.DrawLine(last.transform.position, p.transform.position);
            last = p;
        }
    }
}
