using UnityEngine;

public static class Data
{
    public enum Params { Frames, FramesTime }
}

/// <summary>
/// Keeps the player's values in PlayerPrefs under the names of their keys.
/// </summary>
public class DataManager : IDataManager
{
    public bool HasKey(Data.Params key)
    {
        return PlayerPrefs.HasKey(key.ToString());
    }

    public int GetInt(Data.Params key)
    {
        return PlayerPrefs.GetInt(key.ToString());
    }

    public void SetInt(Data.Params key, int value)
    {
        PlayerPrefs.SetInt(key.ToString(), value);
    }
}
