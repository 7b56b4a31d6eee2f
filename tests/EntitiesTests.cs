/*
 * Checks the file library model against real files in a throwaway temp folder: scanning by
 * extension, saving and reopening as JSON, diffing against the disk, and finding folder chains.
 * Four of the five tests build their library through Scan, which sets the extension list and calls
 * ReloadFolders before any assertion, because Folders and Blocks are filled only by that call.
 * Each test owns its TempFolder through using, so the tree is deleted when the test ends.
 */
using LORVODOR.FileManager.Entities;
using LORVODOR.FileManager.Entities.Services;

namespace LORVODOR.FileManager.Tests;

public class EntitiesTests
{
    /// <summary>
    /// allowAll defaults to false, so only dwg and pdf files count; passing true keeps files of any
    /// extension.
    /// </summary>
    private static FilesLibrary Scan(TempFolder folder, bool allowAll = false)
    {
        var library = new FilesLibrary(folder.Root)
            { Extensions = [new FileExtension("dwg"), new FileExtension("pdf")], AllowAllExtensions = allowAll };
        library.ReloadFolders();
        return library;
    }

    [Fact]
    public void ReloadFolders_KeepsListedExtensionsIgnoringCase_WithEachFolderRelativePath()
    {
        using var folder = new TempFolder();
        folder.File("a.DWG");
        folder.File("notes.txt");
        var nested = folder.File(Path.Combine("A", "B", "b.pdf"));

        var library = Scan(folder);

        // Only a.DWG sits directly in the root: the uppercase extension still matches "dwg",
        // notes.txt is dropped, and the label is the file name without its extension.
        Assert.Equal(["a"], library.Folders.Single().Blocks.Select(b => b.Label));
        var block = library.Blocks.Single(b => b.FullPath == nested);
        // RelativePath is the block's folder relative to the root and excludes the file name.
        Assert.Equal(Path.Combine("A", "B"), block.RelativePath);
        Assert.Equal(2, library.Blocks.Count);
        // A second reload must replace the tree rather than append to it, so the counts stay at
        // one root folder and two blocks.
        library.ReloadFolders();
        Assert.Single(library.Folders);
        Assert.Equal(2, library.Blocks.Count);
    }

    [Fact]
    public void ReloadFolders_WithAllowAllExtensions_KeepsEveryFile()
    {
        using var folder = new TempFolder();
        folder.File("a.dwg");
        folder.File("notes.txt");

        // With AllowAllExtensions the txt file counts too, giving 2 blocks instead of 1.
        Assert.Equal(2, Scan(folder, allowAll: true).Blocks.Count);
    }

    [Fact]
    public void SavedLibrary_ReopensTheSame()
    {
        using var folder = new TempFolder();
        folder.File(Path.Combine("A", "a.dwg"));
        var library = Scan(folder);
        var category = new Field("steel");
        library.Categories.Add(category);
        library.CustomFields.Add(new Field("Finish"));
        library.Blocks[0].Category = category;
        library.Blocks[0].CustomFields.Add(new CustomField(library.CustomFields[0], "matt"));
        var path = Path.Combine(folder.Root, "library.json");

        library.Serialize(path);
        var reopened = SerializationService.DeserializeProject(path);

        // Comparing the whole library through JSON checks the full round trip, including the
        // block's references to the library-level category and custom field.
        Assert.True(PropertyComparer.ArePropertiesEqualUsingJson(library, reopened));
        Assert.Equal("matt", reopened.Blocks[0].CustomFields[0].Value);
        var reopenedBlock = reopened.Blocks[0];
        Assert.True(PropertyComparer.ArePropertiesEqual(library.Blocks[0], reopenedBlock));
        reopenedBlock.CustomFields[0].Value = "gloss";
        // Changing one custom field value must make the block comparison fail, so the comparer
        // really looks at custom field values.
        Assert.False(PropertyComparer.ArePropertiesEqual(library.Blocks[0], reopenedBlock));
    }

    [Fact]
    public void CompareWithFolder_ReportsAddedAndRemovedFiles()
    {
        using var folder = new TempFolder();
        var kept = folder.File("kept.dwg");
        var removed = folder.File("removed.dwg");
        var library = Scan(folder);
        File.Delete(removed);
        var added = folder.File(Path.Combine("A", "added.dwg"));

        // The library is now stale: one file was deleted after the scan, and another was added in
        // a new subfolder.
        var (addedBlocks, removedBlocks) = library.CompareWithFolder(folder.Root, library.Extensions);

        Assert.Equal([added], addedBlocks.Select(b => b.FullPath));
        Assert.Equal([removed], removedBlocks.Select(b => b.FullPath));
        // CompareWithFolder only reports the differences; the removed block is still in
        // library.Blocks.
        Assert.Contains(library.Blocks, b => b.FullPath == removed);
        Assert.DoesNotContain(kept, addedBlocks.Concat(removedBlocks).Select(b => b.FullPath));
    }

    [Fact]
    public void FolderHierarchyFinder_GivesFoldersBelowTheDeepestReference()
    {
        var root = Path.Combine(Path.GetTempPath(), "R");
        var a = Path.Combine(root, "A");
        var target = Path.Combine(a, "B", "C");
        var finder = new FolderHierarchyFinder();

        // The deepest reference that is an ancestor of the target is R/A; R/AB shares the text
        // prefix but is not an ancestor. The result lists the folders below R/A down to the
        // target: R/A/B, then R/A/B/C.
        Assert.Equal([Path.Combine(a, "B"), target], finder.FindHierarchy([root, a, Path.Combine(root, "AB")], target));
        // No reference is an ancestor of the target, so the result is empty.
        Assert.Empty(finder.FindHierarchy([Path.Combine(root, "X")], target));
    }
}
