using UnityEngine;

/// <summary>
/// Added to each ragdoll part by Stick.Start; hands the part's collisions to the Stick above it
/// (its private OnChildCollision plays the impact sounds).
/// </summary>
public class CollisionForwarder : MonoBehaviour
{
    Stick stick;

    void Start()
    {
        stick = GetComponentInParent<Stick>();
    }

    void OnCollisionEnter(Collision collision)
    {
        if (stick != null)
        {
            stick.SendMessage("OnChildCollision", collision);
        }
    }
}
