using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using LORVODOR.FileManager.Entities;
using LORVODOR.FileManager.Entities.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MvvmHelpers;

namespace LORVODOR.FileManager.GUI.SharedViewModels;

public partial class BlockLibraryViewModel : ObservableRecipient
{
    public readonly FilesLibrary Model;
    [ObservableProperty] 
    private bool _hasUnsavedChanges;
    
    public string FolderPath { get; }
    
    [NotifyPropertyChangedFor(nameof(FileName))]
    [ObservableProperty]
    private string _savingPath;
    public string FileName => Path.GetFileName(SavingPath);
    
    /// <summary> Categories list
    /// </summary>
    [ObservableProperty]
    private ObservableRangeCollection<FieldViewModel> _categories;


    /// <summary> First SubCategories list
    /// </summary>
    [ObservableProperty]
    private ObservableRangeCollection<FieldViewModel> _subCategories1;
    
    /// <summary> Second SubCategories list
    /// </summary>
    [ObservableProperty]
    private ObservableRangeCollection<FieldViewModel> _subCategories2;
    
    /// <summary>  Custom Fields list
    /// </summary>
    [ObservableProperty]
    private ObservableRangeCollection<FieldViewModel> _customFields;
    
    private ObservableRangeCollection<FolderViewModel> _folders;
    public ObservableRangeCollection<FolderViewModel> Folders
    {
        get => _folders;
        private set => SetProperty(ref _folders, value);
    }

    public bool AllowAllExtensions
    {
        get => Model.AllowAllExtensions;
        // The value is written straight to Model; change notification fires only when the value
        // actually differs.
        set => SetProperty(Model.AllowAllExtensions, value, Model, (model, a) => model.AllowAllExtensions = a);
    }

    private ObservableRangeCollection<FileExtensionViewModel> _extensions;
    public ObservableRangeCollection<FileExtensionViewModel> Extensions
    {
        get => _extensions;
        private set => SetProperty(ref _extensions, value);
    }
    
    /// <summary>
    /// A new list is built on every read by walking the whole folder tree, so cache the result when
    /// it is used more than once.
    /// </summary>
    public List<BlockViewModel> Blocks 
    {
        get 
        {
            var allBlocks = new List<BlockViewModel>();
            CollectBlocksRecursive(Folders, allBlocks);
            return allBlocks;
        }
    }
    
    

    // Recursive method to collect blocks from a list of folders and their subfolders
    private void CollectBlocksRecursive(ObservableCollection<FolderViewModel> folders, List<BlockViewModel> allBlocks)
    {
        foreach (var folder in folders) 
        {
            // A folder's own blocks come before its subfolders' blocks, depth-first.
            allBlocks.AddRange(folder.Blocks); 
            CollectBlocksRecursive(folder.SubFolders, allBlocks); // If subfolders exist, recursively call the method for each subfolder
        }
    }
    
    [ObservableProperty]
    private ObservableCollection<string> _searchSuggestions;
    
    private FilesLibrary _lastSavedLibrary;
    
    public BlockLibraryViewModel(FilesLibrary model)
    {
        Model = model;
        
        // A JSON clone is kept as the last saved state, so later edits to Model do not change this
        // baseline.
        _lastSavedLibrary = ObjectCopier.CloneJson(Model);
        FolderPath = model.FolderPath;
        
        _categories = new ObservableRangeCollection<FieldViewModel>(model.Categories.Select(f => new FieldViewModel(f)));
        _subCategories1 = new ObservableRangeCollection<FieldViewModel>(model.SubCategories1.Select(f => new FieldViewModel(f)));
        _subCategories2 = new ObservableRangeCollection<FieldViewModel>(model.SubCategories2.Select(f => new FieldViewModel(f)));
        _customFields = new ObservableRangeCollection<FieldViewModel>(model.CustomFields.Select(f => new FieldViewModel(f)));
        _extensions = new ObservableRangeCollection<FileExtensionViewModel>(model.Extensions.Select(f => new FileExtensionViewModel(f)));
        
        _searchSuggestions = new ObservableCollection<string> { "Category;", "SubCategory1;", "SubCategory2;" };
        foreach (var customField in CustomFields) _searchSuggestions.Add($"{customField.Name};");

        // Register CollectionChanged events once for the collections
        Categories.CollectionChanged += (_, e) => CollectionChangedHandler(e, Model.Categories);
        SubCategories1.CollectionChanged += (_, e) => CollectionChangedHandler(e, Model.SubCategories1);
        SubCategories2.CollectionChanged += (_, e) => CollectionChangedHandler(e, Model.SubCategories2);
        CustomFields.CollectionChanged += (_, e) => CollectionChangedHandler(e, Model.CustomFields, true);
        Extensions.CollectionChanged += Extensions_CollectionChanged;

        // Only extensions present at construction are hooked here; ones added later are hooked in
        // Extensions_CollectionChanged.
        foreach (var fileExtension in Extensions) fileExtension.PropertyChanged += (_, _) => HasUnsavedChanges = true;

        // Folders are built last, after the field collections exist, because every FolderViewModel
        // receives these same collection instances.
        _folders = new ObservableRangeCollection<FolderViewModel>(model.Folders.Select(f => new FolderViewModel(f, _categories, _subCategories1, _subCategories2, _customFields)));
        RegisterFoldersEvents();
    }
    
    private void RegisterFoldersEvents()
    {
        Folders.CollectionChanged += Folders_CollectionChanged;
        // The block collections of every folder, subfolders included, are observed.
        foreach (var folder in Folders.Concat(Folders.SelectMany(f => f.GetAllSubFolders()))) folder.Blocks.CollectionChanged += Blocks_CollectionChanged;
        // Each call adds new handlers. Calling this again on the same folders would fire
        // HasUnsavedChanges twice, so it runs only on freshly created view models.
        foreach (var block in Folders.SelectMany(f => f.GetAllBlocks()))
        {
            block.PropertyChanged += (_, _) => HasUnsavedChanges = true;
            block.CustomFields.CollectionChanged += CustomFields_CollectionChanged;
            foreach (var customField in block.CustomFields) customField.PropertyChanged += (_, _) => HasUnsavedChanges = true;
        }
    }

    /// <summary>  In charge of updating the Model when the ViewModel is changing
    /// </summary>
    /// <param name="e"></param>
    /// <param name="targetCollection"></param>
    /// <param name="updateSuggestions"></param>
    private void CollectionChangedHandler(NotifyCollectionChangedEventArgs e, ICollection<Field> targetCollection, bool updateSuggestions = false)
    {
        // Only Add and Remove are mirrored into the model; Replace, Move and Reset still mark the
        // library as changed but leave the model collection as it was.
        if (e.NewItems != null && e.Action == NotifyCollectionChangedAction.Add)
        {
            foreach (FieldViewModel item in e.NewItems)
            {
                targetCollection.Add(item.Model);
                // A suggestion is the field name plus ';', matching the "Category;" form used for
                // the fixed entries.
                if (updateSuggestions) SearchSuggestions.Add($"{item.Name};");
            }
        }
        else if (e.OldItems != null && e.Action == NotifyCollectionChangedAction.Remove)
        {
            foreach (FieldViewModel item in e.OldItems)
            {
                targetCollection.Remove(item.Model);
                // The suggestion is removed by its current name, so a field renamed after being
                // added leaves its old suggestion in the list.
                if (updateSuggestions) SearchSuggestions.Remove($"{item.Name};");
            }
        }
        // Set for every collection change, including actions that were not mirrored.
        HasUnsavedChanges = true;
    }

    /// <summary>  In charge of updating the Model when the ViewModel is changing
    /// </summary>
    private void Extensions_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        if (e.NewItems != null && e.Action == NotifyCollectionChangedAction.Add)
        {
            foreach (FileExtensionViewModel item in e.NewItems)
            {
                // New extensions get their property hook here because the constructor loop only
                // covered the initial ones.
                item.PropertyChanged += (_, _) => HasUnsavedChanges = true;
                Model.Extensions.Add(item.Model);
            }
        }
        else if (e.OldItems != null && e.Action == NotifyCollectionChangedAction.Remove) 
            foreach (FileExtensionViewModel item in e.OldItems) Model.Extensions.Remove(item.Model);
        
        HasUnsavedChanges = true;
    }
    
    private void CustomFields_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        if (e.NewItems != null && e.Action == NotifyCollectionChangedAction.Add)
        {
            foreach (CustomFieldViewModel item in e.NewItems)
                item.PropertyChanged += (_, _) => HasUnsavedChanges = true;
        }
    
        HasUnsavedChanges = true;
    }
    
    private void Blocks_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        if (e.NewItems != null && e.Action == NotifyCollectionChangedAction.Add)
        {
            foreach (BlockViewModel item in e.NewItems)
                item.PropertyChanged += (_, _) => HasUnsavedChanges = true;
        }
    
        HasUnsavedChanges = true;
    }
    
    private void Folders_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        if (e.NewItems != null && e.Action == NotifyCollectionChangedAction.Add)
        {
            foreach (FolderViewModel item in e.NewItems)
                item.PropertyChanged += (_, _) => HasUnsavedChanges = true;
        }
    
        HasUnsavedChanges = true;
    }

    [RelayCommand]
    private void DeleteExtension(FileExtensionViewModel selectedExtensionViewModel) => Extensions.Remove(selectedExtensionViewModel);

    /// <summary>  Reload the folders from the current folder path of the library, useful when big changes happened
    /// viewmodels are entirely recreated
    /// </summary>
    public void ReloadFolders()
    {
        Model.ReloadFolders();
        // The view models are rebuilt against the same field collections, so categories and custom
        // fields stay shared with the new folders.
        Folders = new ObservableRangeCollection<FolderViewModel>(Model.Folders.Select(f => new FolderViewModel(f, Categories, SubCategories1, SubCategories2, CustomFields)));
        // The old Folders collection is replaced, not cleared, so its handlers stay on objects
        // that are no longer shown.
        RegisterFoldersEvents();
    }
    
    /// <summary>  Add default value extensions 
    /// </summary>
    public void AddDefaultValues()
    {
        Extensions.Add(new FileExtensionViewModel(new FileExtension("dwg")));
        Extensions.Add(new FileExtensionViewModel(new FileExtension("dwt")));
        Extensions.Add(new FileExtensionViewModel(new FileExtension("pdf")));
        // Setting this through the property records the change on Model and raises the
        // notification.
        AllowAllExtensions = true;
    }
    
    /// <summary> FindBlockFolder - 블록 파일이 속한 폴더 찾기
    /// </summary>
    public FolderViewModel? FindBlockFolder(string blockPath)
    {
        foreach (var folder in Folders)
        {
            // The directory of the block path is checked against each top-level folder tree, and
            // the first match wins. It returns null when no tree contains it.
            var parentFolder = folder.FindParentFolder(Path.GetDirectoryName(blockPath));
            if (parentFolder != null) return parentFolder;
        }
        return null;
    }

    /// <summary> Rescan - 폴더 다시 스캔하여 새로운 블록과 삭제된 블록 찾기
    /// </summary>
    public (List<BlockViewModel> newBlocks, List<BlockViewModel> deletedBlocks) Rescan()
    {
        // Entities의 CompareWithFolder를 호출하고 기존 블록 확인
        var (newBlocks, deletedBlocks) = Model.CompareWithFolder(FolderPath, Extensions.Select(e => e.Model));
        var existingBlocks = new List<BlockViewModel>();
        foreach (var block in Folders.SelectMany(f => f.GetAllBlocks())) // 기존 블록 찾기
            if (deletedBlocks.Any(b => b.FullPath == block.FullPath)) existingBlocks.Add(block);
        
        // New blocks become view models that share the library's field collections, but they are
        // not yet added to any folder.
        return (newBlocks.Select(b => new BlockViewModel(b, Categories, SubCategories1, SubCategories2, CustomFields)).ToList(), existingBlocks);
    }
    
    /// <summary> Blocks whose field named before ';' (Category, SubCategory1, SubCategory2 or a custom
    /// field) contains the text after it, ignoring case; text without ';' searches the labels.
    /// </summary>
    public List<BlockViewModel> Search(string text)
    {
        var parts = text.Split(';', 2);
        Func<BlockViewModel, string?> field = parts.Length == 1 ? b => b.Label : parts[0] switch
        {
            "Category" => b => b.Category,
            "SubCategory1" => b => b.SubCategory1,
            "SubCategory2" => b => b.SubCategory2,
            var name => b => b.CustomFields.FirstOrDefault(c => c.Tag.Name == name)?.Value
        };
        return Blocks.Where(b => field(b)?.Contains(parts[^1], StringComparison.OrdinalIgnoreCase) == true).ToList();
    }

    /// <summary> Applies a Rescan: deleted blocks leave their folders, new blocks join the folder that
    /// holds them, made first with the folders on its way, and folders that no longer exist go.
    /// </summary>
    public void ApplyScanResult(List<BlockViewModel> newBlocks, List<BlockViewModel> deletedBlocks)
    {
        foreach (var block in deletedBlocks) FindBlockFolder(block.FullPath)?.Blocks.Remove(block);
        foreach (var block in newBlocks)
        {
            if (FindBlockFolder(block.FullPath) == null)
            {
                var folderPaths = Folders.Concat(Folders.SelectMany(f => f.GetAllSubFolders())).Select(f => f.FullPath);
                // Each missing folder joins its parent, the one before it on the way.
                foreach (var path in new FolderHierarchyFinder().FindHierarchy(folderPaths, Path.GetDirectoryName(block.FullPath)))
                {
                    var newFolder = new FolderViewModel(new Folder(path), Categories, SubCategories1, SubCategories2, CustomFields);
                    newFolder.Blocks.CollectionChanged += Blocks_CollectionChanged;
                    FindBlockFolder(path)?.SubFolders.Add(newFolder);
                }
            }
            FindBlockFolder(block.FullPath)?.Blocks.Add(block);
        }
        foreach (var folder in Folders) folder.RemoveNonExistingSubFolders();
    }

    /// <summary> Serialize - 라이브러리 저장 (Entities의 Serialize 호출)
    /// </summary>

    internal void Serialize(string savingPath)
    {
        // 블록의 필드 값을 Entities의 블록 모델에 반영
        // Each view-model block is paired with its own model block. Excluded folders list no
        // blocks, so their blocks keep what their models hold.
        foreach (var blockViewModel in Blocks)
        {
            var block = blockViewModel.Model;
            
            // 블록의 카테고리, 서브카테고리를 업데이트
            if (block.Category != null) block.Category.Name = blockViewModel.Category;
            if (block.SubCategory1 != null) block.SubCategory1.Name = blockViewModel.SubCategory1;
            if (block.SubCategory2 != null) block.SubCategory2.Name = blockViewModel.SubCategory2;
            
            // 커스텀 필드 값 업데이트
            for (int j = 0; j < block.CustomFields.Count; j++)
            {
                if (j >= blockViewModel.CustomFields.Count) break; // 커스텀 필드 개수가 다를 수 있음
                
                // The view model's field model replaces the block's entry, so the block then
                // shares that instance rather than holding a copy.
                block.CustomFields[j] = blockViewModel.CustomFields[j].Model;
                if (block.CustomFields[j]?.Tag != null)
                {
                    block.CustomFields[j].Tag = blockViewModel.CustomFields[j]?.Tag?.Model;
                }
            }
        }
        
        SerializationService.Serialize(Model, savingPath); // Entities의 Serialize 호출
        // The snapshot is taken after serializing, so IsSaved compares against exactly what was
        // written to disk.
        _lastSavedLibrary = ObjectCopier.CloneJson(Model);
        SavingPath = savingPath;
        HasUnsavedChanges = false;
        

    }

    public bool IsSaved()
    {
        // Both checks must pass: the flag catches edits raised through change events, and the JSON
        // comparison catches model changes made without raising any event.
        return !HasUnsavedChanges && PropertyComparer.ArePropertiesEqualUsingJson(_lastSavedLibrary, Model);
    }
}
