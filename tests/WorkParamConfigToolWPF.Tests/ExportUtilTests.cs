/*
 * Checks the XML and image files that ExportUtil writes from one fixed configuration. The
 * constructor writes that configuration into a fresh temporary folder and loads it into the shared
 * static Helper.DAOFactory, so every test starts from the same data. Each test then calls one
 * export method and reads the result back through Exported and Load. Dispose removes the whole
 * folder, export output included. The class is in the Configuration collection, so xUnit does not
 * run it at the same time as the other classes that replace the static factory.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DentalConfig;
using WorkParamConfigToolWPF.Utils;
using Xunit;

namespace WorkParamConfigToolWPF.Tests
{
    /// <summary>
    /// Each test opens its own small configuration in a temporary folder and reads the files that
    /// ExportUtil writes into the folder "Export" beside it.
    /// </summary>
    [Collection("Configuration")]
    public class ExportUtilTests : IDisposable
    {
        /// <summary>
        /// The fixture gives each export a case to tell apart. MaterialSortOrder names only
        /// Zirconia, so listing order differs from file order. Acryl has no DisplayName and Inlay
        /// has no text entry, so the fallback to the short name shows. The image "unused" is
        /// referenced by no material. Margin is textual and carries a dependent parameter. Crown
        /// overrides CementGap for Zirconia but not for Emax.
        /// </summary>
        private const string Configuration = @"<WorkParamsDB>
  <MaterialSortOrder><Material>Zirconia</Material></MaterialSortOrder>
  <Texts>
    <Text Key=""WorkType.Crown"">Full crown</Text>
    <Text Key=""Parameter.CementGap"">Cement gap</Text>
    <Text Key=""MaterialProperty.Shade"">Tooth shade</Text>
  </Texts>
  <MaterialProperties><MaterialProperty ShortName=""Shade""/></MaterialProperties>
  <MaterialImages>
    <MaterialImage Name=""zr"" Text=""Zirconia"">iVBORw0KGgoA</MaterialImage>
    <MaterialImage Name=""unused"">/9j/4A==</MaterialImage>
  </MaterialImages>
  <Materials>
    <Material ShortName=""Emax"" DisplayName=""e.max CAD""><CompatibleMaterial>LS2</CompatibleMaterial></Material>
    <Material ShortName=""Zirconia"" DisplayName=""Zirconia HT"" Image=""zr"">
      <CompatibleMaterial>ZI</CompatibleMaterial><CompatibleMaterial>ZIHT</CompatibleMaterial>
      <MaterialParameter Property=""Shade"" Default=""A2"">
        <Category ShortName=""Vita""/>
        <Value ShortName=""A1"" Category=""Vita""/><Value ShortName=""A2"" Category=""Vita""/>
      </MaterialParameter>
    </Material>
    <Material ShortName=""Acryl""/>
  </Materials>
  <Parameters>
    <RangedParameter ShortName=""CementGap"" Default=""0.05"" Min=""0"" Max=""0.2"" Step=""0.01"" Unit=""mm""/>
    <EnumParameter ShortName=""Layers"" Default=""2""><Value Value=""1"" Keyword=""One""/><Value Value=""2"" Keyword=""Two""/></EnumParameter>
    <TextualParameter ShortName=""Margin"" Default=""Chamfer"">
      <Value ShortName=""Chamfer""/><Value ShortName=""Shoulder""/>
      <DependentParameter ShortName=""Angle"" Kind=""DropDownList"">
        <ValueGroup Reference=""Chamfer""><Value ShortName=""Deg30"" Keyword=""K30""/><Value ShortName=""Deg45"" Keyword=""K45""/></ValueGroup>
      </DependentParameter>
    </TextualParameter>
  </Parameters>
  <WorkTypes>
    <WorkType ShortName=""Crown"" ConnectorPossible=""true"">
      <RangedValue Parameter=""CementGap"" Value=""0.06""/><EnumValue Parameter=""Layers""/><TextValue Parameter=""Margin""/>
      <WorkDefinition Material=""Zirconia"">
        <RangedValue Parameter=""CementGap"" Value=""0.04"" Min=""0"" Max=""0.1""/><TextValue Parameter=""Margin"" Value=""Shoulder""/>
      </WorkDefinition>
      <WorkDefinition Material=""Emax""/>
    </WorkType>
    <WorkType ShortName=""Inlay""><RangedValue Parameter=""CementGap""/></WorkType>
  </WorkTypes>
</WorkParamsDB>";

        /// <summary>
        /// Temporary folder unique to this test instance. It holds WorkParamsDB.xml and the Export
        /// folder the assertions read from.
        /// </summary>
        private readonly string _folder;

        public ExportUtilTests()
        {
            // xUnit creates a new instance for each test, so the GUID gives every test its own
            // folder and files from another run are never read.
            _folder = Path.Combine(Path.GetTempPath(), "ExportUtilTests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_folder);
            var file = Path.Combine(_folder, "WorkParamsDB.xml");
            File.WriteAllText(file, Configuration);
            // Replaces the shared static factory with this file. The exports below read from it,
            // which is why the class must not overlap with other classes in the collection.
            Helper.ReloadDAOFactory(file);
        }

        public void Dispose()
        {
            // The recursive delete removes the Export output together with the configuration file.
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Path of one export output. For example, Exported("MaterialList.xml") combines _folder,
        /// "Export" and the name.
        /// </summary>
        private string Exported(string name) => Path.Combine(_folder, "Export", name);

        private XElement Load(string name) => XElement.Load(Exported(name));

        /// <summary>
        /// Reads the ShortName attribute of each direct child with the given element name, in
        /// document order. A child without the attribute gives null.
        /// </summary>
        private static string[] ShortNames(XElement parent, string element) =>
            parent.Elements(element).Select(e => (string)e.Attribute("ShortName")).ToArray();

        [Fact]
        public void ExportRecoTypeList_WritesWorkTypesWithNamesAndFlags()
        {
            ExportUtil.ExportRecoTypeList(false);

            var root = Load("RecoTypeList.xml");
            // Work types keep their configuration order. Crown's Name comes from the text
            // WorkType.Crown. Inlay has no text, so its short name is expected as its Name.
            Assert.Equal(new[] { "Crown", "Inlay" }, ShortNames(root, "WorkType"));
            var crown = root.Elements("WorkType").First();
            Assert.Equal("Full crown", (string)crown.Attribute("Name"));
            Assert.True((bool)crown.Attribute("ConnectorPossible"));
            // AutoConnector appears nowhere in the configuration, yet the attribute must be
            // written, as false.
            Assert.False((bool)crown.Attribute("AutoConnector"));
            Assert.Equal("Inlay", (string)root.Elements("WorkType").Last().Attribute("Name"));
        }

        [Fact]
        public void ExportMaterialList_WritesMaterialsInListOrderWithImageAndClasses()
        {
            ExportUtil.ExportMaterialList(false);

            var root = Load("MaterialList.xml");
            // Zirconia comes first because MaterialSortOrder lists it. The two unlisted materials
            // are expected as Acryl then Emax, which is not their file order.
            Assert.Equal(new[] { "Zirconia", "Acryl", "Emax" }, ShortNames(root, "Material"));
            var zirconia = root.Elements("Material").First();
            Assert.Equal("Zirconia HT", (string)zirconia.Attribute("Name"));
            Assert.Equal("zr", (string)zirconia.Attribute("ImageName"));
            // Material classes come from the CompatibleMaterial entries, kept in their order.
            Assert.Equal(new[] { "ZI", "ZIHT" }, zirconia.Elements("MaterialClass").Select(e => e.Value).ToArray());
            // Acryl has no DisplayName, so its short name is expected as its Name.
            Assert.Equal("Acryl", (string)root.Elements("Material").ElementAt(1).Attribute("Name"));
        }

        [Fact]
        public void ExportMaterialParametersList_WritesPropertiesWithValues()
        {
            ExportUtil.ExportMaterialParametersList(false);

            var materials = Load("MaterialParametersList.xml").Elements("Material").ToList();
            // Assert.Single checks that Zirconia has exactly one property and also returns it for
            // the checks that follow.
            var shade = Assert.Single(materials.Single(m => (string)m.Attribute("ShortName") == "Zirconia").Elements("MaterialProperty"));
            Assert.Equal("Shade", (string)shade.Attribute("ShortName"));
            // The description is looked up through the text key MaterialProperty.Shade. A missing
            // text would show up here.
            Assert.Equal("Tooth shade", (string)shade.Attribute("Description"));
            Assert.Equal("A2", (string)shade.Attribute("Default"));
            Assert.Equal(new[] { "A1", "A2" }, ShortNames(shade, "Value"));
            Assert.All(shade.Elements("Value"), v => Assert.Equal("Vita", (string)v.Attribute("Category")));
            // Emax has no MaterialParameter, yet it is still written, as an element with no
            // children.
            Assert.Empty(materials.Single(m => (string)m.Attribute("ShortName") == "Emax").Elements());
        }

        [Fact]
        public void ExportConstructionParameterList_WritesNumericParametersOnly()
        {
            ExportUtil.ExportConstructionParameterList(false);

            var root = Load("ConstructionParameterList.xml");
            // Only RangedParameter and EnumParameter elements are expected. The last assertion
            // searches the whole serialized text to prove the textual Margin is absent.
            var gap = Assert.Single(root.Elements("RangedParameter"));
            Assert.Equal("CementGap", (string)gap.Attribute("ShortName"));
            Assert.Equal("Cement gap", (string)gap.Attribute("Description"));
            // Reads Min, Max, Step and Default in that order as doubles and compares them with the
            // configuration's 0, 0.2, 0.01 and 0.05.
            Assert.Equal(new[] { 0, 0.2, 0.01, 0.05 }, new[] { "Min", "Max", "Step", "Default" }.Select(a => (double)gap.Attribute(a)).ToArray());
            Assert.Equal("mm", (string)gap.Attribute("Unit"));
            var layers = Assert.Single(root.Elements("EnumParameter"));
            Assert.Equal(2, (double)layers.Attribute("Default"));
            // Enum values are checked by Keyword, in the order One, Two.
            Assert.Equal(new[] { "One", "Two" }, layers.Elements("Value").Select(v => (string)v.Attribute("Keyword")).ToArray());
            Assert.DoesNotContain("Margin", root.ToString());
        }

        [Fact]
        public void ExportAllRecoInfos_WritesTheFourLists()
        {
            ExportUtil.ExportAllRecoInfos(false);

            // Only checks that the four files exist. The single-list tests above cover their
            // content.
            Assert.All(new[] { "RecoTypeList.xml", "MaterialList.xml", "MaterialParametersList.xml", "ConstructionParameterList.xml" },
                name => Assert.True(File.Exists(Exported(name)), name));
        }

        [Fact]
        public void ExportMaterialClassInfo_WritesEveryClassWithItsMaterials()
        {
            ExportUtil.ExportMaterialClassInfo(false);

            var classes = Load("MaterialClassInfo.xml").Elements("MaterialClass").ToList();
            // The class list comes from MaterialPrototypeHelper, so one element per prototype is
            // expected, in the same order, whether or not any material refers to it.
            Assert.Equal(MaterialPrototypeHelper.MaterialPrototypes.Select(p => p.Id), classes.Select(c => (string)c.Attribute("Id")));
            XElement Class(string id) => classes.Single(c => (string)c.Attribute("Id") == id);
            // Materials are grouped through their CompatibleMaterial entries: ZI holds only
            // Zirconia and LS2 only Emax. WAX is used by no material and so has no children.
            Assert.Equal(new[] { "Zirconia" }, ShortNames(Class("ZI"), "Material"));
            Assert.Equal(new[] { "Emax" }, ShortNames(Class("LS2"), "Material"));
            Assert.Empty(Class("WAX").Elements());
            // The description is only required to be non-empty, because this configuration
            // supplies no text for it.
            Assert.False(string.IsNullOrEmpty((string)Class("ZI").Attribute("Description")));
        }

        [Fact]
        public void GenerateWorkParams_WritesValuesPerWorkTypeAndMaterial()
        {
            ExportUtil.GenerateWorkParams(false);

            var parameters = Load("WorkParamsInfo.xml").Elements("Parameter").ToList();
            XElement Parameter(string name) => parameters.Single(p => (string)p.Attribute("ShortName") == name);
            XElement Child(XElement parent, string element, string name) => parent.Elements(element).Single(e => (string)e.Attribute("ShortName") == name);

            // Values resolve through three levels: the parameter default 0.05, Crown's own 0.06,
            // then the Zirconia work definition's 0.04 with its own Max of 0.1. Emax's definition
            // has no value, so it is expected to inherit Crown's 0.06. Inlay's RangedValue has no
            // value, so Inlay gets the default 0.05.
            var gap = Parameter("CementGap");
            Assert.Equal("Ranged", (string)gap.Attribute("Kind"));
            Assert.Equal(new[] { "Crown", "Inlay" }, ShortNames(gap, "WorkType"));
            var crownGap = Child(gap, "WorkType", "Crown");
            Assert.Equal(0.06, (double)crownGap.Attribute("Value"));
            Assert.Equal(new[] { "Zirconia", "Emax" }, ShortNames(crownGap, "Material"));
            Assert.Equal(0.04, (double)Child(crownGap, "Material", "Zirconia").Attribute("Value"));
            Assert.Equal(0.1, (double)Child(crownGap, "Material", "Zirconia").Attribute("Max"));
            Assert.Equal(0.06, (double)Child(crownGap, "Material", "Emax").Attribute("Value"));
            Assert.Equal(0.05, (double)Child(gap, "WorkType", "Inlay").Attribute("Value"));

            var margin = Parameter("Margin");
            // Only Crown has a TextValue for Margin, so Inlay is not listed. Crown gives no value,
            // so the default Chamfer applies there and for Emax, while Zirconia overrides it with
            // Shoulder.
            Assert.Equal(new[] { "Crown" }, ShortNames(margin, "WorkType"));
            Assert.Equal("Chamfer", (string)margin.Element("WorkType").Attribute("Value"));
            Assert.Equal("Shoulder", (string)Child(margin.Element("WorkType"), "Material", "Zirconia").Attribute("Value"));
            Assert.Equal("Chamfer", (string)Child(margin.Element("WorkType"), "Material", "Emax").Attribute("Value"));
            // Layers has no value on Crown either, so its default of 2 is expected.
            Assert.Equal(2, (double)Parameter("Layers").Element("WorkType").Attribute("Value"));
        }

        [Fact]
        public void GenerateDependentParamTranslation_WritesALanguageFileWithTheDependentNames()
        {
            ExportUtil.GenerateDependentParamTranslation(false);

            // The root name is checked directly. The entries are then read back through
            // TranslationTable.
            Assert.Equal("Translations", Load("DependentParamTranslation.xml").Name.LocalName);
            var table = new TranslationTable();
            table.Load(Exported("DependentParamTranslation.xml"));
            string text = null;
            // Keys take the form DependentParameter.<name> for the parameter and
            // DependentParameter.<name>.<value> for each value. Each text is expected to be the
            // short name.
            Assert.True(table.TryTranslate("DependentParameter.Angle", ref text));
            Assert.Equal("Angle", text);
            Assert.Equal("Deg30", table["DependentParameter.Angle.Deg30"]);
            Assert.Equal("Deg45", table["DependentParameter.Angle.Deg45"]);
            // Angle plus its two values, so the file is expected to hold exactly three Translation
            // elements.
            Assert.Equal(3, Load("DependentParamTranslation.xml").Elements("Translation").Count());
        }

        [Fact]
        public void ExportReorderedMaterialConfiguration_OrdersMaterialsAsTheList()
        {
            ExportUtil.ExportReorderedMaterialConfiguration(false);

            var root = Load("ReorderedMaterialConfiguration.xml");
            // Materials get the same order as in MaterialList.xml, and the Zirconia element keeps
            // its Image attribute.
            Assert.Equal(new[] { "Zirconia", "Acryl", "Emax" }, ShortNames(root.Element("Materials"), "Material"));
            Assert.Equal("zr", (string)root.Element("Materials").Element("Material").Attribute("Image"));
            // Both work types are expected to be carried over.
            Assert.Equal(2, root.Element("WorkTypes").Elements().Count());
        }

        [Fact]
        public void ExportMaterialImages_WritesAllOrOnlyTheUsedImages()
        {
            var images = Exported("Images");

            // With false, every stored image is written, including the one no material uses. Each
            // file is named after the image's Name, with the extension the test lists.
            ExportUtil.ExportMaterialImages(false);
            Assert.Equal(new[] { "unused.jpg", "zr.png" }, Directory.GetFiles(images).Select(Path.GetFileName).OrderBy(n => n).ToArray());
            // The file holds the bytes decoded from the element's base64 text.
            Assert.Equal(Convert.FromBase64String("iVBORw0KGgoA"), File.ReadAllBytes(Path.Combine(images, "zr.png")));

            // With true, only zr.png is expected in the folder afterwards, so the file left by the
            // first call must be gone too.
            ExportUtil.ExportMaterialImages(true);
            Assert.Equal(new[] { "zr.png" }, Directory.GetFiles(images).Select(Path.GetFileName).ToArray());
        }
    }
}
