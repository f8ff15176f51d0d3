/*
 * Spins the object about its vertical axis and bobs it around its starting height.
 */
using UnityEngine;

public class Marker : MonoBehaviour
{
    private float initialY = 0;
    private float heightPingPong = 0;

    public float animationHeight = 0.5f;
    public float speed = 360;

    // Use this for initialization
    void Start()
    {
        initialY = transform.position.y;
    }

    // Update is called once per frame
    void Update()
    {
        transform.RotateAround(transform.position, Vector3.up, speed * Time.deltaTime);

        heightPingPong = Mathf.PingPong(Time.time, animationHeight);

        Vector3 modifiedTransform = transform.position;
        // PingPong runs from 0 to animationHeight, and subtracting half centres it, e.g. 0.5 gives
        // plus or minus 0.25 around initialY.
        modifiedTransform.y = initialY + heightPingPong - (animationHeight / 2.0f);
        transform.position = modifiedTransform;
    }
}
