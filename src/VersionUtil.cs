/*
 * Formats the entry assembly's version for display as window titles, about-box text and short
 * build tags. Each property reads the version afresh through Assembly.GetEntryAssembly and mixes
 * in application settings and build flags, so results can change if those settings change at
 * runtime. The composite strings ProductName, EngineBuildShort and EngineBuildString reuse the
 * smaller properties BuildDate, ProductVersionStringForDisplay,
 * ProductVersionStringForDisplayPrefixOnly and ProductVersionStringForDisplayShort. No state is
 * kept between calls.
 */
using DentalConfig;
using System;
using System.Reflection;

namespace WorkParamConfigToolWPF
{
    public class VersionUtil
    {
        public static string BuildDate
        {
            get
            {
                // The Build part of the version is read as a day count from 2000-01-01. For
                // example, build 0 gives 2000-01-01 and build 31 gives 2000-02-01.
                System.DateTime firstDay = new System.DateTime(2000, 1, 1);
                System.DateTime buildDay = firstDay.AddDays(Assembly.GetEntryAssembly().GetName().Version.Build);
                // Fix TFS ID 282119: The Japanese definition for date and time is not supported
                string sBuildDate = buildDay.Year.ToString() + "-";
                // A single-digit month or day gets a leading zero. Month 2 becomes "02", so build
                // 31 yields "2000-02-01".
                if (buildDay.Month.ToString().Length < 2)
                    sBuildDate += "0";
                sBuildDate += buildDay.Month.ToString() + "-";
                if (buildDay.Day.ToString().Length < 2)
                    sBuildDate += "0";
                sBuildDate += buildDay.Day.ToString();
                return sBuildDate;
            }
        }
        public static string ProductName
        {
            get
            {
                // The version part inside the brackets depends on ShowFullVersionNumber. With
                // version 3.1, when it is on, the part is "Version 3.1 ". When it is off, the part
                // is "Internal- " for BuildNumberDay 0 and empty otherwise. The trailing space is
                // added only when the part is non-empty.
                String prodVersionString = "";
                if (Config.ApplicationSettings.ShowFullVersionNumber)
                    prodVersionString = ProductVersionStringForDisplay + " ";
                else
                {
                    prodVersionString = ProductVersionStringForDisplayPrefixOnly;
                    if (!String.IsNullOrEmpty(prodVersionString))
                        prodVersionString += " ";
                }

                String buildNumberString = "";
                if (Config.ApplicationSettings.ShowVendorProductVersionInWindowTitle && !String.IsNullOrEmpty(Config.ApplicationSettings.VendorProductVersion))
                    buildNumberString += " " + Config.ApplicationSettings.VendorProductVersion;

                // For build 1234 with the full number shown and nothing else set, this gives
                // VendorProductName + " [Version 3.1 Engine build 1234]". On 64-bit a " [<64-Bit>]
                // " tag is appended.
                return Config.ApplicationSettings.VendorProductName + buildNumberString + " [" + prodVersionString + "Engine build " + Assembly.GetEntryAssembly().GetName().Version.Build.ToString() + "]" + (Config.Is64Bit ? " [<64-Bit>] " : "");
            }
        }
        public static string EngineBuildShort
        {
            get
            {
                String internalBuildString = "";

                // At most one suffix letter is chosen. "i" wins over every other flag. A null
                // IsPrototypeRelease counts as false. In the internal or prototype case, no letter
                // is added when the version tag is empty.
                if (DentalDB.ApplicationSettingsDB.IsBuildWithoutBuildSystem)
                    internalBuildString += "i"; // not built with cruise control (eg by developer locally)
                else if (Config.ApplicationSettings.IsInternalOrPrototypeVersion || Config.ApplicationSettings.IsPrototypeRelease.GetValueOrDefault(false))
                {
                    if (!String.IsNullOrEmpty(DentalDB.ApplicationSettingsDB.InternalOrPrototypeVersionTagDefault))
                    {
                        if (DentalDB.ApplicationSettingsDB.IsBuildFromReleaseBranch)
                            internalBuildString += "r";
                        else if (DentalDB.ApplicationSettingsDB.IsBuildFromReleaseTestBranch)
                            internalBuildString += "t";
                        else 
                            internalBuildString += "p";
                    }
                }
                String prodBuildString = Assembly.GetEntryAssembly().GetName().Version.Build.ToString() + (Config.Is64Bit ? "/64" : "");
                if (Config.ApplicationSettings.ShowFullVersionNumber)
                    prodBuildString = ProductVersionStringForDisplayShort + "-" + prodBuildString;
                // The result is the build number, then an optional "/64", then the suffix letter.
                // With the full version number it is prefixed by the short version. Example:
                // v3.1-1234/64r.
                return prodBuildString + internalBuildString;
            }
        }

        public static string EngineBuildString
        {
            get
            {
                string possiblePrototypeString = "";
                // The tag is appended as " (TAG)" only for internal or prototype builds that have
                // a non-empty tag.
                if (Config.ApplicationSettings.IsInternalOrPrototypeVersion || Config.ApplicationSettings.IsPrototypeRelease.GetValueOrDefault(false))
                {
                    if (!String.IsNullOrEmpty(DentalDB.ApplicationSettingsDB.InternalOrPrototypeVersionTagDefault))
                    {
                        possiblePrototypeString = possiblePrototypeString + " (" + DentalDB.ApplicationSettingsDB.InternalOrPrototypeVersionTagDefault + ")";
                    }

                }

                // Spaces are joined as written, so runs of two or three spaces can appear between
                // the parts. For example, the 64-bit tag ends with a space and another " " follows
                // it.
                String prodBuildString = "Engine build " + Assembly.GetEntryAssembly().GetName().Version.Build.ToString() + " (" + BuildDate + ")" + (Config.Is64Bit ? " [<64-Bit>] " : "") + " " + possiblePrototypeString;
                if (Config.ApplicationSettings.ShowFullVersionNumber)
                    prodBuildString = ProductVersionStringForDisplay + " " + prodBuildString;
                else
                    prodBuildString = ProductVersionStringForDisplayPrefixOnly + " " + prodBuildString;
                return prodBuildString;
            }
        }
        /// <summary>
        /// This string is normally appended to the build version number, whose format is <Major ver>.<Minor ver>.<build number>.<revision number>
        /// </summary>
        public static string ProductVersionStringForDisplayPrefixOnly
        {
            get
            {
                var s = "";
                // BuildNumberDay 0 selects the "Internal-" prefix. This prefix is shared by
                // ProductName, EngineBuildString and ProductVersionStringForDisplay.
                if (BuildInfo.BuildNumberDay == 0)
                    s = "Internal-"; // only for Internal builds, no hard coded build numbers
                return s;
            }
        }
        /// <summary>
        /// This string is normally appended to the build version number, whose format is <Major ver>.<Minor ver>.<build number>.<revision number>
        /// </summary>
        public static string ProductVersionStringForDisplay
        {
            get
            {
                return ProductVersionStringForDisplayPrefixOnly + "Version " +
                    Assembly.GetEntryAssembly().GetName().Version.Major.ToString() + "." + Assembly.GetEntryAssembly().GetName().Version.Minor.ToString();
            }
        }
        public static string ProductVersionStringForDisplayShort
        {
            get
            {
                // Unlike ProductVersionStringForDisplay, this never carries the "Internal-"
                // prefix. Version 3.1 gives "v3.1".
                return "v" + Assembly.GetEntryAssembly().GetName().Version.Major.ToString() + "." + Assembly.GetEntryAssembly().GetName().Version.Minor.ToString();
            }
        }
    }
}
