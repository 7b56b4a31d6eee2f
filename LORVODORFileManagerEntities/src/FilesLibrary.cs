using LORVODOR.FileManager.Entities.Services;
using Newtonsoft.Json;

namespace LORVODOR.FileManager.Entities
{
    public class FilesLibrary
    {
        /// <summary>
        /// There is no parameterless constructor, so Json.NET fills FolderPath here by matching the
        /// parameter name.
        /// </summary>
        public FilesLibrary(string folderPath)
        {
            FolderPath = folderPath;
        }

        public string FolderPath { get; set; }
        public bool AllowAllExtensions { get; set; }

        /// <summary>
        /// Rebuilt from Folders on every read and not saved, because the same blocks are already
        /// stored inside Folders. Adding to the returned list changes nothing.
        /// </summary>
        [JsonIgnore]
        public List<Block> Blocks
        {
            get
            {
                var blocks = new List<Block>();

                CollectBlocksRecursive(Folders, blocks);

                return blocks;
            }
        }

        /// <summary>
        /// Metodo para obtener los bloques recursivamente de todas las subcarpetas
        /// </summary>
        /// <param name="folders">Carpetas a analizar</param>
        /// <param name="allBlocks">Lista con los bloques a retornar</param>
        private void CollectBlocksRecursive(List<Folder> folders, List<Block> allBlocks)
        {
            foreach (var folder in folders)
            {
                allBlocks.AddRange(folder.Blocks);

                CollectBlocksRecursive(folder.SubFolders, allBlocks);
            }
        }
        #region Properties

        public List<FileExtension> Extensions { get; set; } = new();
        public List<Folder> Folders { get; set; } = new();
        public List<Field> Categories { get; set; } = new();
        public List<Field> SubCategories1 { get; set; } = new();
        public List<Field> SubCategories2 { get; set; } = new();
        public List<Field> CustomFields { get; set; } = new();
        #endregion


        #region Methods

        /// <summary>
        /// Metodo para volver a cargar todas las carpetas junto con sus subcarpetas y bloques
        /// </summary>
        public void ReloadFolders()
        {
            // Replaces Folders with one root Folder for FolderPath. The root's relative path is
            // empty.
            Folders.Clear();
            PopulateFolders(FolderPath, Folders, "");
        }

        /// <summary>
        /// Metodo para llenar los valores de las carpetas con sus subcarpetas y bloques desde el directorio
        /// </summary>
        /// <param name="folderPath">Path de la carpeta a analizar</param>
        /// <param name="folders">Lista de carpetas a conseguir</param>
        /// <param name="relativePath">Path relativo provisional de la carpeta</param>
        public void PopulateFolders(string folderPath, List<Folder> folders, string relativePath)
        {
            var folder = new Folder(folderPath);

            // Proceso para los archivos principales (solo si la extensión es soportada o permite todas las extensiones)
            var files = Directory.GetFiles(folderPath);

            // Null when every extension is allowed. The short-circuit below keeps it from being
            // enumerated in that case.
            IEnumerable<string>? extensionValues =
                AllowAllExtensions ? null : Extensions.Select(e => e.Value);
            
            foreach (var file in files)
            {
                // "a.DWG" gives "DWG", which matches a stored "dwg" because the check ignores
                // case.
                var extension = Path.GetExtension(file).TrimStart('.');

                if(!AllowAllExtensions && !extensionValues.Any(e => e.Equals(extension, StringComparison.OrdinalIgnoreCase)))
                {
                    continue;
                }
                
                var fileInfo = new FileInfo(file);
                var lastWriteTime = fileInfo.LastWriteTime;
                // A block gets its folder's relative path, not its own. A file in root/A/B gets
                // "A/B", with the platform separator.
                var block = new Block(Path.GetFileNameWithoutExtension(file), file, relativePath, null, null, null,
                    lastWriteTime);
                folder.Blocks.Add(block);
            }
            // Proceso recursivo para las subcarpetas
            var subFolders = Directory.GetDirectories(folderPath);
            foreach (var subFolder in subFolders)
            {
                var folderName = Path.GetFileName(subFolder);
                var newRelativePath = Path.Combine(relativePath, folderName);
                PopulateFolders(subFolder, folder.SubFolders, newRelativePath);
            }
            // The folder is added only after its whole subtree is filled, so an exception in the
            // subtree leaves it out entirely.
            folders.Add(folder);
        }

        /// <summary>
        /// Rescans folderPath with the given extensions and this library's AllowAllExtensions.
        /// Returns the files added and the files removed relative to the current Folders. Neither
        /// library's folders are changed.
        /// </summary>
        public (List<Block> addedBlocks, List<Block> removedBlocks) CompareWithFolder(string folderPath,
            IEnumerable<FileExtension> extensions)
        {
            var newLib = new FilesLibrary(folderPath) {Extensions = extensions.ToList(), AllowAllExtensions = AllowAllExtensions};
            
            newLib.ReloadFolders();

            var newBlocks = newLib.Folders.SelectMany(f => f.GetAllBlocks()).ToList();
            var oldBlocks = Folders.SelectMany(f => f.GetAllBlocks()).ToList();

            var addedBlocks = new List<Block>();
            var removedBlocks = new List<Block>();

            // Detectar bloques agregados
            foreach (var newBlock in newBlocks)
            {
                // A file is identified by its full path, ignoring case. A file edited in place is
                // therefore neither added nor removed.
                var match = oldBlocks.Any(b => string.Equals(newBlock.FullPath, b.FullPath , StringComparison.OrdinalIgnoreCase));
                    
                if (!match)
                {
                    addedBlocks.Add(newBlock);
                }
            }

            // Detectar bloques removidos
            foreach (var oldBlock in oldBlocks)
            {
                var match = newBlocks.Any(b => string.Equals(oldBlock.FullPath, b.FullPath, StringComparison.OrdinalIgnoreCase));
                    
                if (!match)
                {
                    removedBlocks.Add(oldBlock);
                }
            }

            
            
            return (addedBlocks, removedBlocks);
        }

        #endregion
    }
}
