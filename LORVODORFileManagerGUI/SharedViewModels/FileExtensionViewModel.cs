using LORVODOR.FileManager.Entities;
using CommunityToolkit.Mvvm.ComponentModel;

namespace LORVODOR.FileManager.GUI.SharedViewModels;

public class FileExtensionViewModel : ObservableObject
{
    /// <summary>
    /// The settings grid's new row creates an extension through this constructor.
    /// </summary>
    public FileExtensionViewModel() : this(new FileExtension())
    {
    }

    public FileExtensionViewModel(FileExtension model)
    {
        Model = model;
    }

    public FileExtension Model { get; }

    public string Value
    {
        get => Model.Value;
        set => SetProperty(Model.Value, value, Model, (model, extension) => model.Value = extension);
    }
}
