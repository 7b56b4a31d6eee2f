/*
 * Drives the main block-browser window: it holds the open library, the selected folder and block,
 * the search text and the view style, and runs the ribbon's commands. Opening, creating and
 * importing a library all go through ShowLibrary, which clears the search and selects the first
 * folder. Searching swaps in a temporary results folder and remembers the folder to go back to.
 * Each change of folder, each applied rescan and each options change recalculates the tile grid's
 * rows and columns. The constructor applies the theme and subscribes to save and theme messages,
 * then stops at the licence check before it offers an update.
 */
using System.Windows;
using LORVODOR.FileManager.BL;
using LORVODOR.FileManager.BL.Services;
using LORVODOR.FileManager.Entities;
using LORVODOR.FileManager.Entities.Services;
using LORVODOR.FileManager.GUI.About;
using LORVODOR.FileManager.GUI.License;
using LORVODOR.FileManager.GUI.Messages;
using LORVODOR.FileManager.GUI.Options;
using LORVODOR.FileManager.GUI.ScanResult;
using LORVODOR.FileManager.GUI.Services;
using LORVODOR.FileManager.GUI.Settings;
using LORVODOR.FileManager.GUI.Shared.BlockBrowser;
using LORVODOR.FileManager.GUI.SharedViewModels;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Win32;
using Syncfusion.SfSkinManager;

namespace LORVODOR.FileManager.GUI.BlockBrowser;

/// <summary>
/// The main window's view model: the library shown, the folder and block selected, and the ribbon's
/// commands.
/// </summary>
public partial class BlockBrowserViewModel : ObservableRecipient
{
    /// <summary>
    /// Shared by the dialogs that open and save libraries.
    /// </summary>
    private const string LibraryFilter = "LORVODOR library (*.json)|*.json";
    private const string ExcelFilter = "Excel workbook (*.xlsx)|*.xlsx";
    /// <summary>
    /// Names the temporary folder that holds search results; OnSearchTextChanged also compares
    /// against it to tell a results folder from one the user picked.
    /// </summary>
    public const string SearchResultsName = "Search Results...";
    /// <summary>
    /// Width in device-independent units that RefreshLayout gives each tile when it counts columns.
    /// </summary>
    private const double TileWidth = 160;

    private readonly BlockBrowserWindow _window;
    /// <summary>
    /// The folder to return to when the search text is cleared; it is set only when a search starts
    /// from a folder that is not a results folder.
    /// </summary>
    private FolderViewModel? _folderBeforeSearch;

    [ObservableProperty] private BlockLibraryViewModel? _library;
    [ObservableProperty] private FolderViewModel? _selectedFolder;
    [ObservableProperty] private BlockViewModel? _selectedBlock;
    [ObservableProperty] private string? _searchText;
    /// <summary>
    /// Set only after the options window closes; until then it is null, which RefreshLayout treats
    /// as the tile view.
    /// </summary>
    private string? _viewStyle;

    public BlockBrowserViewModel(BlockBrowserWindow window)
    {
        _window = window;
        // Applies the current ThemeManager theme at once; later changes arrive through the theme
        // message.
        ApplyTheme(ThemeManager.Theme);
        // A save request from elsewhere saves without asking, but a library with no saving path
        // still opens the save dialog; with no library open it does nothing.
        Messenger.Register<BlockBrowserViewModel, SaveLibraryMessage>(this, (r, _) => r.SaveProject(false));
        // Token 0 ties this handler to messages sent with that token, as ShowSettings sends them;
        // a theme message sent with another token or with none does not reach it.
        Messenger.Register<BlockBrowserViewModel, ThemeChangedMessage, int>(this, 0, (r, m) => r.ApplyTheme(m.Value));

        // Closed once shown, which ends the program, or only this window in a CAD host.
        if (!CheckLicense())
        {
            // The close is queued rather than called now, so it runs after the constructor has
            // returned; returning here skips the update check.
            window.Dispatcher.BeginInvoke(window.Close);
            return;
        }

        // The question appears only when the first call returns true, and the second call, with
        // false, runs only after Yes.
        if (AutoUpdateService.RunUpdater(true) &&
            MessageBox.Show("A new version is available. Do you want to install it now?", "Update Available",
                MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            AutoUpdateService.RunUpdater(false);
    }

    private void ApplyTheme(string theme)
    {
        SfSkinManager.SetTheme(_window, new Theme(theme));
        // Only the exact light theme name gives MaterialLight; any other name, not just the dark
        // one, gives MaterialDark.
        SfSkinManager.SetVisualStyle(_window, theme == ThemeManager.LightThemeName ? VisualStyles.MaterialLight : VisualStyles.MaterialDark);
    }

    /// <summary>
    /// An inactive licence opens the licence window; the program goes on only when it activates one.
    /// </summary>
    private static bool CheckLicense()
    {
        LicenseValidationResult result;
        try
        {
            var service = new LicenseService();
            result = service.ValidateLicenseResponse(service.GetLicenseData(out _));
        }
        catch (Exception ex)
        {
            // Any exception while reading or validating the licence becomes an Invalid result
            // whose text is the exception's message, which the licence window then shows.
            result = new LicenseValidationResult { Status = LicenseStatus.Invalid, Result = ex.Message };
        }

        // Both Invalid and MachineNotRegistered open the window; ShowDialog gives a nullable
        // result, so closing it without a true result counts as failure.
        return result.Status == LicenseStatus.Active || new LicenseWindow(result.Result).ShowDialog() == true;
    }

    /// <summary>
    /// Also runs for search results, so the grid's rows follow whichever folder's blocks are shown.
    /// </summary>
    partial void OnSelectedFolderChanged(FolderViewModel? value) => RefreshLayout();

    /// <summary>
    /// Text with a field before ';' searches that field, other text the labels. Clearing it shows the
    /// folder selected before.
    /// </summary>
    partial void OnSearchTextChanged(string? value)
    {
        // With no library open, the typed text is kept but nothing is searched.
        if (Library == null) return;
        if (string.IsNullOrEmpty(value))
        {
            // Also runs when ShowLibrary clears the text, which may restore a folder of the
            // previous library; ShowLibrary sets the folder again right after.
            SelectedFolder = _folderBeforeSearch;
            return;
        }

        // Typing "d" and then "do" while the folder Doors is selected remembers Doors on the first
        // key only; on the second key the results folder is already selected, so Doors stays the
        // folder to return to.
        if (SelectedFolder?.Name != SearchResultsName) _folderBeforeSearch = SelectedFolder;
        // Each change of text builds a new results folder, and selecting it refreshes the layout
        // through OnSelectedFolderChanged.
        SelectedFolder = new FolderViewModel(SearchResultsName, Library.Search(value));
    }

    /// <summary>
    /// Fills the tile view's width with tiles, or one column for the list view.
    /// </summary>
    public void RefreshLayout()
    {
        var tiles = _window.BlocksTileView;
        // A view 500 wide gives 500 / 160 = 3.125, truncated to 3 columns; a view narrower than
        // 160 gives 0, which is raised to 1.
        var columns = _viewStyle == "List View" ? 1 : Math.Max(1, (int)(tiles.ActualWidth / TileWidth));
        tiles.ColumnCount = columns;
        // Rounds up: 7 blocks in 3 columns give (7 + 2) / 3 = 3 rows; no folder, or an empty one,
        // still gives 1 row.
        tiles.RowCount = Math.Max(1, ((SelectedFolder?.Blocks.Count ?? 0) + columns - 1) / columns);
    }

    private void ShowLibrary(BlockLibraryViewModel library)
    {
        Library = library;
        // The search is cleared before the folder is chosen, because clearing it sets
        // SelectedFolder itself; the next line must come last for its folder to stay.
        SearchText = null;
        SelectedFolder = library.Folders.FirstOrDefault();
    }

    [RelayCommand]
    public void CreateNewProject()
    {
        // Pending changes are settled first; a cancelled question or save dialog stops the command
        // before any folder is chosen.
        if (!SaveProject()) return;
        var dialog = new OpenFolderDialog { Title = "Choose the folder to catalogue" };
        if (dialog.ShowDialog(_window) != true) return;

        var library = new BlockLibraryViewModel(new FilesLibrary(dialog.FolderName));
        library.AddDefaultValues();
        library.ReloadFolders();
        ShowLibrary(library);
    }

    [RelayCommand]
    public void OpenProject()
    {
        if (!SaveProject()) return;
        var dialog = new OpenFileDialog { Filter = LibraryFilter };
        if (dialog.ShowDialog(_window) != true) return;

        // Keeping the opened file as the saving path lets Save write back to it without a dialog.
        ShowLibrary(new BlockLibraryViewModel(SerializationService.DeserializeProject(dialog.FileName)) { SavingPath = dialog.FileName });
    }

    /// <summary>
    /// Returns whether the caller may go on: false when the user cancels the question or the path.
    /// With ask, an unchanged library is not saved and the user may decline.
    /// </summary>
    public bool SaveProject(bool ask = true)
    {
        // Reads as Library == null || (ask && IsSaved()): with ask false, the library is saved
        // even when it is unchanged.
        if (Library == null || ask && Library.IsSaved()) return true;
        if (ask)
        {
            var answer = MessageBox.Show(_window, "Do you want to save the changes to the library?", "Save Library",
                MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
            // Yes goes on to save; No returns true, so the caller goes on without saving; Cancel,
            // or closing the box, returns false.
            if (answer != MessageBoxResult.Yes) return answer == MessageBoxResult.No;
        }

        var path = Library.SavingPath;
        if (string.IsNullOrEmpty(path))
        {
            var dialog = new SaveFileDialog { Filter = LibraryFilter };
            // Cancelling the path dialog returns false, so callers such as OpenProject stop.
            if (dialog.ShowDialog(_window) != true) return false;
            path = dialog.FileName;
        }

        Library.Serialize(path);
        return true;
    }

    [RelayCommand]
    private void Save() => SaveProject(false);

    [RelayCommand]
    private void Rescan()
    {
        if (Library == null) return;
        var (newBlocks, deletedBlocks) = Library.Rescan();
        // When nothing was added or deleted, a message is shown and no result window opens.
        if (newBlocks.Count == 0 && deletedBlocks.Count == 0)
        {
            MessageBox.Show(_window, "No file was added or deleted since the last scan.", "Rescan");
            return;
        }

        // The lists are applied to the library only after the user confirms them in the scan
        // result window.
        if (new ScanResultWindow(newBlocks, deletedBlocks) { Owner = _window }.ShowDialog() != true) return;
        Library.ApplyScanResult(newBlocks, deletedBlocks);
        RefreshLayout();
    }

    [RelayCommand]
    private void ExportToExcel()
    {
        if (Library == null) return;
        var dialog = new SaveFileDialog { Filter = ExcelFilter };
        if (dialog.ShowDialog(_window) != true) return;
        try
        {
            // Any failure is reported in a warning box and is not passed on.
            new FileExportImportService().ExportBlocksToExcel(dialog.FileName, Library.Model.Blocks, Library.Model.CustomFields);
        }
        catch (Exception ex)
        {
            MessageBox.Show(_window, ex.Message, "Export Failed", MessageBoxButton.OK, MessageBoxImage.Warning);
        }
    }

    /// <summary>
    /// The view models are made anew from the imported library, which stays unsaved.
    /// </summary>
    [RelayCommand]
    private void ImportFromExcel()
    {
        if (Library == null) return;
        var dialog = new OpenFileDialog { Filter = ExcelFilter };
        if (dialog.ShowDialog(_window) != true) return;
        try
        {
            // The service is given the library's own model, and the two counts it returns are only
            // reported.
            var (updated, newFields) = new FileExportImportService().UpdateBlocksFromExcel(dialog.FileName, Library.Model);
            // ShowLibrary also clears the search and selects the first folder, so the previous
            // selection is lost.
            ShowLibrary(new BlockLibraryViewModel(Library.Model) { SavingPath = Library.SavingPath, HasUnsavedChanges = true });
            MessageBox.Show(_window, $"{updated} files updated, {newFields} custom fields added.", "Import");
        }
        catch (Exception ex)
        {
            MessageBox.Show(_window, ex.Message, "Import Failed", MessageBoxButton.OK, MessageBoxImage.Warning);
        }
    }

    [RelayCommand]
    private void ShowOptions()
    {
        if (Library == null) return;
        var window = new OptionsWindow(Library) { Owner = _window };
        window.ShowDialog();
        // The chosen view is read whether or not the dialog was accepted, and the grid is
        // recalculated with it.
        _viewStyle = ((FieldsViewModel)window.DataContext).SelectedView;
        RefreshLayout();
    }

    [RelayCommand]
    private void ShowSettings()
    {
        // Opens even when no library is open, and then passes a null Library.
        var window = new SettingsWindow(Library) { Owner = _window };
        if (window.ShowDialog() != true) return;
        // Any selected theme other than "Light" becomes the dark theme.
        ThemeManager.Theme = ((SettingsViewModel)window.DataContext).SelectedTheme == "Light"
            ? ThemeManager.LightThemeName
            : ThemeManager.DarkThemeName;
        // Sent on token 0, so it reaches this view model's own handler, which repaints this
        // window.
        Messenger.Send(new ThemeChangedMessage(ThemeManager.Theme), 0);
    }

    [RelayCommand]
    private void ShowAbout() => new AboutWindow { Owner = _window }.ShowDialog();

    [RelayCommand]
    private void ShowPlugins() => new PluginsWindow { Owner = _window }.ShowDialog();

    [RelayCommand]
    private void CheckForUpdates() => AutoUpdateService.RunUpdater(false, true);

    /// <summary>
    /// Hands the selected block's file to the CAD host that shows this window.
    /// </summary>
    public void DragSelectedBlock()
    {
        // Outside the CAD host, or with no block selected, nothing happens.
        if (!Active.IsAutoCADPlugin || SelectedBlock == null) return;
        // The path is set before the insert action is invoked; with no action set, only the path
        // is stored.
        Active.DragingFile = SelectedBlock.FullPath;
        Active.InsertBlockAction?.Invoke();
    }
}
