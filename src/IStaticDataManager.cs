/// <summary>
/// The app's fixed settings by key; values are bool, int or string.
/// </summary>
public interface IStaticDataManager
{
    bool HasKey(string key);
    object Get(string key);
}
