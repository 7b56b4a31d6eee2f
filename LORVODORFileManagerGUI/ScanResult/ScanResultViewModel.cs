/*
 * Backs a dialog that shows two lists of block view models, added and deleted. Apply and Cancel
 * close the owning window with DialogResult true or false, so the code that opened the dialog can
 * read which was chosen.
 */
using LORVODOR.FileManager.GUI.SharedViewModels;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Collections.Generic;
using System.Windows;

namespace LORVODOR.FileManager.GUI.ScanResult;

public partial class ScanResultViewModel : ObservableObject
{
    private readonly Window _parentWindow;

    public List<BlockViewModel> AddedFiles { get; set; }
    public List<BlockViewModel> DeletedFiles { get; set; }

    /// <summary>
    /// Both lists are stored by reference, so later changes made by the caller show through.
    /// </summary>
    public ScanResultViewModel(List<BlockViewModel> addedFiles, List<BlockViewModel> deletedFiles, Window parentWindow)
    {
        _parentWindow = parentWindow;
        AddedFiles = addedFiles;
        DeletedFiles = deletedFiles;
    }

    #region Commands

    [RelayCommand]
    private void Apply()
    {
        _parentWindow.DialogResult = true;
        _parentWindow.Close();
    }

    [RelayCommand]
    private void Cancel()
    {
        _parentWindow.DialogResult = false;
        _parentWindow.Close();
    }

    #endregion
}
