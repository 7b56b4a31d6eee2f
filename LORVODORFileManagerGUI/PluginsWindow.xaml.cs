/*
 * Window that styles itself from the shared theme settings and binds a plugins view model before
 * its XAML content is built.
 */
using System.Windows;
using System.Windows.Controls;
using LORVODOR.FileManager.GUI.Services;
using LORVODOR.FileManager.GUI.Shared.Plugins;
using Syncfusion.SfSkinManager;

namespace LORVODOR.FileManager.GUI;
/// <summary>
/// Interaction logic for PluginsWindow.xaml
/// </summary>
public partial class PluginsWindow : Window
{
    public PluginsWindow()
    {
        SfSkinManager.SetTheme(this, new Theme(ThemeManager.Theme));
        SfSkinManager.SetVisualStyle(this, ThemeManager.IsLight ? Syncfusion.SfSkinManager.VisualStyles.FluentLight : Syncfusion.SfSkinManager.VisualStyles.FluentDark);
        // The view model receives this window, and DataContext is set before InitializeComponent,
        // so bindings find it when the elements are created.
        DataContext = new PluginsViewModel(this);
        InitializeComponent();
    }
}
