using LORVODOR.FileManager.Entities;
using CommunityToolkit.Mvvm.ComponentModel;

namespace LORVODOR.FileManager.GUI.SharedViewModels;

/// <summary>
/// A block's value for one custom field; Tag is the library's field.
/// </summary>
public class CustomFieldViewModel : ObservableObject
{
    public CustomFieldViewModel(CustomField model, FieldViewModel tag)
    {
        Model = model;
        Tag = tag;
    }

    public CustomField Model { get; }

    public FieldViewModel Tag { get; }

    public string Value
    {
        get => Model.Value;
        set => SetProperty(Model.Value, value, Model, (model, text) => model.Value = text);
    }
}
