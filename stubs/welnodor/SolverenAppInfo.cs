// Stand-in for the welnodor library's SolverenAppInfo, written from this program's calls: usage
// statistics of the program, kept as values under the HKEY_CURRENT_USER key _StatisticsLogUsageKey.
using System;
using System.Globalization;
using DentalConfig;

namespace welnodor.Maintenance
{
    public static class SolverenAppInfo
    {
        private static readonly object _lock = new object();

        /// <summary>The key below HKEY_CURRENT_USER that the statistics go to; nothing is logged while it is not set.</summary>
        public static string _StatisticsLogUsageKey;

        /// <summary>
        /// Counts the start ("Startup" value) and records the first and last start date and who started
        /// what. Where there is no registry it throws.
        /// </summary>
        public static void StatisticsLogStartupOfSoftware(ApplicationSettingsProviderBase settings, DateTime utcNow,
            string app, string shortName, string productIdentifier, string machineId)
        {
            if (string.IsNullOrEmpty(_StatisticsLogUsageKey))
                return;
            lock (_lock)
            {
                var registry = new RegistryEditorBase(_StatisticsLogUsageKey);
                var dateInt = DateTimeUtcToInt32(utcNow);
                var dateText = utcNow.ToString("yyyy-MM-dd-HH-mm-ss", CultureInfo.InvariantCulture);
                if (registry.GetInt32("FIRST_START_DATEINT") == null)
                {
                    registry.SetInt32("FIRST_START_DATEINT", dateInt);
                    registry.SetString("FIRST_START_DATEUTC", dateText);
                }
                registry.SetInt32("LAST_START_DATEINT", dateInt);
                registry.SetString("LAST_START_DATEUTC", dateText);
                registry.SetString("APP", app);
                registry.SetString("APP_SHORTNAME", shortName);
                registry.SetString("PRODUCT_IDENTIFIER", productIdentifier);
                registry.SetString("MACHINE_ID", machineId);
                registry.SetString("APPDIR", settings?.AppDir);
                Increment(registry, "Startup");
            }
        }

        /// <summary>
        /// Adds one to the counter value named by the feature. It never throws where there is no
        /// registry (not Windows), because callers log usage outside any try/catch.
        /// </summary>
        public static void StatisticsLogUsage(string feature)
        {
            if (!OperatingSystem.IsWindows() || string.IsNullOrEmpty(_StatisticsLogUsageKey) || string.IsNullOrEmpty(feature))
                return;
            lock (_lock)
                Increment(new RegistryEditorBase(_StatisticsLogUsageKey), feature);
        }

        /// <summary>The UTC date as the number yyyyMMdd, e.g. 20240131.</summary>
        public static int DateTimeUtcToInt32(DateTime dateTime)
        {
            var utc = dateTime.Kind == DateTimeKind.Local ? dateTime.ToUniversalTime() : dateTime;
            return utc.Year * 10000 + utc.Month * 100 + utc.Day;
        }

        private static void Increment(RegistryEditorBase registry, string name)
        {
            var count = registry.GetInt32(name) ?? 0;
            registry.SetInt32(name, count == int.MaxValue ? count : count + 1);
        }
    }
}
