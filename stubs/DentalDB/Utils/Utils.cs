// Stand-in for the DentalDB library's utilities, written from this program's calls: the material
// filter of a configuration, the library's version, the user-defined work type order and the
// decoding of the configuration archive stored in a project file.
//
// Archive format (ConvertBase64ArchiveToBytes): the base64 text of a compressed configuration file,
// either gzip (RFC 1952, the bytes start with 1F 8B) of the file, or a zip archive (starts with
// "PK") whose first *.xml entry, else first file entry, is the file. Whitespace in the text is
// ignored. The result is the configuration file's bytes.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using DentalConfig;
using DentalDB.Base.WorkParameters.Model;
using DentalDB.DataAccess.Model;
using DentalDB.Model.Extensions;

namespace DentalDB.DentalObjects.Utils
{
    public static class Utils
    {
        /// <summary>The MaterialFilter section of the configuration; an error result when it is invalid.</summary>
        public static OpResult<MaterialFilterDefinition> GetMaterialFilter(WorkParamsInfo workParams)
        {
            try
            {
                if (workParams == null)
                {
                    throw new ArgumentNullException(nameof(workParams));
                }
                return OpResult.FromSuccess(workParams.Read(WorkParamsXml.ReadMaterialFilter));
            }
            catch (Exception e)
            {
                return OpResult.FromError<MaterialFilterDefinition>(e);
            }
        }

        /// <summary>
        /// Replaces the categories of the configuration's MaterialFilter section (the always-shown
        /// materials stay) and writes the file. A wrong pattern throws before anything changes.
        /// </summary>
        public static void SetMaterialFilterList(WorkParamsInfo workParams, IEnumerable<MaterialFilterItem> categories)
        {
            var elements = categories.Select(c => new XElement("Category",
                new XAttribute("Description", c.Description ?? ""),
                new XAttribute("Regexp", new Regex(c.Regexp ?? "").ToString()),
                new XAttribute("IsDefault", c.IsDefault))).ToList();
            workParams.Write(root =>
            {
                var section = WorkParamsXml.Section(root, WorkParamsXml.MaterialFilterSection);
                section.Elements("Category").Remove();
                section.AddFirst(elements);
            });
        }
    }

    public static class VersionUtil
    {
        /// <summary>The library's version as "major.minor.build".</summary>
        public static string EngineBuildShort
        {
            get
            {
                var version = typeof(VersionUtil).Assembly.GetName().Version ?? new Version(0, 0, 0);
                return version.ToString(3);
            }
        }
    }

    public static class ArchiveExtensions
    {
        /// <summary>
        /// The configuration file's bytes from the base64 text of its archive (format at the top of
        /// this file). With acceptUncompressed, base64 text of the plain file is accepted too;
        /// without it such text throws InvalidDataException.
        /// </summary>
        public static byte[] ConvertBase64ArchiveToBytes(this string base64Text, bool acceptUncompressed)
        {
            if (base64Text == null)
            {
                throw new ArgumentNullException(nameof(base64Text));
            }
            var data = Convert.FromBase64String(base64Text.Trim());
            if (data.Length >= 2 && data[0] == 0x1F && data[1] == 0x8B)
            {
                using (var input = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
                using (var output = new MemoryStream())
                {
                    input.CopyTo(output);
                    return output.ToArray();
                }
            }
            if (data.Length >= 4 && data[0] == 0x50 && data[1] == 0x4B && data[2] == 0x03 && data[3] == 0x04)
            {
                using (var archive = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read))
                {
                    var files = archive.Entries.Where(e => !string.IsNullOrEmpty(e.Name)).ToList();
                    var entry = files.FirstOrDefault(e => e.Name.EndsWith(".xml", StringComparison.OrdinalIgnoreCase)) ?? files.FirstOrDefault();
                    if (entry == null)
                    {
                        throw new InvalidDataException("The archive holds no file.");
                    }
                    using (var input = entry.Open())
                    using (var output = new MemoryStream())
                    {
                        input.CopyTo(output);
                        return output.ToArray();
                    }
                }
            }
            if (acceptUncompressed)
            {
                return data;
            }
            throw new InvalidDataException("The data is neither a gzip nor a zip archive.");
        }
    }
}

namespace DentalDB.DentalObjects.Utils.Comparer
{
    /// <summary>
    /// Orders work types as listed in a sort file: one work type ShortName per line. Work types not
    /// listed come after the listed ones and keep their order among themselves; without the file
    /// every work type keeps its order.
    /// </summary>
    public class WorkTypeCustomSort : IComparer<WorkType>
    {
        private readonly Dictionary<string, int> _positions = new Dictionary<string, int>();

        public WorkTypeCustomSort(string sortFilePath)
        {
            var file = sortFilePath;
            if (!string.IsNullOrEmpty(file) && !File.Exists(file) && Path.DirectorySeparatorChar != '\\')
            {
                file = file.Replace('\\', Path.DirectorySeparatorChar);
            }
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
            {
                return;
            }
            foreach (var line in File.ReadAllLines(file).Select(l => l.Trim()).Where(l => l.Length > 0))
            {
                if (!_positions.ContainsKey(line))
                {
                    _positions[line] = _positions.Count;
                }
            }
        }

        public int Compare(WorkType x, WorkType y)
        {
            return Position(x).CompareTo(Position(y));
        }

        private int Position(WorkType workType)
        {
            return workType?.ShortName != null && _positions.TryGetValue(workType.ShortName, out var position) ? position : int.MaxValue;
        }
    }
}

namespace DentalDB.Model.Extensions
{
    /// <summary>The categories of the material list and the materials shown in every category.</summary>
    public class MaterialFilterDefinition
    {
        private readonly HashSet<string> _alwaysShown;

        internal MaterialFilterDefinition(IList<MaterialFilterItem> items, IEnumerable<string> alwaysShownMaterials)
        {
            MaterialFilterList = items;
            _alwaysShown = new HashSet<string>(alwaysShownMaterials);
        }

        public IList<MaterialFilterItem> MaterialFilterList { get; private set; }

        /// <summary>True for a material listed to be shown in every category.</summary>
        public bool IsAlwaysShowMaterial(string materialShortName)
        {
            return materialShortName != null && _alwaysShown.Contains(materialShortName);
        }
    }

    /// <summary>A category of the material list: the materials whose ShortName matches Regexp.</summary>
    public class MaterialFilterItem
    {
        public MaterialFilterItem(string description, string regexp, bool isDefault)
        {
            Description = description;
            Regexp = regexp;
            IsDefault = isDefault;
        }

        public string Description { get; private set; }

        public string Regexp { get; private set; }

        /// <summary>The category selected when the list is shown.</summary>
        public bool IsDefault { get; private set; }
    }
}
