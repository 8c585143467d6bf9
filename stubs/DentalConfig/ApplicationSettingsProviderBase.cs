// Stand-in for the DentalConfig library's settings base, written from this program's calls.
// A settings file is XML whose root element names the settings type and whose child elements
// set the public fields and properties of that name.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace DentalConfig
{
    [Serializable]
    public class ApplicationSettingsProviderBase
    {
        public static string UserSettingsStorageDirName { get; set; } = "DentalDB";

        private string _appDir;
        private string _configDir;

        /// <summary>The folder of the running program.</summary>
        [XmlIgnore]
        public string AppDir
        {
            get { return _appDir ??= AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar); }
            set { _appDir = value; }
        }

        public string ConfigDir
        {
            get { return _configDir ?? Path.Combine(AppDir, "Config"); }
            set { _configDir = value; }
        }

        public bool AutoStyleTextBlock = false;

        /// <summary>
        /// Sets the members of <paramref name="settings"/> from the file. A missing file changes
        /// nothing; a file whose root names a type in <paramref name="applicationSettingsTypeNamesToIgnore"/> is skipped.
        /// Members that do not exist or cannot be written are skipped; a value that does not parse throws.
        /// </summary>
        public static bool LoadOrUpdateApplicationSettings(string file, ApplicationSettingsProviderBase settings,
            HashSet<string> applicationSettingsTypeNamesToIgnore = null)
        {
            if (string.IsNullOrEmpty(file) || settings == null || !File.Exists(file))
                return false;
            var root = XDocument.Load(file).Root;
            if (root == null || (applicationSettingsTypeNamesToIgnore?.Contains(root.Name.LocalName) ?? false))
                return false;
            var type = settings.GetType();
            foreach (var element in root.Elements())
            {
                var name = element.Name.LocalName;
                var field = type.GetField(name, BindingFlags.Public | BindingFlags.Instance);
                var property = field == null ? type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance) : null;
                var memberType = field?.FieldType ?? (property != null && property.CanWrite ? property.PropertyType : null);
                if (memberType == null)
                    continue;
                var value = ReadValue(element, memberType);
                if (field != null)
                    field.SetValue(settings, value);
                else
                    property.SetValue(settings, value);
            }
            return true;
        }

        private static object ReadValue(XElement element, Type type)
        {
            var converter = TypeDescriptor.GetConverter(type);
            if (!element.HasElements && converter.CanConvertFrom(typeof(string)))
                return converter.ConvertFromInvariantString(element.Value);
            var copy = new XElement(element) { Name = type.Name };
            using (var reader = copy.CreateReader())
                return new XmlSerializer(type, new XmlRootAttribute(type.Name)).Deserialize(reader);
        }
    }
}
