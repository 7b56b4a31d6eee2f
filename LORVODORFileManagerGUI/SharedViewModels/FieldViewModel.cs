using LORVODOR.FileManager.Entities;
using CommunityToolkit.Mvvm.ComponentModel;

namespace LORVODOR.FileManager.GUI.SharedViewModels;

/// <summary>
/// A category, sub-category or custom field of the library. Renaming writes to the model.
/// </summary>
public class FieldViewModel : ObservableObject
{
    public FieldViewModel(Field model)
    {
        Model = model;
    }

    public Field Model { get; }

    public string Name
    {
        get => Model.Name;
        set => SetProperty(Model.Name, value, Model, (model, name) => model.Name = name);
    }
}
