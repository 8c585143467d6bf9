// Stand-in for the welnodor library, written from this program's calls: one entry of a language
// file (key and text), as DentalConfig.TranslationTable reads it.
using System;
using System.Xml.Serialization;

namespace welnodor
{
    [Serializable]
    public class Translation
    {
        [XmlAttribute]
        public string Key { get; set; }

        [XmlText]
        public string Text { get; set; }
    }
}
