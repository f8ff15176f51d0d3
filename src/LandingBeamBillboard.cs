/*
 * Each frame after Update, aligns the object's forward axis with the main camera's forward.
 */
using UnityEngine;

public class LandingBeamBillboard : MonoBehaviour
{
    void LateUpdate()
    {
        this.transform.forward = Camera.main.transform.forward;
    }
}
