using UnityEngine;

/// <summary>
/// Parked car; landing on its roof (a "GroundCar" collider of a child) shakes it and sounds its
/// AudioSource, if it has one.
/// </summary>
public class Car : MonoBehaviour
{
    public float shakeTime = 0.5f;
    public float shakeAmount = 0.05f;

    float shakeLeft;
    Vector3 restPosition;

    public void Shake()
    {
        // A shake that is already running keeps its rest position.
        if (shakeLeft <= 0f)
        {
            restPosition = transform.localPosition;
        }
        shakeLeft = shakeTime;

        AudioSource audioSource = GetComponent<AudioSource>();
        if (audioSource != null && !audioSource.isPlaying)
        {
            audioSource.Play();
        }
    }

    void Update()
    {
        if (shakeLeft <= 0f)
        {
            return;
        }

        shakeLeft -= Time.deltaTime;
        if (shakeLeft > 0f)
        {
            transform.localPosition = restPosition + new Vector3(Random.Range(-shakeAmount, shakeAmount), Random.Range(-shakeAmount, shakeAmount), Random.Range(-shakeAmount, shakeAmount));
        }
        else
        {
            transform.localPosition = restPosition;
        }
    }
}
