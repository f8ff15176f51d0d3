/*
 * Keeps a shadow sprite lying flat on the ground under this object, at height 0.1 and turned with
 * this object's yaw.
 */
using UnityEngine;

public class SpriteShadow : MonoBehaviour
{
    public Transform spriteShadow;

    // Use this for initialization
    void Start()
    {

    }

    void Update()
    {
        spriteShadow.position = new Vector3(this.transform.position.x, 0.1f, this.transform.position.z);
        spriteShadow.rotation = Quaternion.Euler(90, this.transform.rotation.eulerAngles.y, 0);
    }
}
