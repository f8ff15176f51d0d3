// Stand-in for the Unity engine (UnityEngine.Assertions): a failed assertion is logged, as the engine does by default.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
        public static void IsTrue(bool condition, string message = null)
        {
            if (!condition) Debug.LogError("Assertion failed. " + message);
        }
    }
}
