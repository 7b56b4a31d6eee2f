using System.Collections.ObjectModel;
using System.Collections.Specialized;
using LORVODOR.FileManager.Entities;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MvvmHelpers;
using ObservableObject = CommunityToolkit.Mvvm.ComponentModel.ObservableObject;
using Syncfusion.Windows.Shared;

namespace LORVODOR.FileManager.GUI.SharedViewModels;

/// <summary>
/// Wraps a Block for display and editing. The field lists are the library's own, offered as choices.
/// </summary>
public partial class BlockViewModel : ObservableObject
{
    public BlockViewModel(Block model, ObservableRangeCollection<FieldViewModel> categories,
        ObservableRangeCollection<FieldViewModel> subCategories1,
        ObservableRangeCollection<FieldViewModel> subCategories2, ObservableRangeCollection<FieldViewModel> customFields)
    {
        Model = model;
        Categories = categories;
        SubCategories1 = subCategories1;
        SubCategories2 = subCategories2;
        LibraryCustomFields = customFields;
        // An entry whose field the library no longer lists keeps its own tag.
        CustomFields = new ObservableCollection<CustomFieldViewModel>(Model.CustomFields.Select(c =>
            new CustomFieldViewModel(c, customFields.FirstOrDefault(f => f.Name == c.Tag?.Name) ?? new FieldViewModel(c.Tag))));
        CustomFields.CollectionChanged += CustomFields_CollectionChanged;
    }

    public Block Model { get; }
    public string FullPath => Model.FullPath;
    public string Label => Model.Label;
    public DateTime? LastModifiedDate => Model.LastModifiedDate;

    /// <summary>
    /// Bound to the block's tile. It raises no change, so maximizing a tile leaves the library saved.
    /// </summary>
    public TileViewItemState State { get; set; }

    public ObservableRangeCollection<FieldViewModel> Categories { get; }
    public ObservableRangeCollection<FieldViewModel> SubCategories1 { get; }
    public ObservableRangeCollection<FieldViewModel> SubCategories2 { get; }
    public ObservableRangeCollection<FieldViewModel> LibraryCustomFields { get; }

    public ObservableCollection<CustomFieldViewModel> CustomFields { get; }

    /// <summary>
    /// A new choice gets a Field of this block's own, so the library's list and other blocks keep their
    /// names.
    /// </summary>
    public string? Category
    {
        get => Model.Category?.Name;
        set => SetProperty(Category, value, Model, (model, name) => model.Category = new Field(name));
    }

    public string? SubCategory1
    {
        get => Model.SubCategory1?.Name;
        set => SetProperty(SubCategory1, value, Model, (model, name) => model.SubCategory1 = new Field(name));
    }

    public string? SubCategory2
    {
        get => Model.SubCategory2?.Name;
        set => SetProperty(SubCategory2, value, Model, (model, name) => model.SubCategory2 = new Field(name));
    }

    /// <summary>
    /// Gives the block a value for a library field that it has none for yet.
    /// </summary>
    [RelayCommand]
    private void AddCustomField(FieldViewModel? field)
    {
        if (field == null || CustomFields.Any(c => c.Tag == field)) return;
        CustomFields.Add(new CustomFieldViewModel(new CustomField(field.Model, string.Empty), field));
    }

    private void CustomFields_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        if (e is { NewItems: not null, Action: NotifyCollectionChangedAction.Add })
        {
            foreach (CustomFieldViewModel item in e.NewItems) Model.CustomFields.Add(item.Model);
        }
        else if (e is { OldItems: not null, Action: NotifyCollectionChangedAction.Remove })
        {
            foreach (CustomFieldViewModel item in e.OldItems) Model.CustomFields.Remove(item.Model);
        }
    }
}
