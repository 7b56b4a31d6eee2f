/*
 * Checks that edits made through the view models reach the library entities, mark the library
 * unsaved and survive a save and reopen. Scan wraps a dwg-only scanned library. SaveAndReopen
 * builds a fresh view model from the saved file, so assertions see only what was written to disk.
 * Rescan reports which files appeared or vanished, and ApplyScanResult then applies that result to
 * both the view tree and the model tree. FolderViewModelTests check a single folder view model
 * against its Folder.
 */
using LORVODOR.FileManager.Entities;
using LORVODOR.FileManager.Entities.Services;
using LORVODOR.FileManager.GUI.SharedViewModels;

namespace LORVODOR.FileManager.Tests;

public class BlockLibraryViewModelTests
{
    private static BlockLibraryViewModel Scan(TempFolder folder)
    {
        var library = new FilesLibrary(folder.Root) { Extensions = [new FileExtension("dwg")] };
        library.ReloadFolders();
        return new BlockLibraryViewModel(library);
    }

    private static BlockLibraryViewModel SaveAndReopen(BlockLibraryViewModel library, TempFolder folder)
    {
        var path = Path.Combine(folder.Root, "library.json");
        library.Serialize(path);
        // Serializing must clear the unsaved state before the file is read back.
        Assert.True(library.IsSaved());
        return new BlockLibraryViewModel(SerializationService.DeserializeProject(path));
    }

    [Fact]
    public void FieldLists_MirrorIntoTheModel_AndMarkTheLibraryUnsaved()
    {
        using var folder = new TempFolder();
        var library = Scan(folder);
        var steel = new FieldViewModel(new Field("steel"));

        library.Categories.Add(steel);
        // Adding a FieldViewModel puts its own Model instance, not a copy, into the model's
        // Categories, and removing it takes that instance out again.
        Assert.Same(steel.Model, library.Model.Categories.Single());
        Assert.False(library.IsSaved());
        library.Categories.Remove(steel);
        Assert.Empty(library.Model.Categories);

        library.CustomFields.Add(new FieldViewModel(new Field("Finish")));
        // Custom field names show up as suggestions with a trailing semicolon, the field-name
        // prefix that Search accepts as "Field;text".
        Assert.Contains("Finish;", library.SearchSuggestions);
    }

    [Fact]
    public void EditedBlock_IsSavedAndReopened()
    {
        using var folder = new TempFolder();
        folder.File("a.dwg");
        var library = Scan(folder);
        var finish = new FieldViewModel(new Field("Finish"));
        library.CustomFields.Add(finish);
        var block = library.Blocks.Single();

        // Category is set as a plain string on the block view model; AddCustomFieldCommand then
        // attaches the Finish field, whose value is set next.
        block.Category = "steel";
        block.AddCustomFieldCommand.Execute(finish);
        block.CustomFields.Single().Value = "matt";
        var reopened = SaveAndReopen(library, folder).Blocks.Single();

        Assert.Equal("steel", reopened.Category);
        Assert.Equal(("Finish", "matt"), (reopened.CustomFields.Single().Tag.Name, reopened.CustomFields.Single().Value));
    }

    [Fact]
    public void BlockInAFolderAfterAnExcludedOne_KeepsItsOwnCategory()
    {
        using var folder = new TempFolder();
        folder.File("a.dwg");
        var kept = folder.File(Path.Combine("B", "b.dwg"));
        var library = Scan(folder);
        // The root folder is excluded, while the block in its subfolder B still gets a category.
        library.Folders.Single().IsExcluded = true;
        library.Folders.Single().SubFolders.Single().Blocks.Single().Category = "steel";

        var reopened = SaveAndReopen(library, folder);

        // After reopening, the block under B keeps "steel", and the root's block has a category
        // object whose Name is null.
        Assert.Equal(["steel"], reopened.Model.Blocks.Where(b => b.FullPath == kept).Select(b => b.Category.Name));
        Assert.Equal([null], reopened.Model.Blocks.Where(b => b.FullPath != kept).Select(b => b.Category.Name));
    }

    [Fact]
    public void ChangingOneBlocksCategory_LeavesTheSharedFieldAlone()
    {
        using var folder = new TempFolder();
        folder.File("a.dwg");
        folder.File("b.dwg");
        var library = Scan(folder);
        var steel = new Field("steel");
        library.Model.Categories.Add(steel);
        library.Model.Blocks.ForEach(b => b.Category = steel);
        // The view model is rebuilt from the model so that it starts from two blocks sharing one
        // steel Field instance.
        library = new BlockLibraryViewModel(library.Model);

        // Setting one block's category to "wood" must not rename the shared Field.
        library.Blocks[0].Category = "wood";
        library.Serialize(Path.Combine(folder.Root, "library.json"));

        // The second block keeps "steel", and the view model's category list still holds just the
        // one steel entry.
        Assert.Equal(["wood", "steel"], library.Model.Blocks.Select(b => b.Category.Name));
        Assert.Equal("steel", library.Categories.Single().Name);
    }

    [Fact]
    public void Rescan_GivesNewFilesAsViewModels_AndTheDeletedOnesOfTheTree()
    {
        using var folder = new TempFolder();
        var removed = folder.File("removed.dwg");
        var library = Scan(folder);
        File.Delete(removed);
        var added = folder.File(Path.Combine("A", "added.dwg"));

        // Rescan only reports changes: the added file comes back as a new view model.
        var (newBlocks, deletedBlocks) = library.Rescan();

        Assert.Equal([added], newBlocks.Select(b => b.FullPath));
        // The deleted block is the same instance that is still in library.Blocks.
        Assert.Same(library.Blocks.Single(), deletedBlocks.Single());
    }

    [Fact]
    public void ApplyScanResult_MovesBlocksAndFoldersLikeTheDisk()
    {
        using var folder = new TempFolder();
        var removed = folder.File(Path.Combine("Old", "removed.dwg"));
        var library = Scan(folder);
        // The whole Old folder is deleted and a new A/B tree is created, so both folders and
        // blocks must move.
        Directory.Delete(Path.GetDirectoryName(removed)!, true);
        var added = folder.File(Path.Combine("A", "B", "added.dwg"));

        var (newBlocks, deletedBlocks) = library.Rescan();
        // Applying the scan drops Old, creates A and A/B in both the view and the model, places
        // the new block in A/B and flags the library as unsaved.
        library.ApplyScanResult(newBlocks, deletedBlocks);

        var root = library.Folders.Single();
        Assert.Equal(["A"], root.SubFolders.Select(f => f.Name));
        Assert.Same(newBlocks.Single(), library.FindBlockFolder(added)!.Blocks.Single());
        Assert.Equal([added], library.Model.Blocks.Select(b => b.FullPath));
        Assert.Equal(Path.Combine(folder.Root, "A", "B"), library.Model.Folders.Single().SubFolders.Single().SubFolders.Single().FullPath);
        Assert.True(library.HasUnsavedChanges);
        // The flag is cleared and the added block is then edited; the flag comes back on, so the
        // blocks added by the scan are tied into change tracking.
        library.HasUnsavedChanges = false;
        newBlocks.Single().Category = "steel";
        Assert.True(library.HasUnsavedChanges);
    }

    [Fact]
    public void FindBlockFolder_GivesTheFolderHoldingTheFile()
    {
        using var folder = new TempFolder();
        var nested = folder.File(Path.Combine("A", "B", "b.dwg"));
        var library = Scan(folder);

        // The found folder's FullPath is the file's own directory, and a path outside the library
        // gives null.
        Assert.Equal(Path.GetDirectoryName(nested), library.FindBlockFolder(nested)?.FullPath);
        Assert.Null(library.FindBlockFolder(Path.Combine(Path.GetTempPath(), "elsewhere", "x.dwg")));
    }

    [Fact]
    public void Search_MatchesTheNamedFieldOrTheLabel_IgnoringCase()
    {
        using var folder = new TempFolder();
        folder.File("Beam.dwg");
        folder.File("column.dwg");
        var library = Scan(folder);
        var finish = new FieldViewModel(new Field("Finish"));
        library.CustomFields.Add(finish);
        var beam = library.Blocks.Single(b => b.Label == "Beam");
        beam.Category = "Steel";
        beam.SubCategory2 = "Hot rolled";
        beam.AddCustomFieldCommand.Execute(finish);
        beam.CustomFields.Single().Value = "Galvanised";

        // "Field;text" matches a case-insensitive substring of that field: "steel" in Steel,
        // "ROLL" in Hot rolled and "galv" in Galvanised. Bare text matches the label, as "bea"
        // matches Beam. Each query must return only the beam.
        foreach (var text in new[] { "Category;steel", "SubCategory2;ROLL", "Finish;galv", "bea" })
            Assert.Same(beam, library.Search(text).Single());
        Assert.Empty(library.Search("Category;wood"));
        // SubCategory1 was never set, so "steel" there finds nothing even though the category is
        // Steel.
        Assert.Empty(library.Search("SubCategory1;steel"));
    }
}

public class FolderViewModelTests
{
    [Fact]
    public void BlocksAddedAndRemoved_ReachTheFolder_AndExcludingHidesThem()
    {
        var folder = new Folder(Path.GetTempPath());
        // The empty collections fill the remaining constructor arguments, so the folder has no
        // fields to draw on.
        var model = new FolderViewModel(folder, [], [], [], []);
        var block = new BlockViewModel(new Block { FullPath = "a.dwg" }, [], [], [], []);

        model.Blocks.Add(block);
        Assert.Same(block.Model, folder.Blocks.Single());
        // Excluding the folder empties the view's Blocks and sets IsExcluded on the model folder.
        model.IsExcluded = true;
        Assert.Empty(model.Blocks);
        Assert.True(folder.IsExcluded);
        model.IsExcluded = false;
        // Once the folder is included again, removing the block from the view also removes it from
        // the model folder.
        model.Blocks.Remove(block);
        Assert.Empty(folder.Blocks);
    }

    [Fact]
    public void RemoveNonExistingSubFolders_DropsAVanishedFolderFromViewAndModel()
    {
        using var temp = new TempFolder();
        temp.File(Path.Combine("Kept", "a.dwg"));
        temp.File(Path.Combine("Gone", "b.dwg"));
        // No extension list is given; AllowAllExtensions alone keeps both files.
        var library = new FilesLibrary(temp.Root) { AllowAllExtensions = true };
        library.ReloadFolders();
        var root = new FolderViewModel(library.Folders.Single(), [], [], [], []);
        Directory.Delete(Path.Combine(temp.Root, "Gone"), true);

        // Gone was deleted after the view was built; the call must drop it from the view's
        // SubFolders and from the model's SubFolders.
        root.RemoveNonExistingSubFolders();

        Assert.Equal(["Kept"], root.SubFolders.Select(f => f.Name));
        Assert.Equal([Path.Combine(temp.Root, "Kept")], library.Folders.Single().SubFolders.Select(f => f.FullPath));
    }
}
