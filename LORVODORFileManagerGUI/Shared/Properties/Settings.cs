/*
 * Stores a per-user theme index, 0 by default, through .NET application settings; Default is one
 * synchronized instance shared by the whole program.
 */
using System.Configuration;

namespace LORVODOR.FileManager.GUI.Shared.Properties;

/// <summary>
/// The user's settings, kept between runs.
/// </summary>
public sealed class Settings : ApplicationSettingsBase
{
    public static Settings Default { get; } = (Settings)Synchronized(new Settings());

    [UserScopedSetting]
    [DefaultSettingValue("0")]
    public int ThemeIndex
    {
        get => (int)this[nameof(ThemeIndex)];
        set => this[nameof(ThemeIndex)] = value;
    }
}
