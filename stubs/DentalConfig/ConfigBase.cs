// Stand-in for the DentalConfig library's ConfigBase, written from this program's calls: the
// static home of the settings, the translation table, the icon table and the colours.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Xml.Serialization;

namespace DentalConfig
{
    public class ConfigBase
    {
        private static ApplicationSettingsProviderBase _applicationSettings;
        private static readonly ConcurrentDictionary<Type, XmlSerializer> _serializers = new ConcurrentDictionary<Type, XmlSerializer>();
        private static IconTable _icon;
        private static ColorParams _colorParams;

        /// <summary>Never null: until a program installs its own settings, the DentalDB defaults stand.</summary>
        public static ApplicationSettingsProviderBase ApplicationSettings
        {
            get { return _applicationSettings ??= new DentalDB.ApplicationSettingsDB(); }
            set { _applicationSettings = value; }
        }

        public static TranslationTable Translation { get; } = new TranslationTable();

        /// <summary>Created on first use, so that code which never asks for icons never loads WPF.</summary>
        public static IconTable Icon => _icon ??= new IconTable();

        /// <summary>Created on first use, so that code which never asks for colours never loads WPF.</summary>
        public static ColorParams ColorParams => _colorParams ??= new ColorParams();

        public static bool Is64Bit => Environment.Is64BitProcess;

        /// <summary>A cached serializer that knows every type marked [GenerateXmlSerializerInclude] of the loaded assemblies.</summary>
        public static XmlSerializer GetXmlSerializer(Type type)
        {
            return _serializers.GetOrAdd(type, t => new XmlSerializer(t, IncludedTypes(t)));
        }

        private static Type[] IncludedTypes(Type root)
        {
            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic)
                .SelectMany(a =>
                {
                    try { return a.GetTypes(); }
                    catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
                })
                .Where(t => t != root && t.IsPublic && !t.IsGenericTypeDefinition
                            && t.IsDefined(typeof(welnodor.GenerateXmlSerializerIncludeAttribute), false))
                .ToArray();
        }
    }
}
