// Stand-in for the DentalConfig library's SkinManager, written from this program's calls: merges the
// skin resource dictionaries (loose XAML files in the skin folder) into the application resources.
// The base skin is <skinDir>\base-<skinSuffix>.xaml; the skin file named by the settings is merged
// after it, so that its resources win.
using System;
using System.IO;
using System.Windows;
using System.Windows.Markup;

namespace DentalConfig.Manage
{
    public class SkinManager
    {
        private readonly string _skinDir;
        private readonly bool _loadBaseSkin;
        private readonly string _skinSuffix;
        private ResourceDictionary _theme;
        private ResourceDictionary _skin;

        public SkinManager(string skinDir, bool loadBaseSkin, string skinSuffix)
        {
            _skinDir = skinDir ?? "";
            _loadBaseSkin = loadBaseSkin;
            _skinSuffix = skinSuffix ?? "";
        }

        /// <summary>
        /// Merges the base skin of this program (base-&lt;suffix&gt;.xaml in the skin folder) when the
        /// manager was made with loadBaseSkin and the file exists; a theme merged before is replaced.
        /// The theme is merged before the skin, so the skin's resources win. This stand-in takes the
        /// folder and suffix from the constructor and needs nothing from the settings.
        /// </summary>
        public void ApplyTheme(DentalDB.ApplicationSettingsDB settings)
        {
            var file = _loadBaseSkin ? Path.Combine(_skinDir, "base-" + _skinSuffix + ".xaml") : null;
            _theme = Replace(_theme, file != null && File.Exists(file) ? LoadDictionary(file) : null, _skin);
        }

        /// <summary>
        /// Merges the skin file (a full path, or a name in the skin folder) into the application
        /// resources if it exists, replacing a skin merged before. A file that is not a
        /// ResourceDictionary throws.
        /// </summary>
        public void ApplySkin(string skinFile)
        {
            if (string.IsNullOrEmpty(skinFile))
                return;
            var file = Path.Combine(_skinDir, skinFile);
            if (!File.Exists(file))
                return;
            _skin = Replace(_skin, LoadDictionary(file), null);
        }

        private static ResourceDictionary LoadDictionary(string file)
        {
            var fullPath = Path.GetFullPath(file);
            using (var stream = File.OpenRead(fullPath))
            {
                // The base URI lets the skin refer to images beside it by relative paths.
                var context = new ParserContext { BaseUri = new Uri(fullPath, UriKind.Absolute) };
                if (XamlReader.Load(stream, context) is ResourceDictionary dictionary)
                    return dictionary;
            }
            throw new InvalidDataException("The skin file is not a ResourceDictionary: " + fullPath);
        }

        /// <summary>
        /// Puts the new dictionary where the old one was merged, else before <paramref name="before"/>
        /// if that is merged, else last; returns what is merged now.
        /// </summary>
        private static ResourceDictionary Replace(ResourceDictionary old, ResourceDictionary replacement, ResourceDictionary before)
        {
            var merged = Application.Current?.Resources.MergedDictionaries;
            if (merged == null)
                return old;
            var index = old != null ? merged.IndexOf(old) : -1;
            if (index >= 0)
                merged.RemoveAt(index);
            else if (before != null)
                index = merged.IndexOf(before);
            if (replacement == null)
                return null;
            if (index >= 0)
                merged.Insert(index, replacement);
            else
                merged.Add(replacement);
            return replacement;
        }
    }
}
