/*
 * Messenger message carrying a theme name; AboutViewModel builds a Theme from it.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace LORVODOR.FileManager.GUI.Messages;

internal class ThemeChangedMessage : ValueChangedMessage<string>
{
    public ThemeChangedMessage(string value) : base(value) { }
}
