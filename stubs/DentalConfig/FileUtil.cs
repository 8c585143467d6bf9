// Stand-in for the DentalConfig library's FileUtil, written from this program's calls: shows a file
// in the Windows Explorer, selected in its folder.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace DentalConfig.Utils
{
    public static class FileUtil
    {
        public static void OpenFileInExplorer(string path)
        {
            OpenFileInExplorer(path, new string[0]);
        }

        /// <summary>
        /// Opens Explorer with the file selected (or on the folder, for a folder). The args go to
        /// explorer.exe before the selection (e.g. "/n" for a new window). Windows only: elsewhere it
        /// throws PlatformNotSupportedException; a path that does not exist throws FileNotFoundException.
        /// </summary>
        public static void OpenFileInExplorer(string path, string[] args)
        {
            if (!OperatingSystem.IsWindows())
                throw new PlatformNotSupportedException("Explorer is only available on Windows.");
            var fullPath = Path.GetFullPath(path);
            var arguments = new List<string>((args ?? new string[0]).Where(a => !string.IsNullOrEmpty(a)));
            if (File.Exists(fullPath))
                arguments.Add("/select,\"" + fullPath + "\"");
            else if (Directory.Exists(fullPath))
                arguments.Add("\"" + fullPath + "\"");
            else
                throw new FileNotFoundException("File not found", fullPath);
            using (Process.Start(new ProcessStartInfo("explorer.exe", string.Join(" ", arguments)) { UseShellExecute = true }))
            {
            }
        }
    }
}
