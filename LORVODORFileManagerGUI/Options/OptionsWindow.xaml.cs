/*
 * Code-behind for the options window. The constructor applies the current skin theme and visual
 * style before the XAML content is built. It then binds a FieldsViewModel that holds this window,
 * so the view model's Ok command can close it. When the window loads, its native style is
 * rewritten to drop the system menu, which removes the title-bar icon and close button.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using LORVODOR.FileManager.GUI.Services;
using LORVODOR.FileManager.GUI.SharedViewModels;
using Syncfusion.SfSkinManager;

namespace LORVODOR.FileManager.GUI.Options;

/// <summary>
/// Interaction logic for OptionsWindow.xaml
/// </summary>
public partial class OptionsWindow : Window
{
    public OptionsWindow(BlockLibraryViewModel library)
    {
        SfSkinManager.SetTheme(this, new Theme(ThemeManager.Theme));
        SfSkinManager.SetVisualStyle(this, ThemeManager.IsLight ? VisualStyles.FluentLight : VisualStyles.FluentDark);
        InitializeComponent();
        DataContext = new FieldsViewModel(library, this);
    }
    
    [DllImport("user32.dll", SetLastError = true)]
    private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

    [DllImport("user32.dll")]
    private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

    private void OptionsWindow_OnLoaded(object sender, RoutedEventArgs e)
    {
        var hWnd = new WindowInteropHelper(this).Handle;

        var currentStyle = GetWindowLong(hWnd, GWL_STYLE);
        // Only the WS_SYSMENU bit is cleared. All other style bits are written back unchanged.
        SetWindowLong(hWnd, GWL_STYLE, currentStyle & ~WS_SYSMENU);
    }
    
    private const int GWL_STYLE = -16;
    private const int WS_SYSMENU = 0x00080000;
}
