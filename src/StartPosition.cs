/*
 * Hides its marker meshes on load and caches its position and a heading turned 180 degrees from
 * its yaw.
 */
using UnityEngine;

public class StartPosition : MonoBehaviour
{
    public int startPositionIndex = 0;
    public bool secondPlayer;

    [HideInInspector]
    public float rotation;

    [HideInInspector]
    public Vector3 position;

    private void Awake()
    {
        GetComponent<MeshRenderer>().enabled = false;
        transform.GetChild(0).GetComponent<MeshRenderer>().enabled = false;
        // DeltaAngle maps the result into -180..180. For example, a yaw of 90 becomes 270, which
        // gives -90.
        rotation = Mathf.DeltaAngle(0, transform.rotation.eulerAngles.y + 180f);
        position = transform.position;
    }
}
