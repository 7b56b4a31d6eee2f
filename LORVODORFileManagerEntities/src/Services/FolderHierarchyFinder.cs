/*
 * Finds which of several root folders contains a target path and lists every folder from that root
 * down to the target as full paths. When more than one root contains it, the root leaving the
 * shortest relative path wins. A null or blank target, or one under no root, gives an empty list.
 */
namespace LORVODOR.FileManager.Entities.Services
{
    public class FolderHierarchyFinder
    {
        public List<string> FindHierarchy(IEnumerable<string> referenceFolders, string targetFolderPath)
        {
            var hierarchy = new List<string>();
            var relativePaths = new Dictionary<string, string>();

            if (string.IsNullOrWhiteSpace(targetFolderPath)) return hierarchy;

            foreach (var referenceFolder in referenceFolders)
            {
                var relativePath = GetRelativePath(referenceFolder, targetFolderPath);
                if (relativePath != null)
                {
                    // If the same root appears twice and contains the target, Add throws on the
                    // duplicate key.
                    relativePaths.Add(referenceFolder, relativePath);
                }
            }

            // Roots C:\A and C:\A\B with target C:\A\B\C give "B\C" and "C", so C:\A\B wins; with
            // no match the default pair has a null Value.
            var shortestRelativePath = relativePaths.OrderBy(kv => kv.Value.Length).FirstOrDefault().Value;

            if (shortestRelativePath != null)
            {
                var referenceFolder = relativePaths.First(kv => kv.Value == shortestRelativePath).Key;
                hierarchy.AddRange(GetFoldersFromRelativePath(referenceFolder, shortestRelativePath));
            }
            
            return hierarchy;
        }

        private string GetRelativePath(string referenceFolder, string targetFolderPath)
        {
            // The added separator makes C:\Data reject C:\Data2\x; a target equal to the root
            // matches with an empty relative path, yielding just the root.
            if ((targetFolderPath + Path.DirectorySeparatorChar).StartsWith(referenceFolder + Path.DirectorySeparatorChar))
            {
                return targetFolderPath.Substring(referenceFolder.Length).TrimStart(Path.DirectorySeparatorChar);
            }

            return null;
        }

        private IEnumerable<string> GetFoldersFromRelativePath(string referenceFolder, string relativePath)
        {
            var folders = new List<string>();
            var parts = relativePath.Split(Path.DirectorySeparatorChar);

            var currentPath = referenceFolder;
            foreach (var part in parts)
            {
                // For root C:\A and "B\C" this yields C:\A\B, then C:\A\B\C.
                currentPath = Path.Combine(currentPath, part);
                folders.Add(currentPath);
            }

            return folders;
        }
    }
}
