// Stand-in for the DentalDB library's settings, written from this program's calls. Folders:
// AppDir = the running program's folder, ConfigDir = AppDir\Config, LanguageDir = AppDir\Languages,
// user settings under the user's application-data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;
using DentalConfig;

namespace DentalDB
{
    public enum WorkTypeSortOrder
    {
        AsDefined,
        UserDefined,
        OptAlphabetically
    }

    [Serializable]
    public class ApplicationSettingsDB : ApplicationSettingsProviderBase
    {
        public static bool IsBuildWithoutBuildSystem => false;
        public static bool IsBuildFromReleaseBranch => true;
        public static bool IsBuildFromReleaseTestBranch => false;
        public static string InternalOrPrototypeVersionTagDefault => "";

        protected string _productname = "DentalDB";
        private string _languageDir;
        private string _workParamsDB;

        public string LanguageId = "en";
        public string DataStoragePath = "";
        public string SkinDLLName = "";
        public string SkinFile = "";
        public bool LoadBaseSkin = true;
        public bool NoSkin = false;
        public bool ShowStringsUntranslated = false;
        public bool ShowFullVersionNumber = false;
        public bool ShowVendorProductVersionInWindowTitle = false;
        public bool IsInternalOrPrototypeVersion = false;
        public bool? IsPrototypeRelease = null;
        public string VendorProductVersion = "";
        public string VendorProductVersionAboutBoxExtended = "";
        public bool JawMotionShowMovementMarkerScanSelectionEffective = true;
        public WorkTypeSortOrder WorkTypeSortOrder = WorkTypeSortOrder.AsDefined;
        public bool ChairsideMode = false;
        public bool ImplantPlanningMode = false;
        public bool IsClincianMode = false;
        public int JobCustomInfoFieldHistorySize = 10;

        public virtual string VendorProductName
        {
            get { return _productname; }
            set { _productname = value; }
        }

        [XmlIgnore]
        public string VendorProductNameAndVersion =>
            string.IsNullOrEmpty(VendorProductVersion) ? VendorProductName : VendorProductName + " " + VendorProductVersion;

        [XmlIgnore]
        public string AppDirHashMD5
        {
            get
            {
                using (var md5 = MD5.Create())
                    return Convert.ToHexString(md5.ComputeHash(Encoding.UTF8.GetBytes(AppDir.ToLowerInvariant())));
            }
        }

        public string LanguageDir
        {
            get { return _languageDir ?? Path.Combine(AppDir, "Languages"); }
            set { _languageDir = value; }
        }

        /// <summary>LanguageDir\&lt;LanguageId&gt;-&lt;product identifier&gt;.xml</summary>
        [XmlIgnore]
        public string LanguageFileFullName => Path.Combine(LanguageDir, LanguageId + "-" + GetProductIdentifierForLanguageLookup() + ".xml");

        public string GetProductIdentifierForLanguageLookup()
        {
            return _productname;
        }

        [XmlIgnore]
        public string SkinDir => Path.Combine(AppDir, "Skins");

        [XmlIgnore]
        public string UserSettingsDirectory =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DentalDB");

        [XmlIgnore]
        public string UserSettingsFileFullName => Path.Combine(UserSettingsDirectory, UserSettingsStorageDirName, "settings-db.xml");

        [XmlIgnore]
        public string WorkTypeGroupDefFileFullName => Path.Combine(ConfigDir, "worktypegroups.xml");

        /// <summary>The open configuration file: a full path, or a file name in ConfigDir.</summary>
        public string WorkParamsDB
        {
            get
            {
                var file = _workParamsDB ?? "WorkParamsDB.xml";
                return Path.IsPathRooted(file) ? file : Path.Combine(ConfigDir, file);
            }
            set { _workParamsDB = value; }
        }

        /// <summary>
        /// The WorkParamsDB*.xml files beside WorkParamsDB when read: key "" for WorkParamsDB.xml,
        /// key &lt;Name&gt; for WorkParamsDB-&lt;Name&gt;.xml.
        /// </summary>
        [XmlIgnore]
        public List<KeyValuePair<string, string>> LocalWorkParamsDBList
        {
            get
            {
                var directory = Path.GetDirectoryName(WorkParamsDB);
                if (!Directory.Exists(directory))
                    return new List<KeyValuePair<string, string>>();
                return Directory.GetFiles(directory, "WorkParamsDB*.xml")
                    .Select(path => (path, name: Path.GetFileNameWithoutExtension(path)))
                    .Where(f => f.name == "WorkParamsDB" || f.name.StartsWith("WorkParamsDB-"))
                    .OrderBy(f => f.name, StringComparer.OrdinalIgnoreCase)
                    .Select(f => new KeyValuePair<string, string>(f.name == "WorkParamsDB" ? "" : f.name.Substring("WorkParamsDB-".Length), f.path))
                    .ToList();
            }
        }
    }

    /// <summary>The DentalDB view of the settings: the same object as ConfigBase.ApplicationSettings.</summary>
    public class Config : ConfigBase
    {
        public new static ApplicationSettingsDB ApplicationSettings => ConfigBase.ApplicationSettings as ApplicationSettingsDB;
    }
}
