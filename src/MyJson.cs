/*
 * Static helpers that pass straight through to JsonFx: Write serializes a dictionary to a JSON
 * string, and the Read overloads deserialize JSON into a dictionary or a requested type.
 */
using UnityEngine;
using System.Collections.Generic;
using JsonFx.Json;

public class MyJson
{



    public static string Write(Dictionary<string, object> dic)
    {
        string json = JsonWriter.Serialize(dic);
        return json;
    }

    public static Dictionary<string, object> Read(string json)
    {
        var dic = JsonReader.Deserialize<Dictionary<string, object>>(json);
        return dic;
    }

    public static T Read<T>(string json)
    {
        var result = JsonReader.Deserialize<T>(json);
        return result;
    }

}
