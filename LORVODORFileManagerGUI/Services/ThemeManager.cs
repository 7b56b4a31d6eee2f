/*
 * Holds the theme name, seeded from the saved ThemeIndex (0 is light, any other value is dark).
 * Setting Theme saves the index at once, and any name other than the light one is saved as 1.
 */
using LORVODOR.FileManager.GUI.Shared;

namespace LORVODOR.FileManager.GUI.Services;

public static class ThemeManager
{
    public const string LightThemeName = "MaterialLight";
    public const string DarkThemeName = "MaterialDark";

    private static string _theme = Shared.Properties.Settings.Default.ThemeIndex == 0 ? LightThemeName : DarkThemeName;
    public static string Theme
    {
        get => _theme;
        set
        {
            _theme = value;
            Shared.Properties.Settings.Default.ThemeIndex = value == LightThemeName ? 0 : 1;
            Shared.Properties.Settings.Default.Save();
        }
    }

    public static bool IsLight => Theme == LightThemeName;
}
