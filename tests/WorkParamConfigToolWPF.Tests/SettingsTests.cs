/*
 * Checks two behaviours of ApplicationSettingsWPCT. The first is how the DentalDB language file
 * path is built from LanguageDir and LanguageId. The second is that loading a settings file sets
 * ordinary values but leaves VendorProductName as it was. No configuration is opened.
 */
using System.Collections.Generic;
using System.IO;
using DentalConfig;
using DentalDB;
using Xunit;

namespace WorkParamConfigToolWPF.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void LanguageFileFullNameDentalDB_RewritesOnlyTheFileName()
        {
            var settings = new ApplicationSettingsWPCT { LanguageId = "en" };
            var product = settings.GetProductIdentifierForLanguageLookup();
            // The folder name itself contains the product identifier. The expected path shows that
            // only the file part is rewritten, to en-DentalDB.xml.
            settings.LanguageDir = Path.Combine(Path.GetTempPath(), "lang-" + product);

            Assert.Equal(Path.Combine(settings.LanguageDir, "en-DentalDB.xml"), settings.LanguageFileFullNameDentalDB);
        }

        [Fact]
        public void SettingsFile_SetsValues_ButNotTheVendorProductName()
        {
            var settings = new ApplicationSettingsWPCT();
            var productName = settings.VendorProductName;
            var file = Path.GetTempFileName();
            File.WriteAllText(file, "<ApplicationSettingsWPCT><VendorProductName>Other</VendorProductName>" +
                                    "<EnableExpertModeOnStartup>true</EnableExpertModeOnStartup><LanguageId>de</LanguageId></ApplicationSettingsWPCT>");

            // ApplicationSettingsDB is named as a type to ignore. The file's VendorProductName of
            // Other must not replace the value read before loading.
            ApplicationSettingsProviderBase.LoadOrUpdateApplicationSettings(file, settings,
                applicationSettingsTypeNamesToIgnore: new HashSet<string> { nameof(ApplicationSettingsDB) });

            Assert.Equal(productName, settings.VendorProductName);
            Assert.True(settings.EnableExpertModeOnStartup);
            Assert.Equal("de", settings.LanguageId);
        }
    }
}
