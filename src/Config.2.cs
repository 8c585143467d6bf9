using System;

using DentalConfig;

namespace WorkParamConfigToolWPF
{
    /// <summary>
    /// Applied once per assembly; Inherited = false keeps derived attribute types from counting as
    /// this kind.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, Inherited = false)]
    [System.Runtime.InteropServices.ComVisible(true)]
    public class AssemblyDentalDBProductKindAttribute : Attribute
    {
        private string _produtKind;

        public string ProductKind { get { return this._produtKind; } }

        public AssemblyDentalDBProductKindAttribute(string productKind)
        {
            this._produtKind = productKind;
        }
    }
 

    [Serializable]
    [welnodor.GenerateXmlSerializerInclude]
    public class ApplicationSettingsWPCT : DentalDB.ApplicationSettingsDB
    {
        public bool EnableExpertModeOnStartup;
        public bool MaximizeWindowOnStartUp;

        public string VendorProductNameWorkParamsConfigTool = "exoMaterialConfigurationEditor";

        public bool TriggerWarningWhenRangedParameterHasNoUnitSet = true;

        /// <summary>
        /// show a option to toggle expert mode manually in the application
        /// </summary>
        public bool ShowOptionToToggleExpertMode = true;

        /// <summary>
        /// Sets the product name and skin library after the base constructor, so these values
        /// replace whatever the base assigned.
        /// </summary>
        public ApplicationSettingsWPCT()
            : base()
        {
        this._productname = VendorProductNameWorkParamsConfigTool;
                       this.SkinDLLName = "DentalDB.Skins.dll"; 
                 }

        /// <summary>
        /// The getter always returns VendorProductNameWorkParamsConfigTool and the setter discards
        /// its value, so a loaded or assigned name never takes effect here.
        /// </summary>
        public override string VendorProductName
        {
            get
            {
                return VendorProductNameWorkParamsConfigTool;
            }
            set
            {
                //nop
            }
        }

        /// <summary>
        /// File name of the language file. This file contains the texts for the GUI that are needed for whitelabeling. Per default DentalDB-en.language to have compatibility with DentalDB
        /// </summary>
        public string LanguageFileFullNameDentalDB
        {
            get
            {
                string langFileName = System.IO.Path.GetFileName(LanguageFileFullName);
                // Only the file name is rewritten, so a directory containing the product
                // identifier stays as it is. Every occurrence of that identifier is replaced with
                // DentalDB, which makes the DentalDB language file in the same folder the lookup
                // target.
                return System.IO.Path.Combine(System.IO.Path.GetDirectoryName(LanguageFileFullName), langFileName.Replace(this.GetProductIdentifierForLanguageLookup(), "DentalDB"));
            }
        }

    }

    public class Config : ConfigBase
    {
        static Config()
        {
            ApplicationSettings = new ApplicationSettingsWPCT();
        }

        /// <summary>
        /// Returns null if the base settings were assigned an object that is not
        /// ApplicationSettingsWPCT.
        /// </summary>
        public static ApplicationSettingsWPCT ApplicationSettings
        {
            get
            {
                return ConfigBase.ApplicationSettings as ApplicationSettingsWPCT;
            }
            set
            {
                ConfigBase.ApplicationSettings = value;
            }
        }
    }
}
