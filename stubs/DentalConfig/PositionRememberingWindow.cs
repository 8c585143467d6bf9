// Stand-in for the DentalConfig library's PositionRememberingWindow, written from this program's
// calls: a window that keeps its position, size and state in a per-user file named by a keyword, and
// takes them back the next time it is shown. The file is XML:
//   <WindowPosition Left="100" Top="80" Width="1200" Height="900" WindowState="Normal" />
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Xml;
using System.Xml.Linq;

namespace DentalConfig.Manage
{
    public class PositionRememberingWindow : Window
    {
        private string _keywordWindowPosition;

        /// <summary>Names the position file; set it in the constructor, before the window is shown.</summary>
        public string KeywordWindowPosition
        {
            set { _keywordWindowPosition = value; }
        }

        /// <summary>
        /// &lt;user settings directory&gt;\&lt;UserSettingsStorageDirName&gt;\windowpositions\&lt;keyword&gt;.xml,
        /// or null while no keyword is set.
        /// </summary>
        public string WindowPositionFile
        {
            get
            {
                if (string.IsNullOrEmpty(_keywordWindowPosition))
                    return null;
                var userSettingsDirectory = (ConfigBase.ApplicationSettings as DentalDB.ApplicationSettingsDB)?.UserSettingsDirectory
                                            ?? Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                return Path.Combine(userSettingsDirectory, ApplicationSettingsProviderBase.UserSettingsStorageDirName,
                    "windowpositions", _keywordWindowPosition + ".xml");
            }
        }

        /// <summary>
        /// Takes back the saved position once the window has its handle and before it is first shown
        /// (the keyword is only set after InitializeComponent, so OnInitialized is too early).
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            RestorePosition();
        }

        /// <summary>The position is saved first, even if the closing is then cancelled.</summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            SavePosition();
            base.OnClosing(e);
        }

        private void RestorePosition()
        {
            var file = WindowPositionFile;
            if (file == null || !File.Exists(file))
                return;
            XElement position;
            try
            {
                position = XDocument.Load(file).Root;
            }
            catch (Exception ex) when (ex is XmlException || ex is IOException || ex is UnauthorizedAccessException)
            {
                // A damaged position file only costs the remembered position.
                ErrorReporting.HandleException(new Exception("Window position file unreadable: " + file, ex), true);
                return;
            }
            if (position == null
                || !TryReadDouble(position, "Left", out var left) || !TryReadDouble(position, "Top", out var top)
                || !TryReadDouble(position, "Width", out var width) || !TryReadDouble(position, "Height", out var height))
            {
                return;
            }
            if (width > 0 && height > 0)
            {
                Width = width;
                Height = height;
            }
            // The position is taken only if the window's top-left part is on the screens now present.
            if (left + 50 > SystemParameters.VirtualScreenLeft
                && top >= SystemParameters.VirtualScreenTop
                && left + 50 < SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth
                && top + 30 < SystemParameters.VirtualScreenTop + SystemParameters.VirtualScreenHeight)
            {
                WindowStartupLocation = WindowStartupLocation.Manual;
                Left = left;
                Top = top;
            }
            if (Enum.TryParse<WindowState>((string)position.Attribute("WindowState"), out var state) && state == WindowState.Maximized)
                WindowState = WindowState.Maximized;
        }

        private void SavePosition()
        {
            var file = WindowPositionFile;
            if (file == null)
                return;
            // Maximized or minimized, the bounds to keep are those of the normal window.
            var bounds = WindowState == WindowState.Normal || RestoreBounds.IsEmpty
                ? new Rect(Left, Top, ActualWidth, ActualHeight)
                : RestoreBounds;
            if (double.IsNaN(bounds.Left) || double.IsNaN(bounds.Top) || bounds.Width <= 0 || bounds.Height <= 0)
                return;
            var position = new XElement("WindowPosition",
                new XAttribute("Left", bounds.Left.ToString("R", CultureInfo.InvariantCulture)),
                new XAttribute("Top", bounds.Top.ToString("R", CultureInfo.InvariantCulture)),
                new XAttribute("Width", bounds.Width.ToString("R", CultureInfo.InvariantCulture)),
                new XAttribute("Height", bounds.Height.ToString("R", CultureInfo.InvariantCulture)),
                new XAttribute("WindowState", (WindowState == WindowState.Maximized ? WindowState.Maximized : WindowState.Normal).ToString()));
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                new XDocument(position).Save(file);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                // Not being able to remember the position must not keep the window from closing.
                ErrorReporting.HandleException(new Exception("Window position not saved: " + file, ex), true);
            }
        }

        private static bool TryReadDouble(XElement element, string attribute, out double value)
        {
            return double.TryParse((string)element.Attribute(attribute), NumberStyles.Float, CultureInfo.InvariantCulture, out value)
                   && !double.IsNaN(value) && !double.IsInfinity(value);
        }
    }
}
