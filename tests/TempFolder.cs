namespace LORVODOR.FileManager.Tests;

/// <summary>
/// A folder tree under the system's temp folder, deleted on Dispose.
/// </summary>
public sealed class TempFolder : IDisposable
{
    public string Root { get; } = Directory.CreateTempSubdirectory("lorvodor-").FullName;

    public string File(string relativePath)
    {
        var path = Path.Combine(Root, relativePath);
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        System.IO.File.WriteAllText(path, relativePath);
        return path;
    }

    public void Dispose() => Directory.Delete(Root, true);
}
