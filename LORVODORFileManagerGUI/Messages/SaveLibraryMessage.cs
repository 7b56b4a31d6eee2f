/*
 * Messenger message carrying one string value through ValueChangedMessage.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace LORVODOR.FileManager.GUI.Messages;

internal class SaveLibraryMessage : ValueChangedMessage<string>
{
    public SaveLibraryMessage(string value) : base(value) { }
}
