/*
 * Settings type for this tool, layered on the shared database settings. It adds serializable
 * startup and UI flags and pins the vendor product name to this tool's value. It also derives a
 * second language file path, which App loads after the main language file.
 */
using System;
using System.IO;
using DentalDB;
using Path = System.IO.Path;


namespace WorkParamConfigToolWPF
{
    [global::System.Serializable]
    [welnodor.GenerateXmlSerializerIncludeAttribute]
    public class ApplicationSettingsWPCT : DentalDB.ApplicationSettingsDB
    {
        public String VendorProductNameWorkParamsConfigTool = "solverenMaterialConfigurationEditor";

        public bool EnableExpertModeOnStartup = false;

        public bool MaximizeWindowOnStartUp = false;

        public bool TriggerWarningWhenRangedParameterHasNoUnitSet = true;

        public bool ShowOptionToToggleExpertMode = true;

        public ApplicationSettingsWPCT()
        {
            // Field initializers run before the constructor body, so this copies the field's
            // initial value.
            _productname = VendorProductNameWorkParamsConfigTool;
            SkinDLLName = "DentalDB.Skins.dll";
        }


        public override string VendorProductName
        {
            get { return VendorProductNameWorkParamsConfigTool; }
            // The setter discards values, so loading settings cannot change the product name the
            // getter reports.
            set { }
        }

        public string LanguageFileFullNameDentalDB
        {
            get
            {
                // Keeps the directory and swaps the product identifier in the file name for
                // "DentalDB". A name without the identifier comes back unchanged.
                string LanguageFileFullNameDentalDB =
                    System.IO.Path.GetFileName(LanguageFileFullName);
                LanguageFileFullNameDentalDB = Path.Combine(
                    Path.GetDirectoryName(LanguageFileFullName),
                    LanguageFileFullNameDentalDB.Replace(GetProductIdentifierForLanguageLookup(),
                        "DentalDB"));
                return LanguageFileFullNameDentalDB;
            }
        }
    }
}
