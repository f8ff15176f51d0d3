/*
 * Draws skid-mark trails behind this object. While shouldMark is true, Update spawns one detached
 * TrailRenderer from the prefab, then moves it to this object's position each frame. Setting
 * shouldMark false hands the trail to a SkidmarkTimedObjectDestructor, which destroys it timeOut
 * seconds later, the same time the trail takes to fade.
 */
using System;
using UnityEngine;

public class SkidMark : MonoBehaviour
{
    public TrailRenderer trailrenderSkidMarkPrefab;

    public TrailRenderer trailrenderSkidMarkCurrent;

    public static float timeOut = 3f;

    private bool _shouldMark;

    private int trailCounter = 0;

    public bool shouldMark
    {
        get { return _shouldMark; }
        set
        {
            _shouldMark = value;
            if (!_shouldMark)
            {
                CancelSkidMark();
            }
        }
    }

    void Update()
    {
        if (!_shouldMark) return;

        // Update stops spawning or moving trails once the counter reaches 5.
        if (trailCounter >= 5) return;

        SpawnSkidMark();
    }

    public void SpawnSkidMark()
    {
        if (trailrenderSkidMarkCurrent == null)
        {
            trailrenderSkidMarkCurrent = UnityEngine.Object.Instantiate(trailrenderSkidMarkPrefab.gameObject, transform).GetComponent<TrailRenderer>();
            trailrenderSkidMarkCurrent.transform.localPosition = Vector3.zero;
            // Placing it at this object's origin and then detaching it keeps the trail in world
            // space, so the else branch moves it instead of the parent.
            trailrenderSkidMarkCurrent.transform.SetParent(null);
            trailrenderSkidMarkCurrent.time = timeOut;
            trailCounter++;
        }
        else
        {
            trailrenderSkidMarkCurrent.transform.position = transform.position;
        }
    }

    public void CancelSkidMark()
    {
        if (trailrenderSkidMarkCurrent != null)
        {
            trailrenderSkidMarkCurrent.gameObject.AddComponent<SkidmarkTimedObjectDestructor>();
            trailrenderSkidMarkCurrent = null;
            trailCounter--;
        }
    }
}

internal class SkidmarkTimedObjectDestructor : MonoBehaviour
{
    void Awake()
    {
        Invoke("DestroyNow", SkidMark.timeOut);
    }

    void DestroyNow()
    {
        Destroy(gameObject);
    }
}
