using UnityEngine;

/// <summary>
/// Pickup zone: a trigger whose physic material name starts with "Multiplier" (Skateboard.OnTriggerEnter).
/// Riding through it multiplies the points of the runs landed during the next seconds; it stays
/// hidden until Game.ResetMultiplier.
/// </summary>
public class Multiplier : MonoBehaviour
{
    public int multiplier = 2;
    public float duration = 10f;
}
