// Stand-in for JsonFx.Json (not served): the work is handed to Newtonsoft.Json.
using Newtonsoft.Json;

namespace JsonFx.Json
{
    public class JsonWriter
    {
        public static string Serialize(object value) { return JsonConvert.SerializeObject(value); }
    }

    public class JsonReader
    {
        public static T Deserialize<T>(string value) { return JsonConvert.DeserializeObject<T>(value); }
    }
}
