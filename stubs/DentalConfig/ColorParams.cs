// Stand-in for the DentalConfig library's work-type colours (ConfigBase.ColorParams), written from
// this program's calls. A colour file is XML:
//   <WorkTypeColors>
//     <WorkTypeColor WorkType="Crown" Color="#FFD8A070" />
//   </WorkTypeColors>
// WorkType is the work type's short name; Color is anything System.Windows.Media.ColorConverter reads
// (#RRGGBB, #AARRGGBB or a colour name).
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media;
using System.Xml.Linq;

namespace DentalConfig
{
    public class ColorParams
    {
        private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Adds the colours of a file; a colour loaded before for the same work type is replaced.
        /// A missing file throws FileNotFoundException, an unreadable colour a FormatException.
        /// </summary>
        public void Load(string xmlFile)
        {
            if (!File.Exists(xmlFile))
                throw new FileNotFoundException("Colour file not found", xmlFile);
            var root = XDocument.Load(xmlFile).Root;
            if (root == null)
                return;
            foreach (var entry in root.Elements("WorkTypeColor"))
            {
                var workType = (string)entry.Attribute("WorkType");
                var colorText = (string)entry.Attribute("Color");
                if (string.IsNullOrEmpty(workType) || string.IsNullOrEmpty(colorText))
                    continue;
                object color;
                try
                {
                    color = ColorConverter.ConvertFromString(colorText);
                }
                catch (FormatException e)
                {
                    throw new FormatException($"{xmlFile}: colour \"{colorText}\" of work type \"{workType}\" cannot be read.", e);
                }
                if (color is Color value)
                    _colors[workType] = value;
            }
        }

        /// <summary>
        /// The configured colour of the work type; without one, a colour derived from the short name,
        /// the same for that name on every run.
        /// </summary>
        public Color GetColorWPF(string workTypeShortName)
        {
            if (string.IsNullOrEmpty(workTypeShortName))
                return Colors.Gray;
            if (_colors.TryGetValue(workTypeShortName, out var color))
                return color;
            return DefaultColor(workTypeShortName);
        }

        /// <summary>A stable hash of the name (FNV-1a) picks the hue of a soft, mid-bright colour.</summary>
        private static Color DefaultColor(string name)
        {
            uint hash = 2166136261;
            foreach (var c in name.ToUpperInvariant())
            {
                hash ^= c;
                hash *= 16777619;
            }
            return FromHsv(hash % 360, 0.45, 0.85);
        }

        private static Color FromHsv(double hue, double saturation, double value)
        {
            var chroma = value * saturation;
            var x = chroma * (1 - Math.Abs(hue / 60 % 2 - 1));
            var m = value - chroma;
            var (r, g, b) = ((int)(hue / 60) % 6) switch
            {
                0 => (chroma, x, 0.0),
                1 => (x, chroma, 0.0),
                2 => (0.0, chroma, x),
                3 => (0.0, x, chroma),
                4 => (x, 0.0, chroma),
                _ => (chroma, 0.0, x)
            };
            return Color.FromRgb(ToByte(r + m), ToByte(g + m), ToByte(b + m));
        }

        private static byte ToByte(double component)
        {
            return (byte)Math.Round(Math.Clamp(component, 0, 1) * 255);
        }
    }
}
