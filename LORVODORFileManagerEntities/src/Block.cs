/*
 * Describes one file found by a library scan: its name, full and relative paths, last write time,
 * three category Fields and a list of custom tag-value fields.
 */
using LORVODOR.FileManager.Entities.Services;
using Newtonsoft.Json;

namespace LORVODOR.FileManager.Entities
{
    public class Block
    {
        public string Label { get; set; }
        public string FullPath { get; set; }
        public string RelativePath { get; set; }
        public DateTime? LastModifiedDate { get; set; }
        
        public Field Category { get; set; }
        public Field SubCategory1 { get; set; }
        public Field SubCategory2 { get; set; }
        
        public List<CustomField> CustomFields { get; set; } = new();

        #region Constructors

        public Block()
        {
        }

        public Block(string label, string fullPath, string relativePath, 
            string category, string subCategory1, string subCategory2, 
            DateTime lastModifiedDate)
        {
            Label = label;
            FullPath = fullPath;
            RelativePath = relativePath;
            // The three category strings are each wrapped in a new Field, even when null as the
            // folder scan passes them, so these properties are never null after this constructor.
            Category = new Field(category);
            SubCategory1 = new Field(subCategory1);
            SubCategory2 = new Field(subCategory2);
            LastModifiedDate = lastModifiedDate;
        }
        #endregion
    }
}
