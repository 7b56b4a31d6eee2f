/*
 * Opens a path by handing it to explorer, so the shell picks the program.
 */
using System.Diagnostics;

namespace LORVODOR.FileManager.Entities.Services
{
    public class FileHelper
    {
        public static void OpenWithDefaultProgram(string path)
        {
            using Process fileopener = new Process();

            fileopener.StartInfo.FileName = "explorer";
            // The quotes keep a path that contains spaces as one argument.
            fileopener.StartInfo.Arguments = "\"" + path + "\"";
            fileopener.Start();
        }
    }
}
