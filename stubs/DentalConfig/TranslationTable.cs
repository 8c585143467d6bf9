// Stand-in for the DentalConfig library's translation table (ConfigBase.Translation), written from
// this program's calls. A language file is XML: <Translations><Translation Key="...">text</Translation>...</Translations>.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using welnodor;

namespace DentalConfig
{
    [XmlRoot("Translations")]
    public class LanguageFile
    {
        [XmlElement("Translation")]
        public List<Translation> Entries { get; set; } = new List<Translation>();
    }

    public class TranslationTable
    {
        private readonly Dictionary<string, string> _texts = new Dictionary<string, string>();

        /// <summary>The text for a key, or the key itself when there is none.</summary>
        public string this[string key]
        {
            get
            {
                string text = key;
                TryTranslate(key, ref text);
                return text;
            }
        }

        public bool TryTranslate(string key, ref string text)
        {
            if (key != null && _texts.TryGetValue(key, out var found))
            {
                text = found;
                return true;
            }
            return false;
        }

        public string StringFormat(string key, params object[] args)
        {
            return string.Format(this[key], args);
        }

        /// <summary>Adds the entries of a language file; later files override earlier ones.</summary>
        public void Load(string file)
        {
            if (!File.Exists(file))
                throw new FileNotFoundException("Language file not found", file);
            LanguageFile content;
            using (var stream = File.OpenRead(file))
                content = (LanguageFile)new XmlSerializer(typeof(LanguageFile)).Deserialize(stream);
            foreach (var entry in content.Entries)
                if (!string.IsNullOrEmpty(entry.Key))
                    _texts[entry.Key] = entry.Text ?? "";
        }
    }
}
