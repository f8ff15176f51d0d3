using UnityEngine;



/// <summary>
/// Hides only the mesh, so the object and its colliders stay active. A missing MeshRenderer throws
/// here.
/// </summary>
public class SetMeshDeactiveOnAwake : MonoBehaviour
{
    // Use this for initialization
    void Awake()
    {
        GetComponent<MeshRenderer>().enabled = false;
    }
}
