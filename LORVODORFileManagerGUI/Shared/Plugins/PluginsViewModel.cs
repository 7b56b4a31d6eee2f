using System.Windows;
using LORVODOR.FileManager.GUI.Shared.BlockBrowser;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace LORVODOR.FileManager.GUI.Shared.Plugins;

/// <summary>
/// The CAD plug-in's state: whether this window runs inside the CAD host, and whether the plug-in
/// bundle is installed.
/// </summary>
public partial class PluginsViewModel : ObservableObject
{
    private readonly Window _parentWindow;

    public PluginsViewModel(Window parentWindow)
    {
        _parentWindow = parentWindow;
    }

    public string BundleFolder { get; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
        @"Autodesk\ApplicationPlugins\LORVODORPlugins.bundle");

    public bool IsInstalled => Directory.Exists(BundleFolder);

    public bool IsAutoCADPlugin => Active.IsAutoCADPlugin;

    [RelayCommand]
    private void Close()
    {
        _parentWindow.Close();
    }
}
