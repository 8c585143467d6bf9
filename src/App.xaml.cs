/*
 * Starts the WPF application and wires up error handling before any other startup work. The
 * constructor first initializes error reporting and records build metadata. Unless a debugger
 * decides otherwise, it then routes dispatcher, AppDomain and unobserved task exceptions into
 * UnhandledException, and can insert a trace listener that turns Trace failures into reports or
 * exceptions. After that it loads settings files in layers, writes usage data to the registry,
 * loads translations, runs export-only command line switches and requests shutdown after them, and
 * loads icons and color files. Static flags computed from the command line and the debugger state
 * choose which handlers get installed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using DentalDB;
using DentalConfig;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using welnodor.Maintenance;
using WorkParamConfigToolWPF.Utils;
using DentalDB.DentalObjects.Utils;
using System.Diagnostics;
using Application = System.Windows.Application;
using DentalConfig.Utils;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace WorkParamConfigToolWPF
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Carries a Trace Fail message and its detail text as one exception message, so trace
        /// failures can go through the same exception reporting path as real exceptions.
        /// </summary>
        public class MyTraceFailedException : Exception
        {
            public MyTraceFailedException(string message, string detailMessage) : base("Fail: " + message + " Details:" + detailMessage)
            {
            }
        }

        /// <summary>
        /// A text writer listener whose Fail overloads report to error reporting instead of doing
        /// the base class failure behaviour; normal Write/WriteLine output still goes to the
        /// wrapped stream.
        /// </summary>
        public class MyTextWriterTraceListener : TextWriterTraceListener
        {
            public MyTextWriterTraceListener(System.IO.StreamWriter s, string name) : base(s, name)
            {
            }

            public MyTextWriterTraceListener(System.IO.Stream s, string name) : base(s, name)
            {
            }

            public override void Fail(string message)
            {
                // The one-argument overload goes through the two-argument one with empty details,
                // so both overloads end up in the same reporting call.
                Fail(message, "");
            }

            public override void Fail(string message, string detailMessage)
            {
                // Instead of the standard behavior, the failure is passed to the error reporting
                DentalConfig.ErrorReporting.HandleException(new MyTraceFailedException(message, detailMessage));
            }
        }

        /// <summary>
        /// A listener that ignores ordinary trace output and reacts only to Fail. That lets it sit
        /// in Trace.Listeners without duplicating log text.
        /// </summary>
        public class TraceListenerWhichThrowsExceptionOnFail : TraceListener
        {
            public static void InsertAsFirstTraceListener()
            {
                InsertAsFirstTraceListener(Trace.Listeners);
            }

            /// <summary>
            /// A null collection is ignored. Otherwise the listener goes in at index 0, so it sees
            /// a Fail before any other registered listener.
            /// </summary>
            public static void InsertAsFirstTraceListener(TraceListenerCollection traceListeners)
            {
                if (traceListeners == null)
                {
                    return;
                }

                traceListeners.Insert(0, new TraceListenerWhichThrowsExceptionOnFail());
            }

            /// <summary>
            /// Call is not inlined, so stack trace contains this extra call frame.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private void FailUsingErrorReportingDirectly(string message, string detailMessage)
            {
                DentalConfig.ErrorReporting.HandleException(new MyTraceFailedException(message, detailMessage));
            }

            public override void Fail(string message, string detailMessage)
            {
                // The flag is set in the App constructor right after
                // ErrorReporting.OnApplicationStartup. Until then there is nothing to report to,
                // so the failure is thrown to stop the program.
                if (!ErrorReporting_OnApplicationStartupDone)
                {
                    // If we get to a Fail or Assert before the ErrorReporting is initialized, we still need to crash 
                    throw new MyTraceFailedException(message, detailMessage);
                }
                else
                {
                    FailUsingErrorReportingDirectly(message, detailMessage);
                }
            }

            /// <summary>
            /// Write and WriteLine deliberately do nothing; only Fail matters for this listener.
            /// </summary>
            public override void Write(string message)
            {
            }

            public override void WriteLine(string message)
            {
            }
        }

        public class MyConsoleTraceListener : MyTextWriterTraceListener
        {
            /// <summary>
            /// Writes to the process standard output stream under the listener name "console", with
            /// the same Fail routing as its base class.
            /// </summary>
            public MyConsoleTraceListener() : base(Console.OpenStandardOutput(), "console")
            {
            }
        }

        /// <summary>
        /// Native check that also detects debuggers which Debugger.IsAttached (managed only) does
        /// not see.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "IsDebuggerPresent")]
        private static extern bool IsDebuggerPresent();

        /// <summary>
        /// True when a managed or native debugger is attached, unless the /DebugExceptionHandling
        /// switch asks for the normal handling anyway. Static initializers run in text order, so
        /// this value exists before the two flags further down read it.
        /// </summary>
        private static bool DebuggerIsPresent = (Debugger.IsAttached || IsDebuggerPresent()) &&
                                                !Environment.CommandLine.Contains("/DebugExceptionHandling");

        /// <summary>
        /// Turns the entry assembly's version Build number into a yyyy-MM-dd string by counting
        /// that many days from the reference day. Month and day are padded by hand, so a month of 3
        /// becomes "03" and a day of 12 stays "12".
        /// </summary>
        public static string BuildDate
        {
            get
            {
                DateTime Ref = new DateTime(2000, 1, 1);
                DateTime myDay = Ref.AddDays(Assembly.GetEntryAssembly().GetName().Version.Build);
                string s = myDay.Year.ToString() + "-";
                if (myDay.Month.ToString().Length < 2)
                {
                    s = s + "0";
                }

                s = s + myDay.Month.ToString() + "-";

                if (myDay.Day.ToString().Length < 2)
                {
                    s = s + "0";
                }

                s = s + myDay.Day.ToString();
                return s;
            }
        }

        public static string EngineBuildString
        {
            get
            {
                // Example shape: "Engine build <n> (<date>)", plus a 64-bit marker when
                // ConfigBase.Is64Bit is true. The same text is stored as error reporting metadata
                // in the constructor.
                return "Engine build " + Assembly.GetEntryAssembly().GetName().Version.Build.ToString() + " (" +
                       BuildDate + ")" + (ConfigBase.Is64Bit ? " [<64-Bit>] " : "");
            }
        }

        private void App_DispatcherUnhandledException(object sender,
            System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // Marking the exception handled keeps the dispatcher from ending the application; the
            // exception is then reported instead.
            e.Handled = true;
            UnhandledException(e.Exception);
        }

        /// <summary>
        /// Common sink for all three installed exception hooks. If reporting itself throws, a
        /// message box shows both the reporting exception and the original one, so neither is lost.
        /// </summary>
        public static void UnhandledException(Exception e)
        {
            try
            {
                DentalConfig.ErrorReporting.HandleException(e);
            }
            catch (Exception reportingException)
            {
                string exceptionMessages = "";

                // e can be null here: HandleDomainException passes ExceptionObject through an "as"
                // cast, which yields null for non-Exception objects.
                if (e != null)
                {
                    exceptionMessages = exceptionMessages + e + ":" + e.StackTrace;
                }


                SolverenMessageBox.Show(
                    ErrorReporting.ErrorOccured + "\n\n" + reportingException + " : " + exceptionMessages,
                    ErrorReporting.ErrorReportHeader);
            }
        }

        private static void TaskScheduler_UnobservedTaskException(object sender,
            UnobservedTaskExceptionEventArgs e)
        {
            App.UnhandledException(e.Exception);
        }

        private static void HandleDomainException(object sender, UnhandledExceptionEventArgs e)
        {
            App.UnhandledException(e.ExceptionObject as Exception);
        }

        /// <summary>
        /// Read by TraceListenerWhichThrowsExceptionOnFail to choose between throwing and
        /// reporting.
        /// </summary>
        static private bool ErrorReporting_OnApplicationStartupDone = false;
        /// <summary>
        /// Traced: no debugger and no switches gives true; a debugger without switches gives false;
        /// a debugger with /DebugExceptionHandling gives true; /NoDebugExceptions forces false in
        /// every case.
        /// </summary>
        internal static readonly bool ErrorReportingExceptionHandlingActive =
            (!DebuggerIsPresent || Environment.CommandLine.Contains("/DebugExceptionHandling")) &&
            !Environment.CommandLine.Contains("/NoDebugExceptions");

        /// <summary>
        /// Same conditions as ErrorReportingExceptionHandlingActive, plus /NoThrowTraceAsException.
        /// That switch keeps exception hooks active but leaves Trace failures alone.
        /// </summary>
        internal static readonly bool ErrorReportingThrowTraceAsException =
            (!DebuggerIsPresent || Environment.CommandLine.Contains("/DebugExceptionHandling")) &&
            !Environment.CommandLine.Contains("/NoDebugExceptions") &&
            !Environment.CommandLine.Contains("/NoThrowTraceAsException");

        static App()
        {
            // WPF elements default to an en-US Language for formatting. Overriding the default
            // metadata once, in the static constructor, makes bindings format numbers and dates
            // with the user's current culture.
            FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement),
                new FrameworkPropertyMetadata(
                    System.Windows.Markup.XmlLanguage.GetLanguage(
                        System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag)));
        }

        private static bool MainAdjustedListenersAlready = false;

        public App()
        {
            // Must come first: the flag set right after it switches the trace listener from
            // throwing to reporting, and later steps already log session events.
            ErrorReporting.OnApplicationStartup();
            ErrorReporting.AddMetaData("EngineBuildString", EngineBuildString);
            ErrorReporting.AddMetaData("AppType", "DentalDB");
            ErrorReporting_OnApplicationStartupDone = true;


            // Set up once with this App instance before any settings or database work.
            DAccessSynchronizer.InitMutexOnce(this);

            // we don't install any unhandled exception handling, for unhandled exceptions a debugger is attached to give the developer the possibility to find the error
            if (ErrorReportingExceptionHandlingActive)
            {
                this.DispatcherUnhandledException += App_DispatcherUnhandledException;
                AppDomain.CurrentDomain.UnhandledException += HandleDomainException;
                TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;

                // The listener is inserted only while this flag is false, so a second insertion at
                // index 0 is avoided if it was already set.
                if (!MainAdjustedListenersAlready)
                {
                    if (ErrorReportingThrowTraceAsException)
                    {
                        TraceListenerWhichThrowsExceptionOnFail.InsertAsFirstTraceListener();
                    }
                }
            }

            // we can not put this into Windows.Initialized, because then other (dependent on this changes)
            // functions which work on initialization will not be initialized properly
            LoadSettings();

            // we have to load it after loading the translation orders
            LoadLanguageFromLanguageFile();

            // An export switch does its work inside CheckCommandLineOptions. Shutdown is then
            // requested, but the constructor still goes on to load icons and colors afterwards.
            if (CheckCommandLineOptions())
            {
                Shutdown();
            }

            LoadIcons();

            LoadWorkTypeColors();
        }

        /// <summary>
        /// Loads three settings sources in sequence into the same settings object: default file,
        /// then settings file, then the per-user file. A session event after each records the
        /// language, so the log shows which file changed it.
        /// </summary>
        private void LoadSettings()
        {
            ApplicationSettingsDB applicationSettings = DentalDB.Config.ApplicationSettings;
            ErrorReporting.AddSessionEvent("Initial language " + applicationSettings.LanguageId + " - " +
                                           applicationSettings.LanguageFileFullName);

            string settingsFile;
            // The ApplicationSettingsDB type name is passed as ignored for every load, so entries
            // stored under the base settings type are skipped when filling this program's
            // settings.
            ApplicationSettingsProviderBase.LoadOrUpdateApplicationSettings(
                settingsFile = ConfigBase.ApplicationSettings.ConfigDir + "\\defaultsettings-db.xml",
                Config.ApplicationSettings, applicationSettingsTypeNamesToIgnore: new HashSet<string>()
                    {typeof(DentalDB.ApplicationSettingsDB).Name});

            ErrorReporting.AddSessionEvent($"language {applicationSettings.LanguageId} - " +
                                           $"{applicationSettings.LanguageFileFullName} after loading {settingsFile}");

            ApplicationSettingsProviderBase.LoadOrUpdateApplicationSettings(
                settingsFile = ConfigBase.ApplicationSettings.ConfigDir + "\\settings-db.xml",
                Config.ApplicationSettings, applicationSettingsTypeNamesToIgnore: new HashSet<string>()
                    {typeof(DentalDB.ApplicationSettingsDB).Name});

            ErrorReporting.AddSessionEvent($"language {applicationSettings.LanguageId} - " +
                                           $"{applicationSettings.LanguageFileFullName} after loading {settingsFile}");

            try
            {
                Assembly applicationAssembly = Assembly.GetEntryAssembly();
                if (applicationAssembly != null)
                {
                    ErrorReporting.AddSessionEvent("Checking for AssemblyDentalDBProductKindAttribute in assembly " +
                                                   applicationAssembly.Location);

                    // The attribute allows at most one instance, so only the first element is
                    // used. Its value (set in AssemblyDentalDBProductKindAttribute.cs) becomes the
                    // user settings directory name, which is set before UserSettingsFileFullName
                    // is read for the user load below.
                    AssemblyDentalDBProductKindAttribute[] attributes =
                        (AssemblyDentalDBProductKindAttribute[])applicationAssembly.GetCustomAttributes(
                            typeof(AssemblyDentalDBProductKindAttribute), true);

                    if (attributes != null && attributes.Length > 0)
                    {
                        string attributeValue = attributes[0].ProductKind;
                        ApplicationSettingsProviderBase.UserSettingsStorageDirName = attributeValue;
                        ErrorReporting.AddSessionEvent(
                            $" {nameof(AssemblyDentalDBProductKindAttribute)} found in assembly {applicationAssembly.GetName().FullName}. "
                            + $"Resolved to {attributeValue}");
                    }
                    else
                    {
                        ErrorReporting.AddSessionEvent("no AssemblyDentalDBProductKindAttribute found in assembly " +
                                                       applicationAssembly.GetName().FullName);
                    }
                }
                else
                {
                    ErrorReporting.AddSessionEvent("Entry assembly is null");
                }
            }
            catch (Exception e)
            {
                ErrorReporting.AddSessionEvent("Failed to resolve UserSettingsStorageDirName. " +
                                               e.GetExceptionMessageIncludingInnerExceptions());
            }

            try
            {
                ApplicationSettingsProviderBase.LoadOrUpdateApplicationSettings(
                    Config.ApplicationSettings.UserSettingsFileFullName,
                    Config.ApplicationSettings, applicationSettingsTypeNamesToIgnore: new HashSet<string>()
                        {typeof(DentalDB.ApplicationSettingsDB).Name});
            }
            catch (Exception e)
            {
                // A missing or unreadable user settings file only logs an event; the defaults and
                // shared settings already loaded stay in effect.
                ErrorReporting.AddSessionEvent("Failed to load the user settings. " +
                                               e.GetExceptionMessageIncludingInnerExceptions());
            }

            // Example: a skin setting "blue-db.xaml" matches the pattern and becomes
            // "blue-wpct.xaml"; names not ending in -db.xaml stay unchanged.
            if (Regex.IsMatch(DentalDB.Config.ApplicationSettings.SkinFile, "-db\\.xaml$"))
            {
                // sort of migration to skins with correct name 
                DentalDB.Config.ApplicationSettings.SkinFile =
                    DentalDB.Config.ApplicationSettings.SkinFile.Replace("-db.xaml", "-wpct.xaml");
            }

            WriteUsageDataForDongleToRegistry();
        }


        private void WriteUsageDataForDongleToRegistry()
        {
            // One UTC timestamp is used for the statistics call and every first-usage entry below,
            // so all of them agree.
            DateTime now = DateTime.UtcNow;
            string portName = "NA";
            string productIdentifier = "DONGLE_" + portName;
            string statisticsVersionSuffix = "_STATVERSION_2";
            String machineId = Environment.UserName + "_" + Environment.UserDomainName;
            using (MD5 md5 = MD5.Create())
            {
                // Hashing user name and domain gives a fixed-length id: 16 MD5 bytes become 32
                // uppercase hex characters once the dashes are removed.
                byte[] hash = md5.ComputeHash(Encoding.ASCII.GetBytes(machineId));
                machineId = BitConverter.ToString(hash).Replace("-", "").ToUpperInvariant();
            }

            // The statistics key combines product identifier, app directory hash and machine id,
            // so each install directory and user combination gets its own key.
            SolverenAppInfo._StatisticsLogUsageKey = "Software\\DentalDB\\WorkParamsConfigTool" +
                                                "\\Statistics\\" +
                                                "WorkParamsConfigTool_" +
                                                productIdentifier +
                                                "_DBAPPDIRMD5_" +
                                                Config.ApplicationSettings.AppDirHashMD5 +
                                                "_MUID_" +
                                                machineId +
                                                statisticsVersionSuffix;

            try
            {
                SolverenAppInfo.StatisticsLogStartupOfSoftware(Config.ApplicationSettings, now,
                    "WorkParamsConfigTool",
                    "WPCT", productIdentifier, machineId);

                var registry = new RegistryEditorBase("Software\\DentalDB\\WorkParamsConfigTool\\InstallPath");
                try
                {
                    // A missing value becomes 3000 through the ?? fallback, so it passes the <=
                    // 3000 test and the first-usage values are written. A stored value above 3000
                    // leaves them unchanged on later starts.
                    if ((registry.GetInt32("FIRST_USAGE_DATEINT") ?? 3000) <= 3000)
                    {
                        registry.SetInt32("FIRST_USAGE_DATEINT", SolverenAppInfo.DateTimeUtcToInt32(now));
                        registry.SetString("FIRST_USAGE_DATEUTC",
                            now.ToString("yyyy-MM-dd-HH-mm-ss",
                                System.Globalization.CultureInfo.InvariantCulture));
                    }
                    ErrorReporting.AddMetaData("FirstUsageDateAny", registry.GetString("FIRST_USAGE_DATEUTC", null));
                }
                catch
                {
                }

                registry.SetString("LAST_DBAPPDIRMD5",
                    "DBAPPDIRMD5_" + Config.ApplicationSettings.AppDirHashMD5);

                registry.SetString("LAST_DBAPPDIR", Config.ApplicationSettings.AppDir);
                registry.SetString("LAST_ENGINEBUILD",
                    Assembly.GetEntryAssembly().GetName().Version.Build.ToString() ?? "");
                registry.SetString("LAST_ENGINEBUILDSTRING",
                    DentalDB.DentalObjects.Utils.VersionUtil.EngineBuildShort);
                registry.SetString("LAST_DONGLE", portName);
                registry.SetString("LAST_VendorProductName",
                    Config.ApplicationSettings.VendorProductName);
                registry.SetString("LAST_VendorProductVersion",
                    Config.ApplicationSettings.VendorProductVersion);
            }
            catch (Exception e)
            {
            }

            // A second key, under the app directory hash, repeats the first-usage logic per
            // install location, independent of the shared key above.
            try
            {
                RegistryEditorBase registryForAppDir =
                    new RegistryEditorBase("Software\\DentalDB\\WorkParamsConfigTool\\InstallPath" +
                                           "\\DBAPPDIRMD5_" + Config.ApplicationSettings.AppDirHashMD5);

                try
                {
                    if ((registryForAppDir.GetInt32("FIRST_USAGE_DATEINT") ?? 3000) <= 3000)
                    {
                        registryForAppDir.SetInt32("FIRST_USAGE_DATEINT", SolverenAppInfo.DateTimeUtcToInt32(now));
                        registryForAppDir.SetString("FIRST_USAGE_DATEUTC",
                            now.ToString("yyyy-MM-dd-HH-mm-ss",
                                System.Globalization.CultureInfo.InvariantCulture));
                    }
                    ErrorReporting.AddMetaData("FirstUsageDateInstallPath",
                        registryForAppDir.GetString("FIRST_USAGE_DATEUTC", null));
                }
                catch
                {
                }

                registryForAppDir.SetString("DBAPPDIR", Config.ApplicationSettings.AppDir);
                registryForAppDir.SetString("LAST_DONGLE", portName);
                registryForAppDir.SetString("ENGINEBUILD",
                    Assembly.GetEntryAssembly().GetName().Version.Build.ToString() ?? "");
                registryForAppDir.SetString("ENGINEBUILDSTRING",
                    DentalDB.DentalObjects.Utils.VersionUtil.EngineBuildShort);
                registryForAppDir.SetString("VendorProductName",
                    Config.ApplicationSettings.VendorProductName);
                registryForAppDir.SetString("VendorProductVersion",
                    Config.ApplicationSettings.VendorProductVersion);
                registryForAppDir.SetBoolean("Was64Bit", ConfigBase.Is64Bit);
                registryForAppDir.SetBoolean("ModernUI", true);
                registryForAppDir.SetString("LAST_DataStoragePath",
                    Config.ApplicationSettings.DataStoragePath);
            }
            catch (Exception e)
            {
            }

            // Runs after both registry blocks whether they succeeded or not.
            SolverenAppInfo.StatisticsLogUsage("WorkParamsConfigToolStart");
            SolverenAppInfo.StatisticsLogUsage("WorkParamsConfigToolEngineBuild_" +
                                          Assembly.GetEntryAssembly().GetName().Version.Build.ToString());
        }

        /// <summary>
        /// Returns true when a command line switch requested an export, telling the constructor to
        /// shut down. The branches are exclusive, so /generateWorkParamsInfo wins over the other
        /// switches.
        /// </summary>
        private bool CheckCommandLineOptions()
        {
            // export WorkParam information in case of commandline parameter /generateWorkParamsInfo
            if (Environment.CommandLine.ToLowerInvariant().Contains("/generateWorkParamsInfo".ToLowerInvariant()))
            {
                // Each export branch first reloads the data access factory from the work params
                // database so the exports read current data.
                Helper.ReloadDAOFactory(DentalDB.Config.ApplicationSettings.WorkParamsDB);
                ExportUtil.GenerateWorkParams(false);
                return true;
            }
            else if (CommandLineOptions.GenerateDependentParamTranslation)
            {
                Helper.ReloadDAOFactory(DentalDB.Config.ApplicationSettings.WorkParamsDB);
                ExportUtil.GenerateDependentParamTranslation(false);
                return true;
            }
            else if (CommandLineOptions.IsGenerationRequired)
            {
                // metainfos in xml dokuments depend on config db, e.g. for material open values
                Helper.ReloadDAOFactory(DentalDB.Config.ApplicationSettings.WorkParamsDB);

                // GenerateAllRecoInfos turns on all four exports; otherwise each runs only under
                // its own switch.
                if (CommandLineOptions.GenerateAllRecoInfos || CommandLineOptions.GenerateRecoTypeList)
                    ExportUtil.ExportRecoTypeList(false);
                if (CommandLineOptions.GenerateAllRecoInfos || CommandLineOptions.GenerateMaterialList)
                    ExportUtil.ExportMaterialList(false);
                if (CommandLineOptions.GenerateAllRecoInfos || CommandLineOptions.GenerateMaterialParameters)
                    ExportUtil.ExportMaterialParametersList(false);
                if (CommandLineOptions.GenerateAllRecoInfos || CommandLineOptions.GenerateNumericConstructionParameters)
                    ExportUtil.ExportConstructionParameterList(false);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true only when both language files loaded, or right away when strings are shown
        /// untranslated. The constructor does not use the result.
        /// </summary>
        private static bool LoadLanguageFromLanguageFile()
        {
            if (Config.ApplicationSettings.ShowStringsUntranslated)
                return true;

            bool loadedAtLeastEnGBInlieuOfCurrentLanguageFile = false;

            var languageFiles = new List<string>()
            {
                Config.ApplicationSettings.LanguageFileFullName,
                Config.ApplicationSettings.LanguageFileFullNameDentalDB
            };
            try
            {
                // Loaded in list order. If the first file throws, the second is not loaded and the
                // result stays false.
                foreach (var languageFile in languageFiles)
                {
                    Config.Translation.Load(languageFile);
                }

                loadedAtLeastEnGBInlieuOfCurrentLanguageFile = true;
            }
            catch (FileNotFoundException e)
            {
                SolverenMessageBox.Show(@"Language file does not exist." + Environment.NewLine +
                                   String.Format("Language file name {0}", e.FileName));
            }
            catch (InvalidOperationException e)
            {
                SolverenMessageBox.Show(@"Error parsing language file." + Environment.NewLine +
                                   "Error: " + e.Message);
            }
            catch (Exception e)
            {
                SolverenMessageBox.Show(@"Unknown error proceeding language file." + Environment.NewLine +
                                   "Error: " + e.Message);
            }


            // To be able to add new subjects without breaking the Excel sheets, new subjects should take their translations also from ...\Languages\CustomTranslation\multilingual.xml
            try
            {
                // Loaded after the main files whether or not they succeeded; a missing file is
                // skipped and any error here is ignored.
                var additionalTranslationFile = Config.ApplicationSettings.LanguageDir + "\\multilingual.xml";
                if (System.IO.File.Exists(additionalTranslationFile))
                {
                    Config.Translation.Load(additionalTranslationFile);
                }
            }
            catch
            {
            }

            return loadedAtLeastEnGBInlieuOfCurrentLanguageFile;
        }

        private void LoadIcons()
        {
            string appDir = Config.ApplicationSettings.AppDir;
            List<String> dirsToLoadIconsFrom = new List<String>();

            dirsToLoadIconsFrom.Add(appDir + "\\icons");
            dirsToLoadIconsFrom.Add(appDir + "\\icons\\material");
            dirsToLoadIconsFrom.Add(appDir + "\\icons\\worktype");

            // Each directory has its own try, so one failing directory shows an info message and
            // the others still load.
            foreach (var iconDir in dirsToLoadIconsFrom)
            {
                try
                {
                    Config.Icon.Load(iconDir);
                }
                catch (Exception e)
                {
                    SolverenMessageBox.Show(
                        String.Format("    Error loading icon directory {0}." + Environment.NewLine + "    ERROR: {1}",
                            iconDir, e.Message), "Info", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
        }

        private void LoadWorkTypeColors()
        {
            List<string> filesToLoadFrom = new List<string>();
            // The default colors file loads before the custom one; either file is simply skipped
            // when missing.
            filesToLoadFrom.Add(Config.ApplicationSettings.ConfigDir + @"\defaultcolors-db.xml");
            filesToLoadFrom.Add(Config.ApplicationSettings.ConfigDir + @"\colors-db.xml");

            foreach (var fileToLoad in filesToLoadFrom)
            {
                if (File.Exists(fileToLoad))
                    Config.ColorParams.Load(fileToLoad);
            }
        }
    }
}
