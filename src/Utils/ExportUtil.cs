/*
 * Each export queries the DAOs, shapes the result as an XElement tree and hands it to Write. Write
 * finds the export folder afresh and saves the file over any earlier one. When asked, it also
 * sends the file path with OPEN_EXPLORER_TOKEN through the MVVM Light messenger. Material lists go
 * through SortBy, so their order follows WorkParamsInfo.Default's sort order. GenerateWorkParams
 * pairs every parameter with the work type entries found by FindEntry and the work definition
 * entries from DefinitionEntry, and ValueAttributes turns each entry into attributes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using DentalDB.Base.WorkParameters.Model;
using DentalDB.Base.WorkParameters.Model.Materials;
using DentalDB.Base.WorkParameters.Model.Treatment.Parameters;
using DentalDB.DataAccess.Model;
using DentalDB.DentalObjects.Model.Treatment.Parameters.Dependent;
using GalaSoft.MvvmLight.Messaging;
using welnodor;

namespace WorkParamConfigToolWPF.Utils
{
    /// <summary>
    /// Exports of the open configuration (Helper.DAOFactory, WorkParamsInfo.Default) as XML files
    /// with fixed names in the folder "Export" beside the configuration file. The bool of each
    /// export is true from the main window's buttons, which then show the written file in Explorer,
    /// and false from the command line, which shows nothing. ExportMaterialImages is only called
    /// from buttons: its bool chooses the used images only, and it always shows the folder.
    /// </summary>
    public static class ExportUtil
    {
        /// <summary>
        /// Fixed names: each run replaces the file the last run of the same export wrote.
        /// </summary>
        private const string RecoTypeListFile = "RecoTypeList.xml";
        private const string MaterialListFile = "MaterialList.xml";
        private const string MaterialParametersListFile = "MaterialParametersList.xml";
        private const string ConstructionParameterListFile = "ConstructionParameterList.xml";
        private const string MaterialClassInfoFile = "MaterialClassInfo.xml";
        private const string WorkParamsFile = "WorkParamsInfo.xml";
        private const string DependentParamTranslationFile = "DependentParamTranslation.xml";
        private const string ReorderedMaterialConfigurationFile = "ReorderedMaterialConfiguration.xml";
        private const string ImagesFolder = "Images";

        /// <summary>The folder "Export" beside the open configuration file, made when missing.</summary>
        private static string ExportFolder
        {
            get
            {
                var configuration = Helper.GetWorkParamsDBPath() ?? DentalDB.Config.ApplicationSettings.WorkParamsDB;
                // CreateDirectory returns the folder also when it already exists. A configuration
                // path without a folder part gives an "Export" folder relative to the working
                // directory.
                return Directory.CreateDirectory(Path.Combine(Path.GetDirectoryName(configuration), "Export")).FullName;
            }
        }

        /// <summary>The four exports of the command line's /GenerateAllRecoInfos; shows their folder once.</summary>
        public static void ExportAllRecoInfos(bool showResult)
        {
            // Each part is written without showing it, so Explorer opens at most once, on the
            // folder.
            ExportRecoTypeList(false);
            ExportMaterialList(false);
            ExportMaterialParametersList(false);
            ExportConstructionParameterList(false);
            if (showResult)
            {
                // Shows the Export folder itself instead of one of the four files.
                Messenger.Default.Send(new NotificationMessage(ExportFolder), Helper.OPEN_EXPLORER_TOKEN);
            }
        }

        public static void ExportRecoTypeList(bool showResult)
        {
            // Every attribute needs a value: XAttribute throws on null, so a work type with a null
            // ShortName or WorkName stops the whole export. Bools are written as "true" or
            // "false".
            Write(RecoTypeListFile, showResult, new XElement("WorkTypes",
                Helper.DAOFactory.WorkTypeDAO.GetItems().Select(wt => new XElement("WorkType",
                    new XAttribute("ShortName", wt.ShortName),
                    new XAttribute("Name", wt.WorkName),
                    new XAttribute("ConnectorPossible", wt.ConnectorPossible),
                    new XAttribute("AutoConnector", wt.AutoConnector),
                    new XAttribute("ConnectorCanConnectThrough", wt.ConnectorCanConnectThrough),
                    new XAttribute("SeparateGingivaScanPossible", wt.SeparateGingivaScanPossible),
                    new XAttribute("ExcludeInMultiDieMode", wt.ExcludeInMultiDieMode),
                    new XAttribute("RequiresAdvancedModule", wt.RequiresAdvancedModule)))));
        }

        public static void ExportMaterialList(bool showResult)
        {
            Write(MaterialListFile, showResult, new XElement("Materials",
                SortedMaterials().Select(m => new XElement("Material",
                    new XAttribute("ShortName", m.ShortName),
                    new XAttribute("Name", m.FullName),
                    new XAttribute("ImageName", m.ImageName ?? ""),
                    (m.CompatibleMaterialIds ?? new List<string>()).Select(id => new XElement("MaterialClass", id))))));
        }

        public static void ExportMaterialParametersList(bool showResult)
        {
            Write(MaterialParametersListFile, showResult, new XElement("MaterialParameters",
                SortedMaterials().Select(m => new XElement("Material",
                    new XAttribute("ShortName", m.ShortName),
                    new XAttribute("Name", m.FullName),
                    m.MaterialParameters.Select(p => new XElement("MaterialProperty",
                        new XAttribute("ShortName", p.MaterialProperty.ShortName),
                        new XAttribute("Description", p.MaterialProperty.Description),
                        new XAttribute("Default", p.DefaultValue?.ShortName ?? ""),
                        p.Values.Select(v => new XElement("Value",
                            new XAttribute("ShortName", v.ShortName),
                            new XAttribute("Category", v.Category?.ShortName ?? "")))))))));
        }

        public static void ExportConstructionParameterList(bool showResult)
        {
            // Read once and filtered twice: all ranged parameters come first, then all enumerative
            // ones; other kinds of parameter are not in this file.
            var parameters = Helper.DAOFactory.WorkParameterDAO.GetItems();
            Write(ConstructionParameterListFile, showResult, new XElement("ConstructionParameters",
                parameters.OfType<NumericParameterRanged>().Select(p => new XElement("RangedParameter",
                    new XAttribute("ShortName", p.ShortName),
                    new XAttribute("Description", p.Description),
                    new XAttribute("Min", p.MinValue),
                    new XAttribute("Max", p.MaxValue),
                    new XAttribute("Step", p.StepSize),
                    new XAttribute("Unit", p.Unit ?? ""),
                    new XAttribute("Default", p.DefaultValue))),
                parameters.OfType<NumericParameterEnumerative>().Select(p => new XElement("EnumParameter",
                    new XAttribute("ShortName", p.ShortName),
                    new XAttribute("Description", p.Description),
                    new XAttribute("Default", p.DefaultValue),
                    p.Values.Select(v => new XElement("Value", new XAttribute("Value", v.Value), new XAttribute("Keyword", v.Keyword ?? "")))))));
        }

        public static void ExportMaterialClassInfo(bool showResult)
        {
            // Sorted once before the loop, so within each class the materials keep the material
            // list's order; a material with several compatible ids appears under each of those
            // classes.
            var materials = SortedMaterials();
            Write(MaterialClassInfoFile, showResult, new XElement("MaterialClasses",
                MaterialPrototypeHelper.MaterialPrototypes.Select(c => new XElement("MaterialClass",
                    new XAttribute("Id", c.Id),
                    new XAttribute("Description", c.Description),
                    materials.Where(m => m.CompatibleMaterialIds != null && m.CompatibleMaterialIds.Contains(c.Id))
                        .Select(m => new XElement("Material", new XAttribute("ShortName", m.ShortName), new XAttribute("Name", m.FullName)))))));
        }

        /// <summary>
        /// Every work parameter with its effective value for each work type it applies to and, below
        /// that, for each material of the work type (its work definition).
        /// </summary>
        public static void GenerateWorkParams(bool showResult)
        {
            // Loaded once and reused for every parameter.
            var workTypes = Helper.DAOFactory.WorkTypeDAO.GetItems();
            Write(WorkParamsFile, showResult, new XElement("WorkParams",
                Helper.DAOFactory.WorkParameterDAO.GetItems().Select(p => new XElement("Parameter",
                    new XAttribute("ShortName", p.ShortName),
                    new XAttribute("Kind", p is NumericParameterRanged ? "Ranged" : p is NumericParameterEnumerative ? "Enumerative" : "Textual"),
                    new XAttribute("Description", p.Description),
                    workTypes.Select(wt => (WorkType: wt, Entry: FindEntry(wt.NumericWorkTypeParameters, wt.NumericEnumWorkTypeParameters, wt.TextualWorkTypeParameters, p)))
                        .Where(x => x.Entry != null)
                        .Select(x => new XElement("WorkType",
                            new XAttribute("ShortName", x.WorkType.ShortName),
                            ValueAttributes(x.Entry),
                            x.WorkType.UsedMaterials.Select(d => new XElement("Material",
                                new XAttribute("ShortName", d.Material.ShortName),
                                ValueAttributes(DefinitionEntry(d, x.Entry))))))))));
        }

        /// <summary>
        /// A language file with the names of the dependent parameters and their values: keys
        /// "DependentParameter.&lt;ShortName&gt;" and "DependentParameter.&lt;parameter&gt;.&lt;value&gt;",
        /// texts the current names (the views show the ShortNames).
        /// </summary>
        public static void GenerateDependentParamTranslation(bool showResult)
        {
            var translations = new TranslationList();
            var keys = new HashSet<string>();
            // The HashSet lets only the first text for a key through, so a dependent parameter
            // reached from several parents, or a value name repeated in several groups, is written
            // once.
            void Add(string key, string text)
            {
                if (keys.Add(key))
                {
                    translations.Add(new Translation { Key = key, Text = text });
                }
            }
            // The queue starts with the dependent parameters hanging directly off textual and
            // enumerative parameters. Nested ones found in their value groups are added to its
            // end, so the file lists them level by level.
            var queue = new Queue<DependentTextualParameter>(Helper.DAOFactory.WorkParameterDAO.GetItems().SelectMany(p =>
                p is TextualParameter textual ? textual.DependentParameterList
                : p is NumericParameterEnumerative enumerative ? enumerative.DependentParameters
                : Enumerable.Empty<DependentTextualParameter>()));
            while (queue.Count > 0)
            {
                var dependent = queue.Dequeue();
                Add("DependentParameter." + dependent.ShortName, dependent.ShortName);
                foreach (var group in dependent.DependentValues)
                {
                    foreach (var value in group.ValueList)
                    {
                        Add("DependentParameter." + dependent.ShortName + "." + value.ShortName, value.ShortName);
                    }
                    foreach (var nested in group.DependentTextualParameterList)
                    {
                        queue.Enqueue(nested);
                    }
                }
            }
            // The format of the language files: <Translations><Translation Key="...">text</Translation>...
            var document = new XDocument();
            using (var writer = document.CreateWriter())
            {
                // The root name is set to Translations, and the empty namespace list keeps the
                // serializer from adding its xsi and xsd declarations.
                new XmlSerializer(typeof(TranslationList), new XmlRootAttribute("Translations"))
                    .Serialize(writer, translations, new XmlSerializerNamespaces(new[] { XmlQualifiedName.Empty }));
            }
            // The document's root element is what Write saves.
            Write(DependentParamTranslationFile, showResult, document.Root);
        }

        /// <summary>
        /// A copy of the configuration file whose materials follow the material list's order
        /// (WorkParamsInfo.GetMaterialSortOrder); materials not in it follow by ShortName.
        /// </summary>
        public static void ExportReorderedMaterialConfiguration(bool showResult)
        {
            // The raw XML is loaded rather than read through the DAOs, so everything but the order
            // of the Materials children is copied as it stands.
            var configuration = XElement.Load(Helper.GetWorkParamsDBPath() ?? DentalDB.Config.ApplicationSettings.WorkParamsDB);
            var materials = configuration.Element("Materials");
            if (materials != null)
            {
                var order = WorkParamsInfo.Default.GetMaterialSortOrder();
                // Children are matched by their ShortName attribute; one without it gets null and
                // sorts among the unlisted ones.
                materials.ReplaceNodes(SortBy(materials.Elements().ToList(), order, e => (string)e.Attribute("ShortName")));
            }
            Write(ReorderedMaterialConfigurationFile, showResult, configuration);
        }

        /// <summary>
        /// Writes the material images (all, or those a material uses) as files into the folder
        /// "Images" of the export folder, replacing the files there, and shows the folder.
        /// </summary>
        public static void ExportMaterialImages(bool usedOnly)
        {
            // ImageName values of all materials; images are matched to them by Name.
            var used = new HashSet<string>(Helper.DAOFactory.MaterialDAO.GetItems().Select(m => m.ImageName).Where(n => n != null));
            var folder = Path.Combine(ExportFolder, ImagesFolder);
            if (Directory.Exists(folder))
            {
                // Removing the whole folder first leaves only this run's images, so an image
                // exported before but not chosen now disappears.
                Directory.Delete(folder, true);
            }
            Directory.CreateDirectory(folder);
            // Images without data are skipped.
            foreach (var image in Helper.DAOFactory.MaterialImageDAO.GetItems().Where(i => i.Data != null && (!usedOnly || used.Contains(i.Name))))
            {
                // Characters not allowed in a file name become '_', e.g. a name "a/b" is written
                // as "a_b".
                var name = string.Concat(image.Name.Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c));
                // The extension comes from the data's first bytes, not from the name.
                File.WriteAllBytes(Path.Combine(folder, name + ImageExtension(image.Data)), image.Data);
            }
            Messenger.Default.Send(new NotificationMessage(folder), Helper.OPEN_EXPLORER_TOKEN);
        }

        private static void Write(string fileName, bool showResult, XElement content)
        {
            // The folder is looked up again on every write, so it follows the configuration open
            // at that moment.
            var file = Path.Combine(ExportFolder, fileName);
            content.Save(file);
            if (showResult)
            {
                Messenger.Default.Send(new NotificationMessage(file), Helper.OPEN_EXPLORER_TOKEN);
            }
        }

        /// <summary>The materials in the order the material list shows them.</summary>
        internal static List<Material> SortedMaterials()
        {
            return SortBy(Helper.DAOFactory.MaterialDAO.GetItems(), WorkParamsInfo.Default.GetMaterialSortOrder(), m => m.ShortName);
        }

        /// <summary>The items in the order of their ShortNames in the list; the others after them, by ShortName.</summary>
        private static List<T> SortBy<T>(IEnumerable<T> items, List<string> order, Func<T, string> shortName)
        {
            // Example: with order [B, A] and items A, C, D, B the result is B, A, C, D. Listed
            // items sort by their position; the others share int.MaxValue and then go by ordinal
            // ShortName, where "Z" comes before "a".
            return items.OrderBy(i => order.Contains(shortName(i)) ? order.IndexOf(shortName(i)) : int.MaxValue)
                .ThenBy(i => shortName(i), StringComparer.Ordinal)
                .ToList();
        }

        private static WorkTypeParameterBase FindEntry(IEnumerable<WorkTypeParameterBase> ranged, IEnumerable<WorkTypeParameterBase> enumerative, IEnumerable<WorkTypeParameterBase> textual, AParameter parameter)
        {
            // The parameter's type picks which of the work type's lists is searched; anything not
            // ranged or enumerative searches the textual list.
            var entries = parameter is NumericParameterRanged ? ranged : parameter is NumericParameterEnumerative ? enumerative : textual;
            // Matched by ShortName; null when the work type has no entry for it.
            return entries.FirstOrDefault(e => e.ShortName == parameter.ShortName);
        }

        /// <summary>The work definition's entry for the parameter of the work type's entry (inheriting when it has none).</summary>
        private static WorkTypeParameterBase DefinitionEntry(WorkDefinition definition, WorkTypeParameterBase workTypeEntry)
        {
            switch (workTypeEntry)
            {
                case NumericWorkTypeParameter numeric:
                    return definition.FindNumericParameter(numeric.Parameter);
                case NumericEnumWorkTypeParameter numericEnum:
                    return definition.FindNumericEnumParameter(numericEnum.Parameter);
                default:
                    // An entry of any other type fails this cast with an InvalidCastException.
                    return definition.FindTextualParameter(((TextualWorkTypeParameter)workTypeEntry).Parameter);
            }
        }

        /// <summary>The effective value (and range) of an entry.</summary>
        private static IEnumerable<XAttribute> ValueAttributes(WorkTypeParameterBase entry)
        {
            switch (entry)
            {
                case NumericWorkTypeParameter numeric:
                    // Ranged entries always give Value, Min and Max.
                    return new[] { new XAttribute("Value", numeric.Value), new XAttribute("Min", numeric.MinValue), new XAttribute("Max", numeric.MaxValue) };
                case NumericEnumWorkTypeParameter numericEnum:
                    // An enumerative or textual entry without a value gives no attributes, so the
                    // element only carries its ShortName.
                    return numericEnum.Value == null ? new XAttribute[0] : new[] { new XAttribute("Value", numericEnum.Value.Value) };
                default:
                    var value = ((TextualWorkTypeParameter)entry).Value;
                    return value == null ? new XAttribute[0] : new[] { new XAttribute("Value", value.ShortName) };
            }
        }

        /// <summary>
        /// Recognises four image formats by their leading bytes, each check first making sure the
        /// data is long enough; unrecognised data gets no extension.
        /// </summary>
        private static string ImageExtension(byte[] data)
        {
            if (data.Length > 3 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G') return ".png";
            if (data.Length > 1 && data[0] == 0xFF && data[1] == 0xD8) return ".jpg";
            if (data.Length > 2 && data[0] == 'G' && data[1] == 'I' && data[2] == 'F') return ".gif";
            if (data.Length > 1 && data[0] == 'B' && data[1] == 'M') return ".bmp";
            return "";
        }
    }
}
