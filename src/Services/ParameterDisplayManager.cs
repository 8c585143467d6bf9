using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DentalDB.Base.WorkParameters.Model.Treatment.Parameters;
using DentalDB.DentalObjects.Model.Treatment.Parameters;
using DentalDB.DentalObjects.Model.Treatment.Parameters.Dependent;
using WorkParamConfigToolWPF.Utils;

namespace WorkParamConfigToolWPF.Services
{
    /// <summary>
    /// Keeps the display mode of each textual and dependent textual parameter of the open
    /// configuration, in a file beside it (&lt;configuration file&gt;.display). Changes stay in
    /// memory until SaveChanges writes them.
    /// </summary>
    public class ParameterDisplayManager : IParameterDisplayManager
    {
        private const string DependentPrefix = "dependent:";

        private Dictionary<string, ParameterDisplayMode> _modes = new Dictionary<string, ParameterDisplayMode>();
        private string _loadedFile;

        public IParameterDisplayEntry GetEntry(TextualParameter parameter)
        {
            return new Entry(this, parameter.ShortName);
        }

        public IParameterDisplayEntry GetEntry(DependentTextualParameter parameter)
        {
            return new Entry(this, DependentPrefix + parameter.ShortName);
        }

        public void SaveChanges(IEnumerable<string> allParameterNames)
        {
            var names = new HashSet<string>(allParameterNames);
            var modes = Modes;
            foreach (var key in modes.Keys.Where(k => !names.Contains(k.StartsWith(DependentPrefix) ? k.Substring(DependentPrefix.Length) : k)).ToList())
            {
                modes.Remove(key);
            }
            new XElement("ParameterDisplayModes",
                    modes.Select(m => new XElement("Parameter", new XAttribute("Key", m.Key), new XAttribute("Mode", m.Value))))
                .Save(_loadedFile);
        }

        private static string DisplayFile =>
            (Helper.GetWorkParamsDBPath() ?? DentalDB.Config.ApplicationSettings.WorkParamsDB) + ".display";

        /// <summary>The modes of the open configuration, read again when another one was opened.</summary>
        private Dictionary<string, ParameterDisplayMode> Modes
        {
            get
            {
                var file = DisplayFile;
                if (file != _loadedFile)
                {
                    _loadedFile = file;
                    _modes = File.Exists(file)
                        ? XElement.Load(file).Elements("Parameter").ToDictionary(
                            e => (string)e.Attribute("Key"),
                            e => Enum.Parse<ParameterDisplayMode>((string)e.Attribute("Mode")))
                        : new Dictionary<string, ParameterDisplayMode>();
                }
                return _modes;
            }
        }

        private class Entry : IParameterDisplayEntry
        {
            private readonly ParameterDisplayManager _manager;
            private readonly string _key;

            public Entry(ParameterDisplayManager manager, string key)
            {
                _manager = manager;
                _key = key;
            }

            public ParameterDisplayMode DisplayMode =>
                _manager.Modes.TryGetValue(_key, out var mode) ? mode : ParameterDisplayMode.Default;

            public void Update(ParameterDisplayMode displayMode)
            {
                _manager.Modes[_key] = displayMode;
            }

            public void Delete()
            {
                _manager.Modes.Remove(_key);
            }
        }
    }
}
