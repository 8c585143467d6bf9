using System;
using System.IO;
using System.Linq;
using DentalConfig;
using WorkParamConfigToolWPF.Utils;
using Xunit;

namespace WorkParamConfigToolWPF.Tests
{
    /// <summary>
    /// The configuration and language files that ship with the program (src/Config, src/Languages,
    /// copied to the output folder), loaded the way App and the main view model load them. The
    /// project reference to src/ copies them into this test's output folder as well.
    /// </summary>
    [Collection("Configuration")]
    public class ShippedDataTests
    {
        private static readonly string OutputDir = AppContext.BaseDirectory;

        [Fact]
        public void DefaultConfiguration_HasNamedRestorations()
        {
            var file = Path.Combine(OutputDir, "Config", "WorkParamsDB.xml");
            Assert.True(File.Exists(file), file);

            Helper.ReloadDAOFactory(file);
            var workTypes = Helper.DAOFactory.WorkTypeDAO.GetItems();

            Assert.NotEmpty(workTypes);
            Assert.All(workTypes, wt => Assert.False(string.IsNullOrWhiteSpace(wt.WorkName)));
            Assert.Contains(workTypes, wt => wt.WorkName != wt.ShortName);
            Assert.Empty(Helper.DAOFactory.MaterialDAO.GetItems());
        }

        [Fact]
        public void LanguageFiles_LoadUnderTheNamesTheSettingsGive()
        {
            var settings = new ApplicationSettingsWPCT { LanguageId = "en", LanguageDir = Path.Combine(OutputDir, "Languages") };
            var table = new TranslationTable();

            table.Load(settings.LanguageFileFullName);
            table.Load(settings.LanguageFileFullNameDentalDB);

            Assert.Equal("Error", table["Error.Title"]);
            Assert.Equal("Zirconia", table["MaterialClass.ZI"]);
            Assert.Equal("Restorations", table["DentalDB.WorkTypeGroup.Other"]);
        }
    }
}
