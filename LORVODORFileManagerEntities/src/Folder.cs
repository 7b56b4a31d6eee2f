namespace LORVODOR.FileManager.Entities
{
    public class Folder
    {
        public List<Folder> SubFolders { get; set; } = new();
        public List<Block> Blocks { get; set; } = new();

        public Folder(string fullPath)
        {
            FullPath = fullPath;
        }

        public bool IsExcluded { get; set; }
        public string FullPath { get; set; }

        /// <summary>
        /// Depth-first: this folder's blocks come first, then each subfolder's blocks in SubFolders
        /// order. Returns a new list on every call.
        /// </summary>
        public List<Block> GetAllBlocks()
        {
            // Crear una lista de bloques comenzando con los bloques de la carpeta actual
            var allBlocks = new List<Block>(Blocks);

            // Recorrer todas las subcarpetas de forma recursiva
            foreach (var subFolder in SubFolders)
            {
                allBlocks.AddRange(subFolder.GetAllBlocks());
            }

            return allBlocks;
        }
    }
}
