// Stand-in for the DentalDB library's parameter display modes and value metadata, written from this
// program's calls. Metadata on a value says which licence module the value needs and which
// background it is shown with. A background brush is kept as text too (BrushText), so the metadata
// can be cloned and written to the configuration file without WPF; the brush itself is only made
// when Background is read.
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Windows;
using System.Windows.Media;
using DentalDB.Base.WorkParameters.Helpers;
using DentalDB.DentalObjects.Model.Shared;

namespace DentalDB.DentalObjects.Model.Treatment.Parameters
{
    public enum ParameterDisplayMode
    {
        Default = 0,
        ColoredText,
        ColoredTextZirkonLabor,
        ColoredTextPMMALabor,
        ColorSplitVertical,
        ColorSplitHorisontal,
        ColorSplitChamfer
    }

    [Serializable]
    public class ParameterValueMetadata
    {
        public ParameterValueMetadata()
        {
        }

        public ParameterValueMetadata(ValueRestrictionGroup restrictions, ValueDisplayOptions displayOptions)
        {
            Restrictions = restrictions;
            DisplayOptions = displayOptions;
        }

        public ValueRestrictionGroup Restrictions { get; set; }

        public ValueDisplayOptions DisplayOptions { get; set; }
    }
}

namespace DentalDB.DentalObjects.Model.Shared
{
    /// <summary>A condition on the licence modules under which a value is available.</summary>
    [Serializable]
    public abstract class ModuleRestriction
    {
    }

    /// <summary>The value is available only with the named licence module.</summary>
    [Serializable]
    public class SingleModuleRestriction : ModuleRestriction
    {
        public SingleModuleRestriction(string moduleName)
        {
            ModuleName = moduleName;
        }

        public string ModuleName { get; private set; }
    }

    [Serializable]
    public class ValueRestrictionGroup
    {
        public ValueRestrictionGroup(ModuleRestriction moduleRestriction)
        {
            ModuleRestriction = moduleRestriction;
        }

        public ModuleRestriction ModuleRestriction { get; private set; }
    }
}

namespace DentalDB.Base.WorkParameters.Helpers
{
    [Serializable]
    public class ValueDisplayOptions
    {
        // Typed object so that nothing loads WPF until the brush is used.
        [NonSerialized]
        private object _background;
        private string _backgroundText;

        public Brush Background
        {
            get
            {
                if (_background == null && _backgroundText != null)
                {
                    _background = BrushText.Parse(_backgroundText);
                }
                return (Brush)_background;
            }
            set
            {
                _background = value;
                _backgroundText = null;
            }
        }

        /// <summary>The background in BrushText form, or null.</summary>
        internal string BackgroundText
        {
            get
            {
                if (_backgroundText == null && _background != null)
                {
                    _backgroundText = BrushText.Format(_background);
                }
                return _backgroundText;
            }
            set
            {
                _backgroundText = value;
                _background = null;
            }
        }

        [OnSerializing]
        private void OnSerializing(StreamingContext context)
        {
            if (_background != null)
            {
                _backgroundText = BackgroundText;
            }
        }
    }

    /// <summary>
    /// Text form of a background brush: "#AARRGGBB" for a solid colour, or
    /// "Linear x1,y1 x2,y2 #AARRGGBB@offset #AARRGGBB@offset ..." for a linear gradient (start
    /// point, end point, stops), numbers in invariant culture. Other brushes have no text form.
    /// </summary>
    internal static class BrushText
    {
        public static string Format(object brush)
        {
            if (brush is SolidColorBrush solid)
            {
                return FormatColor(solid.Color);
            }
            if (brush is LinearGradientBrush linear)
            {
                var text = new StringBuilder("Linear ");
                text.Append(FormatPoint(linear.StartPoint)).Append(' ').Append(FormatPoint(linear.EndPoint));
                foreach (var stop in linear.GradientStops)
                {
                    text.Append(' ').Append(FormatColor(stop.Color)).Append('@').Append(stop.Offset.ToString("R", CultureInfo.InvariantCulture));
                }
                return text.ToString();
            }
            return null;
        }

        public static Brush Parse(string text)
        {
            var parts = text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            Brush brush;
            if (parts.Length == 1 && parts[0].StartsWith("#"))
            {
                brush = new SolidColorBrush(ParseColor(parts[0]));
            }
            else if (parts.Length >= 3 && parts[0] == "Linear")
            {
                var stops = new GradientStopCollection(parts.Skip(3).Select(p =>
                {
                    var colorAndOffset = p.Split('@');
                    if (colorAndOffset.Length != 2)
                    {
                        throw new FormatException("Invalid gradient stop: " + p);
                    }
                    return new GradientStop(ParseColor(colorAndOffset[0]), double.Parse(colorAndOffset[1], CultureInfo.InvariantCulture));
                }));
                brush = new LinearGradientBrush(stops, ParsePoint(parts[1]), ParsePoint(parts[2]));
            }
            else
            {
                throw new FormatException("Invalid background: " + text);
            }
            brush.Freeze();
            return brush;
        }

        private static string FormatColor(Color color)
        {
            return $"#{color.A:X2}{color.R:X2}{color.G:X2}{color.B:X2}";
        }

        private static Color ParseColor(string text)
        {
            if (text.Length != 9 || text[0] != '#')
            {
                throw new FormatException("Invalid colour: " + text);
            }
            var argb = uint.Parse(text.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
        }

        private static string FormatPoint(Point point)
        {
            return point.X.ToString("R", CultureInfo.InvariantCulture) + "," + point.Y.ToString("R", CultureInfo.InvariantCulture);
        }

        private static Point ParsePoint(string text)
        {
            var xy = text.Split(',');
            if (xy.Length != 2)
            {
                throw new FormatException("Invalid point: " + text);
            }
            return new Point(double.Parse(xy[0], CultureInfo.InvariantCulture), double.Parse(xy[1], CultureInfo.InvariantCulture));
        }
    }
}
