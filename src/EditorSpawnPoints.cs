/*
 * Generates SpawnPoint children around the edge of this object's renderer bounds. The mesh only
 * marks the area and is hidden at runtime by Awake. CreateSpawnPoints first deletes children whose
 * names end in (Generated), then samples the four edges. Each sample goes to CreateSpawnPoint,
 * which keeps it only on clear ground of a suitable material.
 */
using UnityEngine;

public class EditorSpawnPoints : MonoBehaviour
{
    void Awake()
    {
        GetComponent<MeshRenderer>().enabled = false;
    }

    public void CreateSpawnPoints()
    {
        Transform[] childs = gameObject.GetComponentsInChildren<Transform>();

        foreach (Transform child in childs)
        {
            if (child.name.EndsWith("(Generated)"))
            {
                DestroyImmediate(child.gameObject);
            }
        }

        Vector3 min = GetComponent<MeshRenderer>().bounds.min;
        Vector3 max = GetComponent<MeshRenderer>().bounds.max;

        // The step is a twentieth of the span but at least 1.5. A 40-unit edge gives steps of 2. A
        // 10-unit edge gives samples at 0, 1.5 and so on up to 9, so the far corner may not be
        // sampled exactly.
        for (float x = min.x; x <= max.x; x += Mathf.Max((max.x - min.x) / 20, 1.5f))
        {
            CreateSpawnPoint(x, min.z);
            CreateSpawnPoint(x, max.z);
        }

        for (float z = min.z; z <= max.z; z += Mathf.Max((max.z - min.z) / 20, 1.5f))
        {
            CreateSpawnPoint(min.x, z);
            CreateSpawnPoint(max.x, z);
        }
    }

    void CreateSpawnPoint(float x, float z)
    {
        int blockedSamples = 0;
        RaycastHit hit;

        // The ray is cast down from height 99 over 999 units, ignoring triggers and layer 8.
        if (!Physics.Raycast(new Vector3(x, 99, z), Vector3.down, out hit, 999, ~(1 << 8), QueryTriggerInteraction.Ignore))
        {
            return;
        }

        // Ground with no physics material, or with one whose name starts with Rail or Ramp, is
        // rejected.
        if (hit.collider.sharedMaterial == null ||
            hit.collider.sharedMaterial.name.StartsWith("Rail") ||
            hit.collider.sharedMaterial.name.StartsWith("Ramp"))
        {
            return;
        }

        float y = hit.point.y + 0.1f;

        // This samples a 4 by 4 grid at 0.05 spacing, about 6400 casts per point. Any hit more
        // than 0.2 above the ground blocks the point.
        for (float xx = x - 2; xx < x + 2; xx += 0.05f)
        {
            for (float zz = z - 2; zz < z + 2; zz += 0.05f)
            {
                if (Physics.Raycast(new Vector3(xx, 99, zz), Vector3.down, out hit, 999, ~(1 << 8), QueryTriggerInteraction.Ignore))
                {
                    if (hit.point.y > y + 0.1f)
                    {
                        blockedSamples += 1;
                    }
                }
            }
        }

        if (blockedSamples == 0)
        {
            GameObject gameObject = new GameObject("SpawnPoint (Generated)");
            gameObject.transform.SetParent(transform);
            gameObject.transform.localPosition = Vector3.zero;
            gameObject.transform.localRotation = Quaternion.identity;
            gameObject.transform.position = new Vector3(x, y, z);
            gameObject.AddComponent<SpawnPoint>();
        }
    }
}
