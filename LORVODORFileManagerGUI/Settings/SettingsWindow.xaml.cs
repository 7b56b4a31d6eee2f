/*
 * Applies the saved theme before InitializeComponent, then binds a SettingsViewModel built with
 * the library and this window. When a data grid loses keyboard focus to something outside it, open
 * edits are committed: an existing row through the view, and a new row by ending its cell edit and
 * committing the add-new row.
 */
using System.Windows;
using System.Windows.Input;
using LORVODOR.FileManager.GUI.Services;
using LORVODOR.FileManager.GUI.SharedViewModels;
using Syncfusion.SfSkinManager;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.UI.Xaml.Grid.Helpers;

namespace LORVODOR.FileManager.GUI.Settings;

/// <summary>
/// Interaction logic for SettingsWindow.xaml
/// </summary>
public partial class SettingsWindow
{
    public SettingsWindow(BlockLibraryViewModel library)
    {
        SfSkinManager.SetTheme(this, new Theme(ThemeManager.Theme));
        SfSkinManager.SetVisualStyle(this, ThemeManager.IsLight ? VisualStyles.MaterialLight : VisualStyles.MaterialDark);
        InitializeComponent();
        DataContext = new SettingsViewModel(library, this);
    }

    private void UIElement_OnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
        if (sender is not SfDataGrid grid) return;
        // Focus that moves between cells inside the grid leaves edits open.
        if (grid.IsKeyboardFocusWithin) return;

        if (grid.View?.CurrentEditItem != null && !grid.View.IsAddingNew)
        {
            grid.View?.CommitEdit();
        }

        if (grid.View is not { IsAddingNew: true }) return;

        if (grid.SelectionController.CurrentCellManager.CurrentCell.IsEditing)
            grid.SelectionController.CurrentCellManager.EndEdit();

        grid.GetAddNewRowController().CommitAddNew();
    }
}
