/*
 * Serialises to and from JSON with one shared setting. Dates use "yyyy-MM-dd HH:mm:ss" in both
 * directions, and a reference back to an object already being written is skipped instead of
 * throwing.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace ZalraRen.Utility
{
    public static class JsonHelper
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            Converters = { new IsoDateTimeConverter { DateTimeFormat = "yyyy-MM-dd HH:mm:ss" } }
        };

        public static string ToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj, settings);
        }

        public static T DeserializeJsonToObject<T>(string json) where T : class
        {
            return JsonConvert.DeserializeObject<T>(json, settings);
        }
    }
}
