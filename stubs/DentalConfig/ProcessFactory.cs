// Stand-in for the DentalConfig library's ProcessFactory, written from this program's calls: opens a
// file or URL with the program the system associates with it (a URL in the browser).
using System.Diagnostics;

namespace DentalConfig.Utils
{
    public static class ProcessFactory
    {
        /// <summary>Throws Win32Exception when nothing can open it (e.g. no browser).</summary>
        public static void Start(string fileOrUrl)
        {
            using (Process.Start(new ProcessStartInfo(fileOrUrl) { UseShellExecute = true }))
            {
            }
        }
    }
}
