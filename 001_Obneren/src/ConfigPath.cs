/// <summary>
/// Builds resource paths under Configs/, using Extensions.RemoveNameSpece on the type's full name
/// for typed lookups.
/// </summary>
public static class ConfigPath
{
    private static string _basePath = "Configs/";

    public static string GetPath(string name)
    {
        return _basePath + name;
    }

    public static string GetPath<T>() where T : Config
    {
        return _basePath + Extensions.RemoveNameSpece(typeof(T).ToString());
    }
}
