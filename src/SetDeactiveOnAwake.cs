using UnityEngine;



/// <summary>
/// Lets an object run its Awake setup in the editor hierarchy and then hide itself before its first
/// frame.
/// </summary>
public class SetDeactiveOnAwake : MonoBehaviour
{
    // Use this for initialization
    void Awake()
    {
        gameObject.SetActive(false);
    }
}
