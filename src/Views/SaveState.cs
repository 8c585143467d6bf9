namespace WorkParamConfigToolWPF.Views
{
    using System;
    using System.Xml.Serialization;
    using welnodor;

    /// <summary>
    /// Saves state of the tool.
    /// </summary>
    [Serializable]
    [GenerateXmlSerializerInclude]
    public struct SaveState
    {
        /// <summary>
        /// Currently selected database.
        /// </summary>
        public string CurrentDatabase;

        /// <summary>
        /// Indicates whether expert mode is enabled.
        /// </summary>
        public bool ExpertModeEnabled;
    }
}
