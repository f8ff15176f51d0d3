/*
 * Calling Start from Awake removes the component early in non-debug builds. desiredFPS,
 * machineName and deterministic are not read here.
 */
using UnityEngine;
using UnityEngine.Profiling;

public class FPSLimiter : MonoBehaviour
{
    public int desiredFPS;
    public string machineName;

    public static bool deterministic = false;

    void Start()
    {
        if (!GameEngineSingleton<GameProfile>.Instance.isDebugBuild)
        {
            Destroy(this);
            return;
        }
    }

    void Awake()
    {
        Start();
    }

    void Update()
    {
    }
}
