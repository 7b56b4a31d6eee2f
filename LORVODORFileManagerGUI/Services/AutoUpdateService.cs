/*
 * Starts updater.exe from the folder above this assembly's folder, or from a fixed bundle folder
 * under common application data when running as a plugin. With checkOnly set, it waits up to five
 * seconds and returns true for a nonzero exit code; otherwise it returns false without waiting.
 */
using System.Reflection;
using LORVODOR.FileManager.GUI.Shared;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;

namespace LORVODOR.FileManager.GUI.Services;

public static class AutoUpdateService
{
    public static bool RunUpdater(bool checkOnly, bool showErrors = false)
    {
        try
        {
            // For an assembly in C:\App\bin, this gives C:\App.
            var executablePath = Directory.GetParent(Assembly.GetExecutingAssembly().Location)?.Parent?.FullName;

            if (Shared.BlockBrowser.Active.IsAutoCADPlugin)
            {
                executablePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                    @"Autodesk\ApplicationPlugins\LORVODORPlugins.bundle");
            }

            using var process = new Process();
            process.StartInfo.FileName = executablePath + "\\updater.exe";
            process.StartInfo.Arguments = checkOnly ? "/justcheck" : "/checknow";
            process.Start();

            if (checkOnly)
            {
                process.WaitForExit(5000);
                return process.ExitCode != 0;
            }
        }
        catch (Exception ex)
        {
            // Any failure, including a missing updater, ends in false; the message is shown only
            // when asked for.
            if (showErrors)
            {
                MessageBox.Show(
                    "Couldn't check for the latest updates. may be the application isn't installed correctly. Please install its latest version then try again.\n" +
                    ex.Message, "Check For Updates Failed", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        return false;
    }
}
