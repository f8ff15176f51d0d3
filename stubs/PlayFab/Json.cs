// Stand-in for the PlayFab SDK's JSON helpers (PlayFab.Json): they hand on to Newtonsoft.Json.
using Newtonsoft.Json;

namespace PlayFab.Json
{
    public static class PlayFabSimpleJson
    {
        public static T DeserializeObject<T>(string json) { return JsonConvert.DeserializeObject<T>(json); }
        public static string SerializeObject(object obj) { return JsonConvert.SerializeObject(obj); }
    }

    public static class JsonWrapper
    {
        public static T DeserializeObject<T>(string json) { return JsonConvert.DeserializeObject<T>(json); }
    }
}
