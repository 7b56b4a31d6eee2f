/*
 * Backs a settings dialog. When built, it reads cached license data and, if a key is present,
 * shows it masked with its expiry. It also listens for theme-change messages that reapply the skin
 * and visual style to the owning window. Save and Cancel close that window.
 */
using LORVODOR.FileManager.BL.Services;
using LORVODOR.FileManager.GUI.Messages;
using LORVODOR.FileManager.GUI.Services;
using LORVODOR.FileManager.GUI.SharedViewModels;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Syncfusion.SfSkinManager;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace LORVODOR.FileManager.GUI.Settings;

public partial class SettingsViewModel : ObservableRecipient
{
    private readonly Window _parentWindow;
    [ObservableProperty]
    private BlockLibraryViewModel _library;
    [ObservableProperty]
    private string _licenseStatus;
    [ObservableProperty]
    private string _licenseNumber;
    [ObservableProperty]
    private string _licenseExpiry;

    /// <summary>
    /// The light theme name maps to "Light"; any other theme maps to "Dark".
    /// </summary>
    private string _selectedTheme = ThemeManager.Theme == ThemeManager.LightThemeName ? "Light" : "Dark";

    public SettingsViewModel(BlockLibraryViewModel library, Window parentWindow)
    {
        _library = library;
        _parentWindow = parentWindow;

        var licenseService = new LicenseService();
        licenseService.GetLicenseData(out var cacheObject);
        // All three license fields stay null unless the cached key has non-whitespace text.
        if (!string.IsNullOrWhiteSpace(cacheObject?.Key))
        {
            _licenseStatus = "Active";
            var key = cacheObject?.Key;
            if (key != null)
            {
                // Dashes and the last five characters are kept and the rest become '*'; for
                // example, ABCD-EFGH-IJKL becomes ****-****-IJKL.
                _licenseNumber = string.Concat(key.Select((c, index) => c == '-' || index >= key.Length - 5 ? c : '*'));
            }
            _licenseExpiry = $"{cacheObject?.MainExpiry:g}";
        }

        // The handler ignores the message content and reads ThemeManager when the message arrives.
        Messenger?.Register<SettingsViewModel, ThemeChangedMessage, int>(this, 0, (r, m) =>
        {
            SfSkinManager.SetTheme(_parentWindow, new Theme(ThemeManager.Theme));
            SfSkinManager.SetVisualStyle(_parentWindow, ThemeManager.IsLight ? VisualStyles.MaterialLight : VisualStyles.MaterialDark);
        });
    }

    public List<string> Themes => ["Light", "Dark"];

    public string SelectedTheme
    {
        get => _selectedTheme;
        set
        {
            // Notifies only on a real change and does not apply the theme itself.
            if (value == _selectedTheme) return;
            _selectedTheme = value;
            OnPropertyChanged("SelectedTheme");
        }
    }

    #region Commands
    [RelayCommand]
    private void Save()
    {
        // Save persists nothing here; it only closes with true.
        _parentWindow.DialogResult = true;
        _parentWindow.Close();
    }
    [RelayCommand]
    private void Cancel()
    {
        _parentWindow.DialogResult = false;
        _parentWindow.Close();
    }
    #endregion
}
