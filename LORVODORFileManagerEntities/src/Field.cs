/*
 * Represents a field identified only by a changeable name.
 */
namespace LORVODOR.FileManager.Entities
{
    public class Field
    {
        public string Name { get; set; }

        /// <summary>
        /// Stores the given name unchanged, with no null or empty check.
        /// </summary>
        public Field(string name)
        {
            Name = name;

        }
    }
}
