// Stand-in for the DentalConfig library's ErrorReporting, written from this program's calls: it
// keeps the metadata and session events of this run and writes each report, with them, to the
// error log in the temporary folder; unless the caller reports silently, a running WPF program
// also shows the report in a message box.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using DentalConfig.Utils;

namespace DentalConfig
{
    public static class ErrorReporting
    {
        private static readonly Dictionary<string, string> _metaData = new Dictionary<string, string>();
        private static readonly List<string> _sessionEvents = new List<string>();

        public static string ErrorReportHeader => "Error report";

        /// <summary>The text of the last report, or "" while none was made.</summary>
        public static string ErrorOccured { get; private set; } = "";

        public static string LogFile => Path.Combine(Path.GetTempPath(), "WorkParamConfigToolWPF-errors.log");

        public static void OnApplicationStartup()
        {
            lock (_sessionEvents)
            {
                _metaData.Clear();
                _sessionEvents.Clear();
                ErrorOccured = "";
            }
            AddSessionEvent("Application startup");
        }

        public static void AddMetaData(string key, string value)
        {
            lock (_sessionEvents)
                _metaData[key] = value;
        }

        public static void AddSessionEvent(string text)
        {
            lock (_sessionEvents)
                _sessionEvents.Add(DateTime.Now.ToString("HH:mm:ss ") + text);
        }

        public static void HandleException(Exception e)
        {
            HandleException(e, null, false);
        }

        public static void HandleException(Exception e, string context)
        {
            HandleException(e, context, false);
        }

        /// <param name="silent">true: the caller shows its own message.</param>
        public static void HandleException(Exception e, bool silent)
        {
            HandleException(e, null, silent);
        }

        private static void HandleException(Exception e, string context, bool silent)
        {
            var report = new StringBuilder();
            lock (_sessionEvents)
            {
                report.AppendLine($"{ErrorReportHeader} {DateTime.Now:yyyy-MM-dd HH:mm:ss}");
                if (context != null)
                    report.AppendLine(context);
                report.AppendLine(e?.GetExceptionMessageIncludingInnerExceptions() ?? "Unknown error");
                report.AppendLine(e?.ToString() ?? "");
                foreach (var entry in _metaData)
                    report.AppendLine($"{entry.Key}: {entry.Value}");
                foreach (var sessionEvent in _sessionEvents)
                    report.AppendLine(sessionEvent);
                ErrorOccured = report.ToString();
            }
            File.AppendAllText(LogFile, report.ToString() + Environment.NewLine);
            if (!silent && IsWpfLoaded())
                ShowReport(report.ToString());
        }

        /// <summary>
        /// Checked without naming a WPF type, so that code running without WPF (tests) never loads it.
        /// </summary>
        private static bool IsWpfLoaded()
        {
            return AppDomain.CurrentDomain.GetAssemblies().Any(a => a.GetName().Name == "PresentationFramework");
        }

        /// <summary>Kept apart (not inlined) because it names WPF types; shows only in a running application.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ShowReport(string report)
        {
            if (System.Windows.Application.Current != null)
                SolverenMessageBox.Show(report, ErrorReportHeader);
        }
    }
}
