/*
 * Holds scene references for one playing location: field objects, both baskets and its camera.
 */
using UnityEngine;

public class Location : MonoBehaviour
{
    public int no = 0;
    public Transform FieldObjects;
    public Transform BasketLeft;
    public Transform BasketRight;

    public Camera camera;
}
