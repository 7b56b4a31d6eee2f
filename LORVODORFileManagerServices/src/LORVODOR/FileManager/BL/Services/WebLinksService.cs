using System.Diagnostics;

namespace LORVODOR.FileManager.BL.Services
{
    public static class WebLinksService
    {
        /// <summary>
        /// Opens the address in the default browser.
        /// </summary>
        public static void OpenUrl(string url)
        {
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }
    }
}
