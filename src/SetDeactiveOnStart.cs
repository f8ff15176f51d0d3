using UnityEngine;



/// <summary>
/// Waits until Start, so other scripts' Awake and OnEnable calls on this object run first.
/// </summary>
public class SetDeactiveOnStart : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        gameObject.SetActive(false);
    }
}
