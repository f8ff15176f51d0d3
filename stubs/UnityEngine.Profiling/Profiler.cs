// Stand-in for the Unity engine (UnityEngine.Profiling): profiler samples, which nothing records here.
namespace UnityEngine.Profiling
{
    public sealed class Profiler
    {
        public static void BeginSample(string name) { }
        public static void EndSample() { }
    }
}
