/*
 * Builds the license dialog: applies the current theme and light or dark Material style before
 * loading the XAML. It then binds a view model that receives this window and the status text to
 * display.
 */
using LORVODOR.FileManager.GUI.Messages;
using CommunityToolkit.Mvvm.Messaging;
using Syncfusion.SfSkinManager;
using System.Windows;
using LORVODOR.FileManager.GUI.Services;

namespace LORVODOR.FileManager.GUI.License;

public partial class LicenseWindow
{
    public LicenseWindow(string status)
    {
        SfSkinManager.SetTheme(this, new Theme(ThemeManager.Theme));
        SfSkinManager.SetVisualStyle(this, ThemeManager.IsLight ? VisualStyles.MaterialLight : VisualStyles.MaterialDark);
        InitializeComponent();
        DataContext = new LicenseViewModel(this, status);
    }
}
