// Stand-in for the DentalDB library's configuration file format, written from this program's calls.
// The format is this stand-in's own: plain XML, readable and writable by hand.
//
// <WorkParamsDB NameExtended="Lab 1" HelpLink="https://example.com/help">   (both optional)
//   <MaterialSortOrder><Material>Zirconia</Material>...</MaterialSortOrder>
//   <Texts><Text Key="WorkType.Crown">Crown</Text>...</Texts>
//       Display texts by key: "WorkType.<ShortName>" (a work type's WorkName), "Parameter.<ShortName>"
//       (a parameter's Description), "MaterialProperty.<ShortName>", "MaterialPropertyValue.<property>.<value>",
//       "TreatmentParameter.<ShortName>" (+ ".ToolTip"), "TreatmentParameterValue.<parameter>.<value>",
//       "JobCustomInfoField.<ShortName>". Without a text the program's translation of the key is
//       used, else the ShortName.
//   <MaterialFilter>   (the categories of the material list)
//     <Category Description="Zirconia" Regexp="^ZR" IsDefault="true"/>   (Regexp: on material ShortNames)
//     <AlwaysShow>Wax</AlwaysShow>                                       (shown in every category)
//   </MaterialFilter>
//   <MaterialProperties><MaterialProperty ShortName="Shade" DisplayMode="ColoredText"/></MaterialProperties>
//       DisplayMode: a ParameterDisplayMode name, default Default.
//   <MaterialImages><MaterialImage Name="zr" Text="Zirconia">(base64 of a PNG/JPEG file)</MaterialImage></MaterialImages>
//   <Materials>
//     <Material ShortName="Zirconia" DisplayName="Zirconia HT" NoBridgeConnectors="true"
//               InfoPageUrl="https://example.com/zr" Image="zr">
//       <CompatibleMaterial>ZI</CompatibleMaterial>
//       <MaterialParameter Property="Shade" Default="A1">            (Property: a MaterialProperty ShortName)
//         <Category ShortName=""/>
//         <Value ShortName="A1" Category=""/>                          (Default/Category: by ShortName)
//       </MaterialParameter>
//     </Material>
//   </Materials>
//   <Parameters>
//     <RangedParameter ShortName="CementGap" Default="0.05" Min="0" Max="0.2" Step="0.01" Unit="mm"/>
//     <EnumParameter ShortName="Layers" Default="2">
//       <Value Value="1" Keyword="One"/> <Value Value="2" Keyword="Two"/>
//       (DependentParameter elements, whose ValueGroup Reference is a value's number as text)
//     </EnumParameter>
//     <TextualParameter ShortName="Margin" Default="Chamfer" UseLastSelectedValueAsDefaultInProject="true">
//       <Value ShortName="Chamfer"/> <Value ShortName="Shoulder"/>
//       <DependentParameter ShortName="Angle" Kind="DropDownList" Hidden="true" Generated="true">
//         <ValueGroup Reference="Chamfer">                             (a value of the parent)
//           <Value ShortName="30" Keyword="Deg30" Category="Standard"/>
//           (nested DependentParameter elements: their Reference is a value of this group)
//         </ValueGroup>
//       </DependentParameter>
//     </TextualParameter>
//     Every parameter may have Hidden, Advanced, ExcludeInMultiDieMode="true". Without a Default an
//     enumerative or textual parameter's default is its first value. Kind: a
//     DependentParameterKind name, default PropertyInt.
//   </Parameters>
//   <WorkTypes>
//     <WorkType ShortName="Crown" ConnectorPossible="true" AutoConnector="true" ConnectorCanConnectThrough="true"
//               SeparateGingivaScanPossible="true" ExcludeInMultiDieMode="true" RequiresAdvancedModule="true">
//       <RangedValue Parameter="CementGap"/>  <EnumValue Parameter="Layers"/>  <TextValue Parameter="Margin"/>
//           (the parameters that apply to the work type, optionally with the work type's own
//           values: RangedValue Value, Min, Max, Step; EnumValue Value (a number); TextValue Value (a ShortName))
//       <WorkDefinition Material="Zirconia">                           (the material is usable for the work type)
//         <RangedValue Parameter="CementGap" Value="0.04" Min="0" Max="0.1"/>
//         <EnumValue Parameter="Layers" Value="1"/> <TextValue Parameter="Margin" Value="Shoulder"/>
//           (the values for this material; a missing one is inherited from the work type, else
//           the parameter's default)
//       </WorkDefinition>
//     </WorkType>
//   </WorkTypes>
//   <TreatmentParameters>
//     <TreatmentParameter ShortName="Jaw" Default="Upper" DefaultOnBothJaws="Both">   (defaults by value ShortName)
//       <Value ShortName="Upper"/> <Value ShortName="Both" DisabledOnSingleJaw="true"/>
//     </TreatmentParameter>
//   </TreatmentParameters>
//   <JobCustomInfoFields>
//     <JobCustomInfoField ShortName="Patient" HistorySize="10" IsRequired="true" KeepHistory="true"
//                         UseLastEnteredAsDefaultValue="true"/>
//   </JobCustomInfoFields>
// </WorkParamsDB>
//
// Every section and attribute is optional: a missing boolean is false, a missing number 0, a
// missing text none. Values (of enumerative, textual and dependent parameters and of material
// parameters) may also carry Module="<licence module>" and Background="<brush>" (BrushText format:
// "#AARRGGBB", or "Linear x1,y1 x2,y2 #AARRGGBB@offset ..."). Numbers use a decimal point. Items are
// identified by ShortName (images by Name); a reference to a missing parameter or material is
// dropped when the file is read. A value that is chosen by work types and work definitions (the
// Value of TextValue and EnumValue) is one record: when it is renamed and its parameter saved, the
// choices are written under its new name, and the choices of a deleted value are dropped.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using DentalDB.Base.WorkParameters.Helpers;
using DentalDB.Base.WorkParameters.Model;
using DentalDB.Base.WorkParameters.Model.Materials;
using DentalDB.Base.WorkParameters.Model.Treatment;
using DentalDB.Base.WorkParameters.Model.Treatment.Parameters;
using DentalDB.DentalObjects.Model.Shared;
using DentalDB.DentalObjects.Model.Treatment.Parameters;
using DentalDB.DentalObjects.Model.Treatment.Parameters.Dependent;
using DentalDB.Model.Extensions;

namespace DentalDB.DataAccess.Model
{
    internal static class WorkParamsXml
    {
        public const string RootName = "WorkParamsDB";
        public const string NameExtendedAttribute = "NameExtended";
        public const string HelpLinkAttribute = "HelpLink";

        public const string MaterialSortOrderSection = "MaterialSortOrder";
        public const string TextsSection = "Texts";
        public const string MaterialFilterSection = "MaterialFilter";
        public const string MaterialPropertiesSection = "MaterialProperties";
        public const string MaterialImagesSection = "MaterialImages";
        public const string MaterialsSection = "Materials";
        public const string ParametersSection = "Parameters";
        public const string WorkTypesSection = "WorkTypes";
        public const string TreatmentParametersSection = "TreatmentParameters";
        public const string JobCustomInfoFieldsSection = "JobCustomInfoFields";

        private const string RangedParameterElement = "RangedParameter";
        private const string EnumParameterElement = "EnumParameter";
        private const string TextualParameterElement = "TextualParameter";
        private const string DependentParameterElement = "DependentParameter";
        private const string RangedValueElement = "RangedValue";
        private const string EnumValueElement = "EnumValue";
        private const string TextValueElement = "TextValue";

        private static readonly string[] SectionOrder =
        {
            MaterialSortOrderSection, TextsSection, MaterialFilterSection, MaterialPropertiesSection, MaterialImagesSection,
            MaterialsSection, ParametersSection, WorkTypesSection, TreatmentParametersSection, JobCustomInfoFieldsSection
        };

        #region Sections

        /// <summary>The section element, made (in the order of the format) when missing.</summary>
        public static XElement Section(XElement root, string name)
        {
            var section = root.Element(name);
            if (section != null)
            {
                return section;
            }
            section = new XElement(name);
            var position = Array.IndexOf(SectionOrder, name);
            var next = root.Elements().FirstOrDefault(e => Array.IndexOf(SectionOrder, e.Name.LocalName) > position);
            if (next != null)
            {
                next.AddBeforeSelf(section);
            }
            else
            {
                root.Add(section);
            }
            return section;
        }

        public static IEnumerable<XElement> Items(XElement root, string section)
        {
            return root.Element(section)?.Elements() ?? Enumerable.Empty<XElement>();
        }

        /// <summary>Reads every section, so that an invalid file is found when it is opened.</summary>
        public static void CheckAll(XElement root)
        {
            ReadMaterialSortOrder(root);
            ReadTexts(root);
            ReadMaterialProperties(root);
            ReadMaterialImages(root);
            ReadMaterials(root);
            ReadWorkTypes(root);
            ReadTreatmentParameters(root);
            ReadJobCustomInfoFields(root);
        }

        public static List<string> ReadMaterialSortOrder(XElement root)
        {
            return Items(root, MaterialSortOrderSection).Select(e => e.Value.Trim()).Where(n => n.Length > 0).ToList();
        }

        public static void WriteMaterialSortOrder(XElement root, IEnumerable<string> order)
        {
            Section(root, MaterialSortOrderSection).ReplaceNodes(order.Select(n => new XElement("Material", n)));
        }

        public static Dictionary<string, string> ReadTexts(XElement root)
        {
            var texts = new Dictionary<string, string>();
            foreach (var text in Items(root, TextsSection))
            {
                texts[Text(text, "Key") ?? ""] = text.Value;
            }
            return texts;
        }

        public static void WriteText(XElement root, string key, string text)
        {
            var section = Section(root, TextsSection);
            var element = section.Elements().FirstOrDefault(e => Text(e, "Key") == key);
            if (element == null)
            {
                section.Add(new XElement("Text", new XAttribute("Key", key), text));
            }
            else
            {
                element.Value = text;
            }
        }

        public static MaterialFilterDefinition ReadMaterialFilter(XElement root)
        {
            var section = root.Element(MaterialFilterSection);
            var items = new List<MaterialFilterItem>();
            var alwaysShown = new List<string>();
            if (section != null)
            {
                foreach (var category in section.Elements("Category"))
                {
                    var regexp = Text(category, "Regexp") ?? "";
                    // Checks the pattern, so that a wrong one is reported here and not while filtering.
                    _ = new Regex(regexp);
                    items.Add(new MaterialFilterItem(Text(category, "Description") ?? "", regexp, Bool(category, "IsDefault")));
                }
                alwaysShown.AddRange(section.Elements("AlwaysShow").Select(e => e.Value.Trim()));
            }
            return new MaterialFilterDefinition(items, alwaysShown);
        }

        #endregion

        #region Material properties and images

        public static List<MaterialProperty> ReadMaterialProperties(XElement root)
        {
            return Items(root, MaterialPropertiesSection).Select(ReadMaterialProperty).ToList();
        }

        public static MaterialProperty ReadMaterialProperty(XElement e)
        {
            return new MaterialProperty
            {
                ShortName = Text(e, "ShortName"),
                ParameterDisplayMode = EnumValue(e, "DisplayMode", ParameterDisplayMode.Default)
            };
        }

        public static XElement WriteMaterialProperty(MaterialProperty property)
        {
            var e = new XElement("MaterialProperty");
            SetText(e, "ShortName", property.ShortName);
            if (property.ParameterDisplayMode != ParameterDisplayMode.Default)
            {
                SetText(e, "DisplayMode", property.ParameterDisplayMode.ToString());
            }
            return e;
        }

        public static List<MaterialImage> ReadMaterialImages(XElement root)
        {
            return Items(root, MaterialImagesSection).Select(e => new MaterialImage(Text(e, "Name"), Text(e, "Text"), ReadBase64(e))).ToList();
        }

        public static byte[] ReadImageData(XElement root, string name)
        {
            var element = Items(root, MaterialImagesSection).FirstOrDefault(e => Text(e, "Name") == name);
            return element == null ? null : ReadBase64(element);
        }

        public static XElement WriteMaterialImage(MaterialImage image)
        {
            var e = new XElement("MaterialImage");
            SetText(e, "Name", image.Name);
            SetText(e, "Text", image.Text);
            if (image.Data != null)
            {
                e.Value = Convert.ToBase64String(image.Data, Base64FormattingOptions.InsertLineBreaks);
            }
            return e;
        }

        private static byte[] ReadBase64(XElement e)
        {
            var text = e.Value.Trim();
            return text.Length == 0 ? null : Convert.FromBase64String(text);
        }

        #endregion

        #region Materials

        public static List<Material> ReadMaterials(XElement root)
        {
            var properties = MaterialPropertyElements(root);
            return Items(root, MaterialsSection).Select(e => ReadMaterial(e, properties)).ToList();
        }

        public static Material ReadMaterial(XElement root, string shortName)
        {
            var element = Items(root, MaterialsSection).FirstOrDefault(e => Text(e, "ShortName") == shortName);
            return element == null ? null : ReadMaterial(element, MaterialPropertyElements(root));
        }

        public static Dictionary<string, XElement> MaterialPropertyElements(XElement root)
        {
            var elements = new Dictionary<string, XElement>();
            foreach (var e in Items(root, MaterialPropertiesSection))
            {
                elements[Text(e, "ShortName") ?? ""] = e;
            }
            return elements;
        }

        private static Material ReadMaterial(XElement e, IDictionary<string, XElement> properties)
        {
            var material = new Material
            {
                ShortName = Text(e, "ShortName"),
                DisplayName = Text(e, "DisplayName"),
                NoBridgeConnectors = Bool(e, "NoBridgeConnectors"),
                ImageName = NullIfEmpty(Text(e, "Image")),
                CompatibleMaterialIds = new SortedSet<string>(e.Elements("CompatibleMaterial").Select(c => c.Value.Trim()))
            };
            var url = Text(e, "InfoPageUrl");
            if (!string.IsNullOrEmpty(url))
            {
                material.InfoPageUrl = new Uri(url, UriKind.Absolute);
            }
            foreach (var parameterElement in e.Elements("MaterialParameter"))
            {
                material.MaterialParameters.Add(ReadMaterialParameter(parameterElement, material, properties));
            }
            return material;
        }

        private static MaterialParameter ReadMaterialParameter(XElement e, Material material, IDictionary<string, XElement> properties)
        {
            var propertyName = Text(e, "Property") ?? "";
            var parameter = new MaterialParameter
            {
                Material = material,
                MaterialProperty = properties.TryGetValue(propertyName, out var propertyElement)
                    ? ReadMaterialProperty(propertyElement)
                    : new MaterialProperty { ShortName = propertyName }
            };
            foreach (var categoryElement in e.Elements("Category"))
            {
                CategoryOf(parameter, Text(categoryElement, "ShortName") ?? "");
            }
            foreach (var valueElement in e.Elements("Value"))
            {
                var value = new TextualMaterialParameterValue
                {
                    ShortName = Text(valueElement, "ShortName"),
                    Parameter = parameter,
                    Metadata = ReadMetadata(valueElement)
                };
                var categoryName = Text(valueElement, "Category");
                if (categoryName != null)
                {
                    value.Category = CategoryOf(parameter, categoryName);
                    value.Category.Values.Add(value);
                }
                parameter.Values.Add(value);
            }
            var defaultName = Text(e, "Default");
            parameter.DefaultValue = defaultName == null ? null : parameter.Values.FirstOrDefault(v => v.ShortName == defaultName);
            return parameter;
        }

        private static Category CategoryOf(MaterialParameter parameter, string shortName)
        {
            var category = parameter.CategoryList.FirstOrDefault(c => c.ShortName == shortName);
            if (category == null)
            {
                category = new Category { ShortName = shortName, Parameter = parameter };
                parameter.CategoryList.Add(category);
            }
            return category;
        }

        public static XElement WriteMaterial(Material material)
        {
            var e = new XElement("Material");
            SetText(e, "ShortName", material.ShortName);
            SetText(e, "DisplayName", NullIfEmpty(material.DisplayName));
            SetBool(e, "NoBridgeConnectors", material.NoBridgeConnectors);
            SetText(e, "InfoPageUrl", material.InfoPageUrl?.OriginalString);
            SetText(e, "Image", NullIfEmpty(material.ImageName));
            foreach (var id in material.CompatibleMaterialIds ?? Enumerable.Empty<string>())
            {
                e.Add(new XElement("CompatibleMaterial", id));
            }
            foreach (var parameter in material.MaterialParameters)
            {
                if (string.IsNullOrEmpty(parameter.MaterialProperty?.ShortName))
                {
                    throw new InvalidDataException($"A material parameter of the material {material.ShortName} has no material property.");
                }
                var parameterElement = new XElement("MaterialParameter");
                SetText(parameterElement, "Property", parameter.MaterialProperty.ShortName);
                SetText(parameterElement, "Default", parameter.DefaultValue?.ShortName);
                foreach (var category in parameter.CategoryList)
                {
                    parameterElement.Add(new XElement("Category", new XAttribute("ShortName", category.ShortName ?? "")));
                }
                foreach (var value in parameter.Values ?? new List<TextualMaterialParameterValue>())
                {
                    var valueElement = new XElement("Value");
                    SetText(valueElement, "ShortName", value.ShortName);
                    SetText(valueElement, "Category", value.Category?.ShortName);
                    WriteMetadata(valueElement, value.Metadata);
                    parameterElement.Add(valueElement);
                }
                e.Add(parameterElement);
            }
            return e;
        }

        #endregion

        #region Parameters

        /// <summary>All parameters, by ShortName (one object per parameter).</summary>
        public static Dictionary<string, AParameter> ReadParameters(XElement root)
        {
            var parameters = new Dictionary<string, AParameter>();
            foreach (var e in Items(root, ParametersSection))
            {
                var parameter = ReadParameter(e);
                parameters[parameter.ShortName ?? ""] = parameter;
            }
            return parameters;
        }

        public static AParameter ReadParameter(XElement e)
        {
            AParameter parameter;
            switch (e.Name.LocalName)
            {
                case RangedParameterElement:
                    parameter = new NumericParameterRanged
                    {
                        DefaultValue = Number(e, "Default") ?? 0,
                        MinValue = Number(e, "Min") ?? 0,
                        MaxValue = Number(e, "Max") ?? 0,
                        StepSize = Number(e, "Step") ?? 0,
                        Unit = Text(e, "Unit") ?? ""
                    };
                    break;
                case EnumParameterElement:
                    parameter = ReadEnumParameter(e);
                    break;
                case TextualParameterElement:
                    parameter = ReadTextualParameter(e);
                    break;
                default:
                    throw new InvalidDataException($"Unknown parameter element <{e.Name.LocalName}>.");
            }
            parameter.ShortName = Text(e, "ShortName");
            parameter.HiddenFromUser = Bool(e, "Hidden");
            parameter.AdvancedParameter = Bool(e, "Advanced");
            parameter.ExcludeInMultiDieMode = Bool(e, "ExcludeInMultiDieMode");
            return parameter;
        }

        private static NumericParameterEnumerative ReadEnumParameter(XElement e)
        {
            var parameter = new NumericParameterEnumerative
            {
                Values = e.Elements("Value").Select(v => new DoubleEnumValue
                {
                    Value = Number(v, "Value") ?? 0,
                    StoredValue = Number(v, "Value") ?? 0,
                    Keyword = Text(v, "Keyword"),
                    Metadata = ReadMetadata(v)
                }).ToList()
            };
            var defaultValue = Number(e, "Default");
            parameter.DefaultValueObject = (defaultValue.HasValue ? parameter.Values.FirstOrDefault(v => v.Value == defaultValue.Value) : null)
                                           ?? parameter.Values.FirstOrDefault();
            foreach (var dependent in e.Elements(DependentParameterElement))
            {
                parameter.DependentParameters.Add(ReadDependentParameter(dependent, null, null));
            }
            return parameter;
        }

        private static TextualParameter ReadTextualParameter(XElement e)
        {
            var parameter = new TextualParameter { UseLastSelectedValueAsDefaultInProject = Bool(e, "UseLastSelectedValueAsDefaultInProject") };
            foreach (var v in e.Elements("Value"))
            {
                parameter.ParameterList.Add(new ParamTextValue { ShortName = Text(v, "ShortName"), StoredShortName = Text(v, "ShortName"), Parameter = parameter, Metadata = ReadMetadata(v) });
            }
            var defaultName = Text(e, "Default");
            parameter.DefaultValue = (defaultName == null ? null : parameter.ParameterList.FirstOrDefault(v => v.ShortName == defaultName))
                                     ?? parameter.ParameterList.FirstOrDefault();
            foreach (var dependent in e.Elements(DependentParameterElement))
            {
                parameter.DependentParameterList.Add(ReadDependentParameter(dependent, parameter, null));
            }
            return parameter;
        }

        /// <param name="textualParent">The textual parameter the groups refer to, or null.</param>
        /// <param name="parentGroup">The value group of the parent dependent the groups refer to, or null.</param>
        private static DependentTextualParameter ReadDependentParameter(XElement e, TextualParameter textualParent, DependentTextualParameterValueGroup parentGroup)
        {
            var dependent = new DependentTextualParameter
            {
                ShortName = Text(e, "ShortName"),
                Kind = EnumValue(e, "Kind", DependentParameterKind.PropertyInt),
                HiddenFromUser = Bool(e, "Hidden"),
                IsParamDynamicallyGenerated = Bool(e, "Generated"),
                ParentDependent = parentGroup?.DependentParameter
            };
            foreach (var groupElement in e.Elements("ValueGroup"))
            {
                var group = new DependentTextualParameterValueGroup { DependentParameter = dependent, ValueReference = Text(groupElement, "Reference") };
                if (textualParent != null)
                {
                    group.BaseValue = textualParent.ParameterList.FirstOrDefault(v => v.ShortName == group.ValueReference)
                                      ?? throw new InvalidDataException($"The dependent parameter {dependent.ShortName} refers to the value {group.ValueReference}, which the parameter {textualParent.ShortName} does not have.");
                }
                if (parentGroup != null)
                {
                    group.BaseValueDep = parentGroup.ValueList.FirstOrDefault(v => v.ShortName == group.ValueReference)
                                         ?? throw new InvalidDataException($"The dependent parameter {dependent.ShortName} refers to the value {group.ValueReference}, which the dependent parameter {parentGroup.DependentParameter?.ShortName} does not have there.");
                }
                foreach (var v in groupElement.Elements("Value"))
                {
                    group.ValueList.Add(new DependentParamTextValue
                    {
                        ShortName = Text(v, "ShortName"),
                        Keyword = Text(v, "Keyword"),
                        Category = Text(v, "Category"),
                        Metadata = ReadMetadata(v),
                        Parameter = dependent,
                        ValueGroup = group
                    });
                }
                foreach (var nested in groupElement.Elements(DependentParameterElement))
                {
                    group.DependentTextualParameterList.Add(ReadDependentParameter(nested, null, group));
                }
                dependent.DependentValues.Add(group);
            }
            return dependent;
        }

        public static XElement WriteParameter(AParameter parameter)
        {
            XElement e;
            switch (parameter)
            {
                case NumericParameterRanged ranged:
                    e = new XElement(RangedParameterElement);
                    SetText(e, "ShortName", ranged.ShortName);
                    SetNumber(e, "Default", ranged.DefaultValue);
                    SetNumber(e, "Min", ranged.MinValue);
                    SetNumber(e, "Max", ranged.MaxValue);
                    SetNumber(e, "Step", ranged.StepSize);
                    SetText(e, "Unit", NullIfEmpty(ranged.Unit));
                    break;
                case NumericParameterEnumerative enumerative:
                    e = new XElement(EnumParameterElement);
                    SetText(e, "ShortName", enumerative.ShortName);
                    SetNumber(e, "Default", enumerative.DefaultValueObject?.Value);
                    foreach (var value in enumerative.Values)
                    {
                        var valueElement = new XElement("Value");
                        SetNumber(valueElement, "Value", value.Value);
                        SetText(valueElement, "Keyword", value.Keyword);
                        WriteMetadata(valueElement, value.Metadata);
                        e.Add(valueElement);
                    }
                    e.Add(enumerative.DependentParameters.Select(WriteDependentParameter));
                    break;
                case TextualParameter textual:
                    e = new XElement(TextualParameterElement);
                    SetText(e, "ShortName", textual.ShortName);
                    SetText(e, "Default", textual.DefaultValue?.ShortName);
                    SetBool(e, "UseLastSelectedValueAsDefaultInProject", textual.UseLastSelectedValueAsDefaultInProject);
                    foreach (var value in textual.ParameterList)
                    {
                        var valueElement = new XElement("Value");
                        SetText(valueElement, "ShortName", value.ShortName);
                        WriteMetadata(valueElement, value.Metadata);
                        e.Add(valueElement);
                    }
                    e.Add(textual.DependentParameterList.Select(WriteDependentParameter));
                    break;
                default:
                    throw new InvalidDataException($"Parameters of the kind {parameter.GetType().Name} cannot be stored.");
            }
            SetBool(e, "Hidden", parameter.HiddenFromUser);
            SetBool(e, "Advanced", parameter.AdvancedParameter);
            SetBool(e, "ExcludeInMultiDieMode", parameter.ExcludeInMultiDieMode);
            return e;
        }

        private static XElement WriteDependentParameter(DependentTextualParameter dependent)
        {
            var e = new XElement(DependentParameterElement);
            SetText(e, "ShortName", dependent.ShortName);
            if (dependent.Kind != DependentParameterKind.PropertyInt)
            {
                SetText(e, "Kind", dependent.Kind.ToString());
            }
            SetBool(e, "Hidden", dependent.HiddenFromUser);
            SetBool(e, "Generated", dependent.IsParamDynamicallyGenerated);
            foreach (var group in dependent.DependentValues)
            {
                var groupElement = new XElement("ValueGroup");
                SetText(groupElement, "Reference", group.ValueReference);
                foreach (var value in group.ValueList ?? new List<DependentParamTextValue>())
                {
                    var valueElement = new XElement("Value");
                    SetText(valueElement, "ShortName", value.ShortName);
                    SetText(valueElement, "Keyword", value.Keyword);
                    SetText(valueElement, "Category", value.Category);
                    WriteMetadata(valueElement, value.Metadata);
                    groupElement.Add(valueElement);
                }
                groupElement.Add(group.DependentTextualParameterList.Select(WriteDependentParameter));
                e.Add(groupElement);
            }
            return e;
        }

        /// <summary>The ShortNames of a parameter's dependent parameters, nested ones included.</summary>
        public static IEnumerable<string> DependentParameterNames(AParameter parameter)
        {
            var dependents = parameter is TextualParameter textual ? textual.DependentParameterList
                : parameter is NumericParameterEnumerative enumerative ? enumerative.DependentParameters
                : new List<DependentTextualParameter>();
            var queue = new Queue<DependentTextualParameter>(dependents);
            while (queue.Count > 0)
            {
                var dependent = queue.Dequeue();
                yield return dependent.ShortName;
                foreach (var nested in dependent.DependentValues.SelectMany(g => g.DependentTextualParameterList))
                {
                    queue.Enqueue(nested);
                }
            }
        }

        #endregion

        #region Work types

        /// <summary>All work types; their definitions and entries share one object per material and parameter.</summary>
        public static List<WorkType> ReadWorkTypes(XElement root)
        {
            var parameters = ReadParameters(root);
            var properties = MaterialPropertyElements(root);
            var materialElements = new Dictionary<string, XElement>();
            foreach (var e in Items(root, MaterialsSection))
            {
                materialElements[Text(e, "ShortName") ?? ""] = e;
            }
            var materials = new Dictionary<string, Material>();
            Material MaterialOf(string shortName)
            {
                if (shortName == null || !materialElements.TryGetValue(shortName, out var element))
                {
                    return null;
                }
                if (!materials.TryGetValue(shortName, out var material))
                {
                    material = ReadMaterial(element, properties);
                    materials[shortName] = material;
                }
                return material;
            }
            return Items(root, WorkTypesSection).Select(e => ReadWorkType(e, parameters, MaterialOf)).ToList();
        }

        private static WorkType ReadWorkType(XElement e, IDictionary<string, AParameter> parameters, Func<string, Material> materialOf)
        {
            var workType = new WorkType
            {
                ShortName = Text(e, "ShortName"),
                ConnectorPossible = Bool(e, "ConnectorPossible"),
                AutoConnector = Bool(e, "AutoConnector"),
                ConnectorCanConnectThrough = Bool(e, "ConnectorCanConnectThrough"),
                SeparateGingivaScanPossible = Bool(e, "SeparateGingivaScanPossible"),
                ExcludeInMultiDieMode = Bool(e, "ExcludeInMultiDieMode"),
                RequiresAdvancedModule = Bool(e, "RequiresAdvancedModule")
            };
            foreach (var entry in e.Elements().Select(x => ReadEntry(x, parameters)).Where(x => x != null))
            {
                switch (entry)
                {
                    case NumericWorkTypeParameter numeric:
                        workType.NumericWorkTypeParameters.Add(numeric);
                        break;
                    case NumericEnumWorkTypeParameter numericEnum:
                        workType.NumericEnumWorkTypeParameters.Add(numericEnum);
                        break;
                    case TextualWorkTypeParameter textual:
                        workType.TextualWorkTypeParameters.Add(textual);
                        break;
                }
            }
            foreach (var definitionElement in e.Elements("WorkDefinition"))
            {
                var material = materialOf(Text(definitionElement, "Material"));
                if (material == null)
                {
                    continue;
                }
                var definition = new WorkDefinition { Material = material };
                workType.UsedMaterials.Add(definition);
                foreach (var entry in definitionElement.Elements().Select(x => ReadEntry(x, parameters)).Where(x => x != null))
                {
                    definition.AddEntry(entry);
                }
            }
            return workType;
        }

        /// <summary>A parameter entry, or null for other elements and for entries whose parameter is missing or of another kind.</summary>
        private static WorkTypeParameterBase ReadEntry(XElement e, IDictionary<string, AParameter> parameters)
        {
            parameters.TryGetValue(Text(e, "Parameter") ?? "", out var parameter);
            switch (e.Name.LocalName)
            {
                case RangedValueElement when parameter is NumericParameterRanged ranged:
                    return new NumericWorkTypeParameter
                    {
                        Parameter = ranged,
                        SpecificValue = Number(e, "Value"),
                        SpecificMinValue = Number(e, "Min"),
                        SpecificMaxValue = Number(e, "Max"),
                        SpecificStepSize = Number(e, "Step")
                    };
                case EnumValueElement when parameter is NumericParameterEnumerative enumerative:
                    var number = Number(e, "Value");
                    return new NumericEnumWorkTypeParameter
                    {
                        Parameter = enumerative,
                        SpecificValue = number.HasValue ? enumerative.Values.FirstOrDefault(v => v.Value == number.Value) : null
                    };
                case TextValueElement when parameter is TextualParameter textual:
                    var name = Text(e, "Value");
                    return new TextualWorkTypeParameter
                    {
                        Parameter = textual,
                        SpecificValue = name == null ? null : textual.ParameterList.FirstOrDefault(v => v.ShortName == name)
                    };
                default:
                    return null;
            }
        }

        /// <summary>
        /// A value is one record that work types and work definitions choose: when its parameter is
        /// saved, each choice of the parameter's values follows its value, by the name the value was
        /// read under, to the value's current name, and the choice of a value that is no longer in the
        /// parameter is dropped. The values then count as stored under their current names.
        /// </summary>
        public static void FollowRenamedValues(XElement root, AParameter parameter)
        {
            string element;
            Func<XElement, string> storedChoice;
            var currentByStored = new Dictionary<string, string>();
            switch (parameter)
            {
                case NumericParameterEnumerative enumerative:
                    element = EnumValueElement;
                    storedChoice = e => Number(e, "Value") is double number ? XmlConvert.ToString(number) : null;
                    foreach (var value in enumerative.Values.Where(v => v != null))
                    {
                        currentByStored.TryAdd(XmlConvert.ToString(value.StoredValue ?? value.Value), XmlConvert.ToString(value.Value));
                        value.StoredValue = value.Value;
                    }
                    break;
                case TextualParameter textual:
                    element = TextValueElement;
                    storedChoice = e => Text(e, "Value");
                    foreach (var value in textual.ParameterList.Where(v => v?.ShortName != null))
                    {
                        currentByStored.TryAdd(value.StoredShortName ?? value.ShortName, value.ShortName);
                        value.StoredShortName = value.ShortName;
                    }
                    break;
                default:
                    return;
            }
            var choices = Items(root, WorkTypesSection).SelectMany(w => w.Elements(element).Concat(w.Elements("WorkDefinition").Elements(element)));
            foreach (var choice in choices.Where(c => Text(c, "Parameter") == parameter.ShortName).ToList())
            {
                var stored = storedChoice(choice);
                if (stored != null)
                {
                    currentByStored.TryGetValue(stored, out var current);
                    choice.SetAttributeValue("Value", current);
                }
            }
        }

        public static XElement WriteWorkType(WorkType workType)
        {
            var e = new XElement("WorkType");
            SetText(e, "ShortName", workType.ShortName);
            SetBool(e, "ConnectorPossible", workType.ConnectorPossible);
            SetBool(e, "AutoConnector", workType.AutoConnector);
            SetBool(e, "ConnectorCanConnectThrough", workType.ConnectorCanConnectThrough);
            SetBool(e, "SeparateGingivaScanPossible", workType.SeparateGingivaScanPossible);
            SetBool(e, "ExcludeInMultiDieMode", workType.ExcludeInMultiDieMode);
            SetBool(e, "RequiresAdvancedModule", workType.RequiresAdvancedModule);
            e.Add(workType.NumericWorkTypeParameters.Select(WriteEntry));
            e.Add(workType.NumericEnumWorkTypeParameters.Select(WriteEntry));
            e.Add(workType.TextualWorkTypeParameters.Select(WriteEntry));
            foreach (var definition in workType.UsedMaterials)
            {
                if (string.IsNullOrEmpty(definition?.Material?.ShortName))
                {
                    throw new InvalidDataException($"A work definition of the work type {workType.ShortName} has no material.");
                }
                var definitionElement = new XElement("WorkDefinition", new XAttribute("Material", definition.Material.ShortName));
                definitionElement.Add(definition.NumericEntries.Where(x => x.HasOwnValues).Select(WriteEntry));
                definitionElement.Add(definition.NumericEnumEntries.Where(x => x.HasOwnValues).Select(WriteEntry));
                definitionElement.Add(definition.TextualEntries.Where(x => x.HasOwnValues).Select(WriteEntry));
                e.Add(definitionElement);
            }
            return e;
        }

        /// <summary>The element of a parameter entry, or null for an entry without a parameter.</summary>
        private static XElement WriteEntry(WorkTypeParameterBase entry)
        {
            if (string.IsNullOrEmpty(entry?.ShortName))
            {
                return null;
            }
            XElement e;
            switch (entry)
            {
                case NumericWorkTypeParameter numeric:
                    e = new XElement(RangedValueElement, new XAttribute("Parameter", numeric.ShortName));
                    SetNumber(e, "Value", numeric.SpecificValue);
                    SetNumber(e, "Min", numeric.SpecificMinValue);
                    SetNumber(e, "Max", numeric.SpecificMaxValue);
                    SetNumber(e, "Step", numeric.SpecificStepSize);
                    return e;
                case NumericEnumWorkTypeParameter numericEnum:
                    e = new XElement(EnumValueElement, new XAttribute("Parameter", numericEnum.ShortName));
                    SetNumber(e, "Value", numericEnum.SpecificValue?.Value);
                    return e;
                case TextualWorkTypeParameter textual:
                    e = new XElement(TextValueElement, new XAttribute("Parameter", textual.ShortName));
                    SetText(e, "Value", textual.SpecificValue?.ShortName);
                    return e;
                default:
                    return null;
            }
        }

        #endregion

        #region Project parameters and custom info fields

        public static List<TextualTreatmentParameter> ReadTreatmentParameters(XElement root)
        {
            return Items(root, TreatmentParametersSection).Select(ReadTreatmentParameter).ToList();
        }

        private static TextualTreatmentParameter ReadTreatmentParameter(XElement e)
        {
            var parameter = new TextualTreatmentParameter { ShortName = Text(e, "ShortName") };
            foreach (var v in e.Elements("Value"))
            {
                parameter.ParameterValueList.Add(new TextualTreatmentParameterValue
                {
                    ShortName = Text(v, "ShortName"),
                    Parameter = parameter,
                    DisabledOnSingleJaw = Bool(v, "DisabledOnSingleJaw")
                });
            }
            var defaultName = Text(e, "Default");
            var bothJawsName = Text(e, "DefaultOnBothJaws");
            parameter.DefaultValue = defaultName == null ? null : parameter.ParameterValueList.FirstOrDefault(v => v.ShortName == defaultName);
            parameter.DefaultValueOnBothJaws = bothJawsName == null ? null : parameter.ParameterValueList.FirstOrDefault(v => v.ShortName == bothJawsName);
            return parameter;
        }

        public static XElement WriteTreatmentParameter(TextualTreatmentParameter parameter)
        {
            var e = new XElement("TreatmentParameter");
            SetText(e, "ShortName", parameter.ShortName);
            SetText(e, "Default", parameter.DefaultValue?.ShortName);
            SetText(e, "DefaultOnBothJaws", parameter.DefaultValueOnBothJaws?.ShortName);
            foreach (var value in parameter.ParameterValueList ?? new List<TextualTreatmentParameterValue>())
            {
                var valueElement = new XElement("Value");
                SetText(valueElement, "ShortName", value.ShortName);
                SetBool(valueElement, "DisabledOnSingleJaw", value.DisabledOnSingleJaw);
                e.Add(valueElement);
            }
            return e;
        }

        public static List<JobCustomInfoField> ReadJobCustomInfoFields(XElement root)
        {
            return Items(root, JobCustomInfoFieldsSection).Select(e => new JobCustomInfoField
            {
                ShortName = Text(e, "ShortName"),
                HistorySize = (int)(Number(e, "HistorySize") ?? 0),
                IsRequired = Bool(e, "IsRequired"),
                KeepHistory = Bool(e, "KeepHistory"),
                UseLastEnteredAsDefaultValue = Bool(e, "UseLastEnteredAsDefaultValue")
            }).ToList();
        }

        public static XElement WriteJobCustomInfoField(JobCustomInfoField field)
        {
            var e = new XElement("JobCustomInfoField");
            SetText(e, "ShortName", field.ShortName);
            SetNumber(e, "HistorySize", field.HistorySize);
            SetBool(e, "IsRequired", field.IsRequired);
            SetBool(e, "KeepHistory", field.KeepHistory);
            SetBool(e, "UseLastEnteredAsDefaultValue", field.UseLastEnteredAsDefaultValue);
            return e;
        }

        #endregion

        #region Value metadata and attributes

        private static ParameterValueMetadata ReadMetadata(XElement e)
        {
            var module = Text(e, "Module");
            var background = Text(e, "Background");
            if (string.IsNullOrEmpty(module) && string.IsNullOrEmpty(background))
            {
                return null;
            }
            return new ParameterValueMetadata(
                string.IsNullOrEmpty(module) ? null : new ValueRestrictionGroup(new SingleModuleRestriction(module)),
                string.IsNullOrEmpty(background) ? null : new ValueDisplayOptions { BackgroundText = background });
        }

        private static void WriteMetadata(XElement e, ParameterValueMetadata metadata)
        {
            SetText(e, "Module", NullIfEmpty((metadata?.Restrictions?.ModuleRestriction as SingleModuleRestriction)?.ModuleName));
            SetText(e, "Background", metadata?.DisplayOptions?.BackgroundText);
        }

        private static string Text(XElement e, string name)
        {
            return (string)e.Attribute(name);
        }

        private static bool Bool(XElement e, string name)
        {
            var text = Text(e, name);
            return text != null && XmlConvert.ToBoolean(text.Trim().ToLowerInvariant());
        }

        private static double? Number(XElement e, string name)
        {
            var text = Text(e, name);
            return string.IsNullOrWhiteSpace(text) ? null : XmlConvert.ToDouble(text.Trim());
        }

        private static T EnumValue<T>(XElement e, string name, T defaultValue) where T : struct
        {
            var text = Text(e, name);
            if (string.IsNullOrWhiteSpace(text))
            {
                return defaultValue;
            }
            if (!Enum.TryParse(text.Trim(), false, out T value) || !Enum.IsDefined(typeof(T), value))
            {
                throw new InvalidDataException($"{text} is not a {typeof(T).Name}.");
            }
            return value;
        }

        private static void SetText(XElement e, string name, string value)
        {
            if (value != null)
            {
                e.SetAttributeValue(name, value);
            }
        }

        private static void SetBool(XElement e, string name, bool value)
        {
            if (value)
            {
                e.SetAttributeValue(name, "true");
            }
        }

        private static void SetNumber(XElement e, string name, double? value)
        {
            if (value.HasValue)
            {
                e.SetAttributeValue(name, XmlConvert.ToString(value.Value));
            }
        }

        private static string NullIfEmpty(string text)
        {
            return string.IsNullOrEmpty(text) ? null : text;
        }

        #endregion
    }
}
