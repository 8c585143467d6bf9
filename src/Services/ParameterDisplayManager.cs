/*
 * GetEntry hands out a new Entry on each call, and the Entry reads its key through a delegate
 * every time, so a parameter that gets a short name later is then filed under that name. Named
 * modes live in the dictionary returned by Modes, which is loaded lazily from the display file of
 * the open configuration. Modes of unnamed parameters wait in _unnamed. SaveChanges moves waiting
 * modes that now have a key into the named ones, drops keys whose parameter is gone and writes the
 * XML.
 */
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
    /// memory until SaveChanges writes them. A new parameter has no short name yet: its mode is
    /// kept with the parameter object and filed under its name when it has one.
    /// </summary>
    public class ParameterDisplayManager : IParameterDisplayManager
    {
        /// <summary>
        /// Put before the short name of a dependent parameter so it cannot share a key with a
        /// textual parameter of the same name, e.g. "dependent:Color" beside "Color".
        /// </summary>
        private const string DependentPrefix = "dependent:";

        private Dictionary<string, ParameterDisplayMode> _modes = new Dictionary<string, ParameterDisplayMode>();
        /// <summary>
        /// Keyed by the parameter object itself, compared by reference, since an unnamed parameter
        /// has nothing else to tell it apart. The Entry is kept so its key can be asked for again
        /// at saving.
        /// </summary>
        private readonly Dictionary<object, (Entry Entry, ParameterDisplayMode Mode)> _unnamed =
            new Dictionary<object, (Entry, ParameterDisplayMode)>(ReferenceEqualityComparer.Instance);
        /// <summary>
        /// The display file the current _modes belong to, and the file SaveChanges writes.
        /// </summary>
        private string _loadedFile;

        public IParameterDisplayEntry GetEntry(TextualParameter parameter)
        {
            return new Entry(this, parameter, () => parameter.ShortName);
        }

        public IParameterDisplayEntry GetEntry(DependentTextualParameter parameter)
        {
            return new Entry(this, parameter, () => parameter.ShortName == null ? null : DependentPrefix + parameter.ShortName);
        }

        public void SaveChanges(IEnumerable<string> allParameterNames)
        {
            var names = new HashSet<string>(allParameterNames);
            // Reading Modes first also sets _loadedFile to the current display file, which the
            // save at the end writes to.
            var modes = Modes;
            foreach (var unnamed in _unnamed.Where(u => u.Value.Entry.Key != null).ToList())
            {
                modes[unnamed.Value.Entry.Key] = unnamed.Value.Mode;
                _unnamed.Remove(unnamed.Key);
            }
            // ToList takes a snapshot so keys can be removed while looping. The prefix is stripped
            // before the lookup, so the names given are plain short names: "dependent:Color" stays
            // when "Color" is among them.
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
                    // Switching configuration drops unsaved changes of the former one. A Mode text
                    // that is not a ParameterDisplayMode makes Enum.Parse throw, and a repeated
                    // Key makes ToDictionary throw.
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
            private readonly object _parameter;
            private readonly Func<string> _key;

            public Entry(ParameterDisplayManager manager, object parameter, Func<string> key)
            {
                _manager = manager;
                _parameter = parameter;
                _key = key;
            }

            /// <summary>Null while the parameter has no short name.</summary>
            public string Key => _key();

            public ParameterDisplayMode DisplayMode
            {
                get
                {
                    // Without a stored mode, named or waiting, the result is Default.
                    if (Key == null)
                        return _manager._unnamed.TryGetValue(_parameter, out var unnamed) ? unnamed.Mode : ParameterDisplayMode.Default;
                    return _manager.Modes.TryGetValue(Key, out var mode) ? mode : ParameterDisplayMode.Default;
                }
            }

            public void Update(ParameterDisplayMode displayMode)
            {
                // The Entry goes with the mode so SaveChanges can file it once the parameter has a
                // short name.
                if (Key == null)
                    _manager._unnamed[_parameter] = (this, displayMode);
                else
                    _manager.Modes[Key] = displayMode;
            }

            public void Delete()
            {
                if (Key == null)
                    _manager._unnamed.Remove(_parameter);
                else
                    _manager.Modes.Remove(Key);
            }
        }
    }
}
