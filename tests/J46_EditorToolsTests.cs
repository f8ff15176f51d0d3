using System.Linq;
using UnityEngine;
using Xunit;

public class J46_EditorToolsTests : GameTest
{
    // A mesh collider spanning the box from min to max (local), placed at position.
    static MeshCollider MeshSolid(string name, Vector3 position, Vector3 min, Vector3 max, string material)
    {
        MeshCollider collider = new GameObject(name).AddComponent<MeshCollider>();
        collider.transform.position = position;
        collider.sharedMesh = new Mesh { vertices = new[] { min, max } };
        collider.sharedMaterial = new PhysicMaterial(material);
        return collider;
    }

    [Fact]
    public void J46_EditorTools_SpawnPointsOnFlatGroundAndRailMarkersOnThinRails()
    {
        // A level's course being edited: flat ground (top at y 0), a rail running along z across the south edge of a
        // 6 x 6 spawn area, and a wide barrier that is no rail.
        MeshSolid("Ground", Vector3.zero, new Vector3(-100f, -1f, -100f), new Vector3(100f, 0f, 100f), "Ground");
        MeshSolid("Rail", new Vector3(80f, 0f, -3f), new Vector3(-0.1f, 0f, -2f), new Vector3(0.1f, 0.3f, 2f), "Rail");
        MeshSolid("Barrier", new Vector3(40f, 0f, 40f), new Vector3(-2f, 0f, -2f), new Vector3(2f, 1f, 2f), "Wall");
        GameObject area = new GameObject("SpawnArea", typeof(MeshRenderer));
        area.transform.position = new Vector3(80f, 0f, 0f);
        area.transform.localScale = new Vector3(6f, 1f, 6f);
        EditorSpawnPoints spawns = area.AddComponent<EditorSpawnPoints>();
        Assert.False(area.GetComponent<MeshRenderer>().enabled);

        spawns.CreateSpawnPoints();
        SpawnPoint[] points = area.GetComponentsInChildren<SpawnPoint>();
        // Along the edges (x 77..83, z -3 and 3), just above the ground, none within two units of the rail.
        Assert.InRange(points.Length, 10, 20);
        Assert.All(points, p => Assert.Equal(0.1f, p.transform.position.y, 3));
        Assert.Contains(points, p => p.transform.position.z == 3f && Mathf.Abs(p.transform.position.x - 80f) < 2f);
        Assert.DoesNotContain(points, p => p.transform.position.z < 0f && Mathf.Abs(p.transform.position.x - 80f) < 2.1f);

        EditorMarkRails marker = new GameObject("EditorMarkRails").AddComponent<EditorMarkRails>();
        marker.CreateMarkers();
        marker.CreateMarkers();
        RailController[] rails = Object.FindObjectsOfType<RailController>().Where(r => r.name == "RailController (Generated)").ToArray();
        RailController rail = Assert.Single(rails);
        Assert.Equal("Rail", rail.transform.parent.name);
        RailPoint[] ends = rail.GetComponentsInChildren<RailPoint>();
        Assert.Equal(new[] { "RailPoint (Start)", "RailPoint (End)" }, ends.Select(p => p.name));
        Assert.Equal(new Vector3(80f, 0.3f, -5f), ends[0].transform.position);
        Assert.Equal(new Vector3(80f, 0.3f, -1f), ends[1].transform.position);
        Assert.Empty(errors);
    }
}
