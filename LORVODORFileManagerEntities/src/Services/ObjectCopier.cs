/*
 * Deep-copies an object by serializing it to JSON with Json.NET and reading it back, so only what
 * Json.NET serializes is kept; a null source returns default.
 */
using Newtonsoft.Json;

namespace LORVODOR.FileManager.Entities.Services
{
    public static class ObjectCopier
    {
        public static T CloneJson<T>(this T source)
        {
            if (source is null)
            {
                return default(T);
            }

            var settings = new JsonSerializerSettings
            {
                // Don't reuse existing fields, create new ones.
                ObjectCreationHandling = ObjectCreationHandling.Replace
            };

            string serialized = JsonConvert.SerializeObject(source);

            return JsonConvert.DeserializeObject<T>(serialized, settings);
        }
        
    }
}
