/*
 * Creates one shared object on first request that reads the running assembly's version once and
 * exposes it as text.
 */
using System.Reflection;

namespace LORVODOR.FileManager.GUI.Services;

public class VersionManager
{
    private static VersionManager _instance;
    public string AssemblyVersion { get; }

    private VersionManager()
    {
        var version = Assembly.GetExecutingAssembly()?.GetName().Version;
        AssemblyVersion = version != null ? $"{version.Major}.{version.Minor}.{version.Build}" : "0.0.0";
    }

    public static VersionManager GetInstance()
    {
        return _instance ?? (_instance = new VersionManager());
    }
}
