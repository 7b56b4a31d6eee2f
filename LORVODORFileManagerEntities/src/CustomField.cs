/*
 * Pairs a string value with a Field tag, as one entry in a Block's custom fields.
 */
using LORVODOR.FileManager.Entities.Services;
using Newtonsoft.Json;

namespace LORVODOR.FileManager.Entities
{
    public class CustomField
    {
        public string Value { get; set; }
        public Field Tag { get; set; } = new("");

        /// <summary>
        /// Tells Json.NET to build the object with this constructor and then fill Value and Tag
        /// through their setters.
        /// </summary>
        [JsonConstructor]
        public CustomField()
        {
        }
        
        public CustomField(Field tag, string value)
        {
            Tag = tag;
            Value = value;
        }
    }
}
