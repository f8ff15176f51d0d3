/*
 * Collects the SpawnPoint children once in Awake, then returns the world position of the one
 * nearest a given point.
 */
using UnityEngine;

public class SpawnPointController : MonoBehaviour
{
    SpawnPoint[] spawnPoints;

    public void Awake()
    {
        spawnPoints = GetComponentsInChildren<SpawnPoint>();
    }

    public Vector3 GetClosestSpawnPoint(Vector3 position)
    {
        float closestDistance = 100000000f;
        SpawnPoint closestSpawnPoint = null;

        foreach (var spawnPoint in spawnPoints)
        {
            // Height is ignored and only x and z are compared, so (0,50,0) and a point at (3,0,4)
            // are 5 apart.
            float distance = Vector2.Distance(new Vector2(position.x, position.z), new Vector2(spawnPoint.transform.position.x, spawnPoint.transform.position.z));
            if (distance < closestDistance)
            {
                closestDistance = distance;
                closestSpawnPoint = spawnPoint;
            }
        }

        // Reached when there are no spawn points, or when none is nearer than the large starting
        // distance.
        if (closestSpawnPoint == null)
        {
            return Vector3.zero;
        }

        return closestSpawnPoint.transform.position;
    }
}
