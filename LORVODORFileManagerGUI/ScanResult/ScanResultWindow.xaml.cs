using System.Collections.Generic;
using System.Windows;
using LORVODOR.FileManager.GUI.Services;
using LORVODOR.FileManager.GUI.SharedViewModels;
using Syncfusion.SfSkinManager;

namespace LORVODOR.FileManager.GUI.ScanResult;

/// <summary>
/// Interaction logic for ScanResultWindow.xaml
/// </summary>
public partial class ScanResultWindow
{
    public ScanResultWindow(List<BlockViewModel> addedFiles, List<BlockViewModel> deletedFiles)
    {
        // The theme is applied before InitializeComponent so the window opens in the current light
        // or dark style.
        SfSkinManager.SetTheme(this, new Theme(ThemeManager.Theme));
        SfSkinManager.SetVisualStyle(this,
            ThemeManager.IsLight ? VisualStyles.MaterialLight : VisualStyles.MaterialDark);
        InitializeComponent();
        // Both lists go to the view model, which gets the window too, so that it can close it.
        DataContext = new ScanResultViewModel(addedFiles, deletedFiles, this);
    }
}
