/*
 * Scans every MeshCollider from FindObjectsOfType whose object name starts with Barrier or Rail,
 * or whose physics material name starts with Rail. Each thin one gets a generated RailController
 * with a start and end RailPoint along its long axis. Active controllers generated earlier are
 * deleted and rebuilt. An inactive one is left in place and blocks regeneration for that collider.
 */
using UnityEngine;

public class EditorMarkRails : MonoBehaviour
{
    public void CreateMarkers()
    {
        MeshCollider[] childs = FindObjectsOfType<MeshCollider>();

        foreach (MeshCollider child in childs)
        {
            if (child.transform.name.StartsWith("Barrier") ||
                child.transform.name.StartsWith("Rail") ||
                child.sharedMaterial != null && child.sharedMaterial.name.StartsWith("Rail"))
            {
                // Passing true includes inactive children, which lets a deactivated generated
                // controller be found and respected below.
                RailController[] railControllerChilds = child.transform.GetComponentsInChildren<RailController>(true);
                bool generate = true;

                foreach (RailController railControllerChild in railControllerChilds)
                {
                    if (railControllerChild.transform.name.EndsWith("(Generated)"))
                    {
                        if (railControllerChild.gameObject.activeSelf)
                        {
                            // The active generated controller is discarded so a fresh one is built
                            // from the current bounds.
                            DestroyImmediate(railControllerChild.gameObject);
                        }
                        else
                        {
                            generate = false;
                        }
                    }
                }

                // Bounds are in world space. A half-extent under 0.5 on x or z means the collider
                // is less than one unit wide on that axis. Colliders that are thin on neither
                // axis, or that kept an inactive generated controller, go to the log instead.
                if (generate == true && (child.bounds.extents.x < 0.5f || child.bounds.extents.z < 0.5f))
                {
                    GameObject controller = new GameObject("RailController (Generated)");
                    controller.transform.SetParent(child.transform);
                    controller.transform.localPosition = Vector3.zero;
                    controller.transform.localRotation = Quaternion.identity;
                    RailController railController = controller.AddComponent<RailController>();

                    GameObject pointA = new GameObject("RailPoint (Start)");
                    pointA.transform.SetParent(railController.transform);
                    // When x is thin the rail runs along z; otherwise it runs along x. If both are
                    // thin, z is used. For bounds centred at the origin with extents (0.2, 0.5,
                    // 3), the points are (0, 0.5, -3) and (0, 0.5, 3), on the top surface.
                    if (child.bounds.extents.x < 0.5f)
                    {
                        pointA.transform.position = new Vector3((child.bounds.min.x + child.bounds.max.x) / 2f, child.bounds.max.y, child.bounds.min.z);
                    }
                    else
                    {
                        pointA.transform.position = new Vector3(child.bounds.min.x, child.bounds.max.y, (child.bounds.min.z + child.bounds.max.z) / 2f);
                    }
                    pointA.AddComponent<RailPoint>();

                    GameObject pointB = new GameObject("RailPoint (End)");
                    pointB.transform.SetParent(railController.transform);
                    if (child.bounds.extents.x < 0.5f)
                    {
                        pointB.transform.position = new Vector3((child.bounds.min.x + child.bounds.max.x) / 2f, child.bounds.max.y, child.bounds.max.z);
                    }
                    else
                    {
                        pointB.transform.position = new Vector3(child.bounds.max.x, child.bounds.max.y, (child.bounds.min.z + child.bounds.max.z) / 2f);
                    }
                    pointB.AddComponent<RailPoint>();
                }
                else
                {
                    Debug.Log("##### Not generated for: " + child.name, child);
                }

            }
        }
    }
}
