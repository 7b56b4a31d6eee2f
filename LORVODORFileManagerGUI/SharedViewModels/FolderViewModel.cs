/*
 * Wraps a Folder entity as a tree of view models, with one child per subfolder and one
 * BlockViewModel per block, all sharing the same category and field lists. Additions to
 * SubFolders, and block additions or removals, are copied into the Folder. The second constructor
 * builds a detached folder from a name and blocks, with no Model, path or subfolders. Excluded
 * folders show no blocks, and recursive helpers gather, search and prune the tree.
 */
using System.Collections.ObjectModel;
using LORVODOR.FileManager.Entities;
using CommunityToolkit.Mvvm.ComponentModel;
using MvvmHelpers;
using ObservableObject = CommunityToolkit.Mvvm.ComponentModel.ObservableObject;

namespace LORVODOR.FileManager.GUI.SharedViewModels;

public class FolderViewModel : ObservableObject
{
    public FolderViewModel(Folder model, ObservableRangeCollection<FieldViewModel> categories,
        ObservableRangeCollection<FieldViewModel> subCategories1,
        ObservableRangeCollection<FieldViewModel> subCategories2, ObservableRangeCollection<FieldViewModel> customFields)
    {
        Model = model;
        FullPath = Model.FullPath;
        Name = Path.GetFileName(Model.FullPath);
        SubFolders = new ObservableRangeCollection<FolderViewModel>(Model.SubFolders.Select(f =>
            new FolderViewModel(f, categories, subCategories1, subCategories2, customFields)));
        _allBlocks = new ObservableRangeCollection<BlockViewModel>(Model.Blocks.Select(b =>
            new BlockViewModel(b, categories, subCategories1, subCategories2, customFields)));

        // The handlers are attached after the initial fill, so the entity's own items aren't
        // copied back into it a second time.
        _allBlocks.CollectionChanged += Blocks_CollectionChanged;
        SubFolders.CollectionChanged += SubFolders_CollectionChanged;
    }

    private void SubFolders_CollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        if (e.NewItems == null) return;
        foreach (FolderViewModel item in e.NewItems) Model?.SubFolders.Add(item.Model);
    }

    private readonly ObservableCollection<BlockViewModel> _allBlocks;

    public Folder? Model { get; }

    public FolderViewModel(string name, IEnumerable<BlockViewModel>? blocks)
    {
        Name = name;
        FullPath = null;
        SubFolders = [];
        _allBlocks = blocks != null ? new ObservableCollection<BlockViewModel>(blocks) : [];
    }

    private void Blocks_CollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        if (e is { NewItems: not null, Action: System.Collections.Specialized.NotifyCollectionChangedAction.Add })
        {
            foreach (BlockViewModel item in e.NewItems) Model?.Blocks.Add(item.Model);
        }
        else if (e is { OldItems: not null, Action: System.Collections.Specialized.NotifyCollectionChangedAction.Remove })
        {
            foreach (BlockViewModel item in e.OldItems) Model?.Blocks.Remove(item.Model);
        }
    }

    public bool IsExcluded
    {
        get => Model?.IsExcluded == true;
        set
        {
            if (Model == null || value == Model.IsExcluded) return;
            Model.IsExcluded = value;
            OnPropertyChanged();
            // Blocks depends on IsExcluded, so bindings re-read it, and an excluded folder then
            // shows an empty list.
            OnPropertyChanged(nameof(Blocks));
        }
    }

    public string Name { get; }
    public string? FullPath { get; }

    public ObservableCollection<FolderViewModel> SubFolders { get; }

    public ObservableCollection<BlockViewModel> Blocks => IsExcluded ? [] : _allBlocks;

    public List<FolderViewModel> GetAllSubFolders()
    {
        // Children come first, then each child's descendants: for A with children B and C, and B
        // holding D, the result is B, C, D.
        List<FolderViewModel> allSubFolders = [.. SubFolders];
        foreach (FolderViewModel subFolder in SubFolders)
        {
            allSubFolders.AddRange(subFolder.GetAllSubFolders());
        }

        return allSubFolders;
    }

    public List<BlockViewModel> GetAllBlocks()
    {
        // Reads Blocks, so an excluded folder adds none of its own blocks, yet its subfolders'
        // blocks are still gathered unless they are excluded too.
        List<BlockViewModel> allBlocks = [.. Blocks];
        foreach (FolderViewModel subFolder in SubFolders)
        {
            allBlocks.AddRange(subFolder.GetAllBlocks());
        }

        return allBlocks;
    }

    public FolderViewModel? FindParentFolder(string folderPath)
    {
        // Matches the folder whose path equals folderPath, ignoring case; a detached folder never
        // matches.
        if (FullPath == null) return null;
        if (FullPath.Equals(folderPath, StringComparison.OrdinalIgnoreCase)) return this;

        foreach (FolderViewModel subFolder in SubFolders)
        {
            FolderViewModel? result = subFolder.FindParentFolder(folderPath);
            if (result != null) return result;
        }

        return null;
    }

    public void RemoveNonExistingSubFolders()
    {
        // Walks backwards so RemoveAt doesn't shift entries still to be visited; the same index is
        // removed from the entity, which relies on both lists keeping one order.
        for (int i = SubFolders.Count - 1; i >= 0; i--)
        {
            FolderViewModel subFolder = SubFolders[i];
            if (!Directory.Exists(subFolder.FullPath))
            {
                SubFolders.RemoveAt(i);
                Model?.SubFolders.RemoveAt(i);
            }
            else
            {
                // Only folders that still exist are descended into.
                subFolder.RemoveNonExistingSubFolders();
            }
        }
    }
}
