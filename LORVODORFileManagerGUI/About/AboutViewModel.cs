/*
 * Supplies the About window's bindings: the assembly version (empty when unknown), vendor name and
 * two links, plus commands that open those links. The constructor subscribes to theme-change
 * messages sent on token 0 and re-skins the given control with the theme name each message
 * carries.
 */
using LORVODOR.FileManager.GUI.Messages;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Syncfusion.SfSkinManager;
using System;
using System.Diagnostics;
using System.Windows;
using LORVODOR.FileManager.GUI.Services;

namespace LORVODOR.FileManager.GUI.About;

public partial class AboutViewModel : ObservableRecipient
{
    public string Version => VersionManager.GetInstance().AssemblyVersion ?? "";
    [ObservableProperty] private string _createdBy = "Example Vendor LLC";
    [ObservableProperty] private string _website = "https://vendor.example/";
    [ObservableProperty] private string _linkedIn = "https://www.linkedin.com/company/example-vendor/";


    public AboutViewModel(DependencyObject control)
    {
        // Only messages sent with token 0 reach this handler, and the control passed in, not this
        // view model, is the element that gets re-themed.
        Messenger?.Register<AboutViewModel, ThemeChangedMessage, int>(this, 0, (r, m) =>
        {
            SfSkinManager.SetTheme(control, new Theme(m.Value));
        });
    }

    [RelayCommand]
    private void OpenCompanyWebsite()
    {
        // UseShellExecute lets the OS open the URL in its default handler.
        Process.Start(new ProcessStartInfo(Website) { UseShellExecute = true });
    }

    [RelayCommand]
    private void OpenCompanyLinkedIn()
    {
        Process.Start(new ProcessStartInfo(LinkedIn) { UseShellExecute = true });
    }
}
