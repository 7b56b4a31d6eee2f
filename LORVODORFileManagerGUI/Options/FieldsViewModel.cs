/*
 * Backs a window for editing a library's four name lists: categories, two levels of sub-categories
 * and custom fields. Each list has a text property tied to an add command, which is enabled only
 * while that text is not blank. The command rejects a name already in its list with a message box,
 * or else appends a new entry and clears the text, which disables the command again. Delete
 * commands remove a given entry from their list, and Ok closes the window passed to the
 * constructor.
 */
namespace LORVODOR.FileManager.GUI.Options;

using System;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using LORVODOR.FileManager.Entities;
using SharedViewModels;
using System.Collections.Generic;
using MvvmHelpers;
using System.Linq;
using Shared.Extensions;
using ObservableObject = CommunityToolkit.Mvvm.ComponentModel.ObservableObject;

public partial class FieldsViewModel : ObservableObject
{
    private readonly Window _parentWindow;

    [ObservableProperty] private BlockLibraryViewModel _library;
    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(AddCategoryCommand))] private string? _newCategory;
    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(AddSubCategory1Command))] private string? _newSubCategory1;
    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(AddSubCategory2Command))] private string? _newSubCategory2;
    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(AddCustomFieldCommand))] private string? _newCustomField;

    [ObservableProperty] private List<string> _viewStyles = ["Icons With Text", "List View"];
    [ObservableProperty] private string? _selectedView;

    public FieldsViewModel(BlockLibraryViewModel library, Window parentWindow)
    {
        _library = library;
        _parentWindow = parentWindow;

        // Starts on the first style, "Icons With Text". FirstOrDefault would give null only if the
        // list were empty.
        SelectedView = ViewStyles.FirstOrDefault();

        // Each list is sorted once, by ordinal comparison, so uppercase sorts before lowercase
        // ("Zeta" before "alpha"). Entries added later through Add are not re-sorted here.
        Library?.Categories.Sort((a, b) => string.Compare(a.Name, b.Name, StringComparison.Ordinal));
        Library?.SubCategories1.Sort((a, b) => string.Compare(a.Name, b.Name, StringComparison.Ordinal));
        Library?.SubCategories2.Sort((a, b) => string.Compare(a.Name, b.Name, StringComparison.Ordinal));
        Library?.CustomFields.Sort((a, b) => string.Compare(a.Name, b.Name, StringComparison.Ordinal));
    }

    /// <summary>
    /// Text made only of whitespace counts as empty, so such a name can never be added.
    /// </summary>
    private bool HasCategoryValue => !string.IsNullOrWhiteSpace(NewCategory);
    private bool HasSubCategory1Value => !string.IsNullOrWhiteSpace(NewSubCategory1);
    private bool HasSubCategory2Value => !string.IsNullOrWhiteSpace(NewSubCategory2);
    private bool HasCustomField => !string.IsNullOrWhiteSpace(NewCustomField);

    [RelayCommand(CanExecute = nameof(HasCategoryValue))]
    private void AddCategory()
    {
        // The duplicate check uses ordinal, case-sensitive equality, so "Docs" and "docs" can both
        // be added.
        if (Library.Categories.Any(f => f.Name == NewCategory))
        {
            MessageBox.Show("This category '" + NewCategory + "' already exists!", "Duplicate Category");
            return;
        }

        // The name is stored exactly as typed, untrimmed, so " A" and "A" are treated as different
        // entries.
        Library.Categories.Add(new FieldViewModel(new Field(NewCategory)));
        // Setting the text raises its change notification, which re-evaluates CanExecute and
        // disables the command until new text is typed.
        this.NewCategory = string.Empty;
    }

    [RelayCommand(CanExecute = nameof(HasSubCategory1Value))]
    private void AddSubCategory1()
    {
        if (Library.SubCategories1.Any(f => f.Name == NewSubCategory1))
        {
            MessageBox.Show("This sub-category 1 '" + NewSubCategory1 + "' already exists!", "Duplicate Sub Category 1");
            return;
        }

        Library.SubCategories1.Add(new FieldViewModel(new Field(NewSubCategory1)));
        this.NewSubCategory1 = string.Empty;
    }
    
    [RelayCommand(CanExecute = nameof(HasSubCategory2Value))]
    private void AddSubCategory2()
    {
        if (Library.SubCategories2.Any(f => f.Name == NewSubCategory2))
        {
            MessageBox.Show("This sub-category 2 '" + NewSubCategory2 + "' already exists!", "Duplicate Sub Category 2");
            return;
        }

        Library.SubCategories2.Add(new FieldViewModel(new Field(NewSubCategory2)));
        this.NewSubCategory2 = string.Empty;
    }

    [RelayCommand(CanExecute = nameof(HasCustomField))]
    private void AddCustomField()
    {
        if (Library.CustomFields.Any(f => f.Name == NewCustomField))
        {
            MessageBox.Show("This field '" + NewCustomField + "' already exists!", "Duplicate Field");
            return;
        }

        Library.CustomFields.Add(new FieldViewModel(new Field(NewCustomField)));
        this.NewCustomField = string.Empty;
    }

    [RelayCommand]
    private void DeleteCategory(FieldViewModel? category)
    {
        // The entry to delete arrives as the command parameter from the view.
        Library.Categories.Remove(category);
    }

    [RelayCommand]
    private void DeleteSubCategory1(FieldViewModel? subCategory1)
    {
        Library.SubCategories1.Remove(subCategory1);
    }

    [RelayCommand]
    private void DeleteSubCategory2(FieldViewModel? subCategory2)
    {
        Library.SubCategories2.Remove(subCategory2);
    }

    [RelayCommand]
    private void DeleteCustomField(FieldViewModel? customField)
    {
        Library.CustomFields.Remove(customField);
    }

    [RelayCommand]
    private void Ok()
    {
        // Only closes the window. Adds and deletes already changed the library directly, so there
        // is nothing to commit or roll back here.
        _parentWindow.Close();
    }
}
