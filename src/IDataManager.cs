/// <summary>
/// The player's saved values.
/// </summary>
public interface IDataManager
{
    bool HasKey(Data.Params key);
    int GetInt(Data.Params key);
    void SetInt(Data.Params key, int value);
}
