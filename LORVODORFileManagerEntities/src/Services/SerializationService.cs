/*
 * Writes a FilesLibrary to a JSON file and reads it back; Blocks is skipped, so blocks persist
 * through Folders.
 */
using Newtonsoft.Json;

namespace LORVODOR.FileManager.Entities.Services;

public static class SerializationService
{
    
    public static void Serialize(this FilesLibrary filesLibrary, string filePath)
    {
        using StreamWriter file = File.CreateText(filePath);
        JsonSerializer serializer = new JsonSerializer();
        serializer.Serialize(file, filesLibrary);
    
    }
    
    public static FilesLibrary DeserializeProject(string filePath)
    {
        return JsonConvert.DeserializeObject<FilesLibrary>(File.ReadAllText(filePath));
        
    }

}
