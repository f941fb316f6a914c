/*
 * Loads a JSON object of settings once, in the constructor. Each value is kept by key as a bool,
 * an int or a string for HasKey and Get.
 */
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// Reads the settings from Resources/StaticData, a JSON object of keys and values.
/// </summary>
public class StaticDataManager : IStaticDataManager
{
    private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

    public StaticDataManager()
    {
        var json = Resources.Load<TextAsset>("StaticData").text;
        // The top level must be a JSON object; anything else makes Deserialize throw.
        foreach (var pair in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(json))
        {
            switch (pair.Value.ValueKind)
            {
                case JsonValueKind.True:
                case JsonValueKind.False:
                    _values[pair.Key] = pair.Value.GetBoolean();
                    break;
                case JsonValueKind.Number:
                    // GetInt32 throws for numbers that are not whole or do not fit an int, 1.5 or
                    // 3000000000 for example.
                    _values[pair.Key] = pair.Value.GetInt32();
                    break;
                default:
                    // A JSON null is stored as a null string. Arrays and nested objects make
                    // GetString throw, which fails the whole constructor.
                    _values[pair.Key] = pair.Value.GetString();
                    break;
            }
        }
    }

    public bool HasKey(string key)
    {
        return _values.ContainsKey(key);
    }

    public object Get(string key)
    {
        // A missing key throws KeyNotFoundException, so HasKey should come first. The caller casts
        // the boxed value to bool, int or string.
        return _values[key];
    }
}
