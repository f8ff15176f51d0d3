/*
 * Scrolls the water wave texture each frame, in the editor as well. It multiplies the material's
 * wave speed vector by time and wave scale, then writes the wrapped result to _WaveOffset.
 */
using UnityEngine;

namespace UnityStandardAssets.Water
{
    [ExecuteInEditMode]
    public class WaterBasic : MonoBehaviour
    {
        private void Update()
        {
            Renderer renderer = GetComponent<Renderer>();
            if (!renderer)
            {
                return;
            }

            Material material = renderer.sharedMaterial;
            if (!material)
            {
                return;
            }

            Vector4 waveSpeed = material.GetVector("WaveSpeed");
            float waveScale = material.GetFloat("_WaveScale");

            // Time runs at one twentieth speed here, so after 40 seconds t is 2.
            float t = (Time.time/20);

            // Calculate our position vector = movement direction vector * movement speed
            Vector4 offset4 = waveSpeed * (t * waveScale);
            // Each component wraps into 0 to 1 with Mathf.Repeat, so 2.3 becomes 0.3 and the
            // offset stays small however long the game runs.
            Vector4 offsetClamped = new Vector4(Mathf.Repeat(offset4.x, 1.0f), Mathf.Repeat(offset4.y, 1.0f), Mathf.Repeat(offset4.z, 1.0f), Mathf.Repeat(offset4.w, 1.0f));
            material.SetVector("_WaveOffset", offsetClamped);
        }
    }
}
