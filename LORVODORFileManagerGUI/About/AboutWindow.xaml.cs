/*
 * Code-behind for the About window: applies the current theme before loading the XAML so controls
 * start styled, and passes itself to the view model so later theme messages re-skin it. Hyperlinks
 * open through the shell.
 */
using Syncfusion.SfSkinManager;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Navigation;
using LORVODOR.FileManager.GUI.Services;

namespace LORVODOR.FileManager.GUI.About;

/// <summary>
/// Interaction logic for AboutWindow.xaml
/// </summary>
public partial class AboutWindow
{
    public AboutWindow()
    {
        SfSkinManager.SetTheme(this, new Theme(ThemeManager.Theme));
        SfSkinManager.SetVisualStyle(this, ThemeManager.IsLight ? VisualStyles.MaterialLight : VisualStyles.MaterialDark);
        InitializeComponent();
        DataContext = new AboutViewModel(this);
    }

    private void Hyperlink_OnRequestNavigate(object sender, RequestNavigateEventArgs e)
    {
        try
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
        }
        catch (Exception ex)
        {
            // A failure to launch is only written to the console.
            Console.WriteLine(ex);
        }

        // Marks the event handled so it stops routing.
        e.Handled = true;
    }
}
