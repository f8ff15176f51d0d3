/*
 * Marks a spawn location in the editor with a white sphere gizmo of radius 0.75.
 */
using UnityEngine;

public class SpawnPoint : MonoBehaviour
{
    public void OnDrawGizmos()
    {
        Gizmos.color = Color.white;
        Gizmos.DrawSphere(this.transform.position, 0.75f);
    }
}
