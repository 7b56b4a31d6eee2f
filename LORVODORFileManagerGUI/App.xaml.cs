/*
 * Hooks process-wide unhandled exceptions at startup so that, when the runtime is about to
 * terminate, the user is asked whether to save and a save message is broadcast.
 */
using System;
using System.Windows;
using LORVODOR.FileManager.GUI.Messages;
using CommunityToolkit.Mvvm.Messaging;

namespace LORVODOR.FileManager.GUI;

public partial class App
{
    public App()
    {
        AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
        Syncfusion.Licensing.SyncfusionLicenseProvider.RegisterLicense(
                                                                       "<SYNCFUSION_LICENSE_KEY>");
    }

    private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
        // Non-terminating exceptions are ignored, so only a fatal one prompts the user.
        if (!e.IsTerminating) return;
        // On Yes, a SaveLibraryMessage carrying an empty string goes out through the default
        // weak-reference messenger, so any registered recipient handles the save.
        if (MessageBox.Show($"{e.ExceptionObject}.\nDo you want to save your changes before terminating?", "Fatal Error", MessageBoxButton.YesNo,
                       MessageBoxImage.Error) == MessageBoxResult.Yes)
            WeakReferenceMessenger.Default.Send(new SaveLibraryMessage(string.Empty));
    }
}
