/*
 * Makes the shared static settings slot hold this tool's settings type and exposes it with that
 * type.
 */
using DentalConfig;

namespace WorkParamConfigToolWPF
{
    public class Config : DentalConfig.ConfigBase
    {
        static Config()
        {
            // Runs before any access through this class, so the base slot holds the tool-specific
            // settings from then on.
            ApplicationSettings = new ApplicationSettingsWPCT();
        }


        public new static ApplicationSettingsWPCT ApplicationSettings
        {
            // The "as" cast yields null if something else replaced the base settings with another
            // type.
            get { return ConfigBase.ApplicationSettings as ApplicationSettingsWPCT; }
            set { ConfigBase.ApplicationSettings = value; }
        }
    }
}
