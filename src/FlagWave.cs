/*
 * Rocks the object about its local z axis, from its original angle up to two degrees more. It uses
 * unscaled time, so it keeps moving when the time scale is zero, and startAngle offsets the phase.
 */
using UnityEngine;

public class FlagWave : MonoBehaviour
{
    public int startAngle;

    private Vector3 org;
    private float start;
    private float ang;

    void Start()
    {
        org = transform.localRotation.eulerAngles;
        start = startAngle * Mathf.Deg2Rad;
    }


    void Update()
    {
        ang += Time.unscaledDeltaTime * 8;
        transform.localRotation = Quaternion.Euler(org.x, org.y, org.z + Mathf.Sin(start + ang) * 1f + 1f);
    }
}
