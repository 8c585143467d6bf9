// Stand-in for the DentalConfig library's icon table (ConfigBase.Icon), written from this program's
// calls: icons are keyed by their file name without extension (e.g. "Close.Icon" for Close.Icon.png)
// and are read from icon folders or from the application resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;

namespace DentalConfig
{
    public class IconTable
    {
        private static readonly HashSet<string> ImageExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            ".png", ".jpg", ".jpeg", ".bmp", ".gif", ".ico", ".tif", ".tiff"
        };

        private readonly Dictionary<string, BitmapSource> _icons = new Dictionary<string, BitmapSource>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The icon for a key, or null when there is none.</summary>
        public BitmapSource this[string key]
        {
            get
            {
                if (key != null && _icons.TryGetValue(key, out var icon))
                    return icon;
                return null;
            }
        }

        /// <summary>
        /// Loads every image file of the folder; an icon of the same key loaded before is replaced.
        /// A missing folder throws DirectoryNotFoundException. A file that is not a readable image
        /// does not stop the others; after the folder is read, an InvalidDataException names those files.
        /// </summary>
        public void Load(string directory)
        {
            if (!Directory.Exists(directory))
                throw new DirectoryNotFoundException("Icon directory not found: " + directory);
            var failed = new List<string>();
            foreach (var file in Directory.GetFiles(directory).OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
            {
                if (!ImageExtensions.Contains(Path.GetExtension(file)))
                    continue;
                try
                {
                    _icons[Path.GetFileNameWithoutExtension(file)] = LoadImage(file);
                }
                catch (Exception e) when (e is IOException || e is NotSupportedException || e is UnauthorizedAccessException
                                          || e is ArgumentException || e is InvalidOperationException)
                {
                    failed.Add(Path.GetFileName(file) + ": " + e.Message);
                }
            }
            if (failed.Count > 0)
                throw new InvalidDataException("Unreadable icon files: " + string.Join("; ", failed));
        }

        /// <summary>
        /// Registers the application resource of that key as an icon, if the resources hold a bitmap
        /// under it. With <paramref name="replaceExisting"/> false, an icon already in the table is kept.
        /// </summary>
        public void AddIconResource(string key, bool replaceExisting)
        {
            if (key == null || (!replaceExisting && _icons.ContainsKey(key)))
                return;
            if (Application.Current?.TryFindResource(key) is BitmapSource icon)
                _icons[key] = icon;
        }

        /// <summary>Reads the whole file (the largest frame of a multi-size icon) and frees the file at once.</summary>
        private static BitmapSource LoadImage(string file)
        {
            using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                var decoder = BitmapDecoder.Create(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
                var frame = decoder.Frames.OrderByDescending(f => f.PixelWidth * f.PixelHeight).First();
                frame.Freeze();
                return frame;
            }
        }
    }
}
