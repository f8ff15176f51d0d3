/*
 * Holds a physics material, shield prefab and excluded objects, with no behaviour.
 */
using UnityEngine;

public class EditorDomination : MonoBehaviour
{
    public PhysicMaterial material;
    public Transform prefabShield;
    public Transform[] excludeObjects;
}
