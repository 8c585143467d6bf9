/*
 * Shows the about box: vendor product name, an optional UDI label, the engine build string from
 * VersionUtil, and a mode-dependent program icon. The close button raises RequestClosing once
 * ConfirmClosing agrees. GetUDI is static, so other code can build the same identifier without
 * opening the window.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DentalConfig;
using DentalDB;
using WorkParamConfigToolWPF;

namespace WorkParamConfigToolWPF.Views
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow : UserControl, IDentalToolWindowConfirmOrRequestClosing
    {
        public event RequestClosingEvent RequestClosing;
        /// <summary>
        /// Template string for Disclaimers of 3rd party Scanners. 
        /// </summary>
        const string disclaimerThirdPartTemplate =
@"{0} is a registered trademark of {1}.
{1} is not affiliated with welnodor GmbH or its products or services.
The term {0} is referred to because this software provides the functionality to import data from the {0} scanner and does not use trademark rights of {1}.";

        /// <summary>
        /// Generates a third party trademark disclaimer based on <see cref="disclaimerThirdPartTemplate"/>. It removes the double periods with a regex replacement which occur with names that do not need a trademark. 
        /// </summary>
        static string GenerateDisclaimerScanner(string scannerName, string company)
        {
            // The regex collapses each ".." produced when a name already ends in a period. For
            // example, company "Example Inc." gives "Example Inc.." and then "Example Inc.".
            // Matches do not overlap, so "..." becomes "..".
            var s =  string.Format(disclaimerThirdPartTemplate, scannerName, company);
            s = System.Text.RegularExpressions.Regex.Replace(s, @"\.\.", ".");
            return s;
        }

        public AboutWindow()
        {
            InitializeComponent();
            // Setting the control as its own DataContext lets XAML bindings resolve against this
            // control's members.
            this.DataContext = this;

            // The three vendor values are joined with single spaces. An empty value leaves a
            // double or trailing space.
            tbProductName.Content = string.Format("{0} {1} {2}", Config.ApplicationSettings.VendorProductName, Config.ApplicationSettings.VendorProductVersion, Config.ApplicationSettings.VendorProductVersionAboutBoxExtended);

            string udi = GetUDI(true);
            // The UDI label is made visible only when the current mode yields a UDI. Otherwise it
            // keeps the visibility set in XAML.
            if (!string.IsNullOrEmpty(udi))
            {
                udiLabel.Content = udi;
                udiLabel.Visibility = System.Windows.Visibility.Visible;
            }

            tbVersion.Content = VersionUtil.EngineBuildString;

            if (DentalDB.Config.ApplicationSettings.IsClincianMode)
            {
                // The manufacturer icon must be registered before the lookup on the next line,
                // which indexes it by the same key in clinician mode.
                ConfigBase.Icon.AddIconResource("ManufacturerIcon", true);
            }
            ProgramIcon.Source = (ImageSource)ConfigBase.Icon[DentalDB.Config.ApplicationSettings.IsClincianMode ? "ManufacturerIcon" : "ApplicationIcon"];

            // The tree walk runs last, after every label, version text and icon has been assigned.
            VisualTreeConfigurator.Walk(this);
        }

        public static string GetUDI(bool withTitleString)
        {
            string dparam = "";
            // Chairside mode takes precedence when both modes are set. With neither mode set, the
            // method returns an empty string.
            if (DentalDB.Config.ApplicationSettings.ChairsideMode)
                dparam = "1011(10)";
            else if(DentalDB.Config.ApplicationSettings.ImplantPlanningMode)
                dparam = "1509(10)";
            
            if (string.IsNullOrEmpty(dparam))
                return "";

            // The mode code is inserted verbatim, and major, minor and build are zero-padded to at
            // least 2, 2 and 4 digits. Chairside mode with version 3.1.1234 ends in
            // "1011(10)A03B01E1234". A build of 10000 or more simply prints more digits.
            string udi = string.Format("(01)426052136{0}A{1:D2}B{2:D2}E{3:D4}", dparam, Assembly.GetEntryAssembly().GetName().Version.Major, Assembly.GetEntryAssembly().GetName().Version.Minor, Assembly.GetEntryAssembly().GetName().Version.Build);
            if (withTitleString)
                udi = "UDI: " + udi;
            return udi;
        }

        public bool ConfirmClosing()
        {
            return true;
        }

        #region Closing

        #region Close-Button Eventhandler

        private void bClose_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is raised when no handler is attached. ConfirmClosing here always agrees.
            if (RequestClosing != null && ConfirmClosing())
                RequestClosing(this);
        }
        #endregion Close-Button Eventhandler
        #endregion Closing
    }

}
