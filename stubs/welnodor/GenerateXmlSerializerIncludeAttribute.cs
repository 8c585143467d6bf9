// Stand-in for the welnodor library, written from this program's calls: marks the types that
// ConfigBase.GetXmlSerializer passes to XmlSerializer as extra types.
using System;

namespace welnodor
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false)]
    public class GenerateXmlSerializerIncludeAttribute : Attribute
    {
    }
}
