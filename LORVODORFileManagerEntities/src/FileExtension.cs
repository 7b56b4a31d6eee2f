/*
 * Wraps one extension string that the folder scan compares, ignoring case, with each file's
 * dot-less extension.
 */
namespace LORVODOR.FileManager.Entities
{
    public class FileExtension
    {
        public FileExtension(string value)
        {
            Value = value;
        }

        public FileExtension()
        {
        }

        public string Value { get; set; }
    }
}
