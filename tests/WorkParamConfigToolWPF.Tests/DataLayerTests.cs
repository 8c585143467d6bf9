/*
 * Exercises BusinessObjectService and Helper against configuration files written by
 * TestConfiguration.Open. Each test changes data through the service, then calls Reopen so that
 * the assertions read what reached the file rather than objects still held in memory.
 * Helper.DAOFactory, Helper.GetWorkParamsDBPath and WorkParamsInfo.Default are static state that
 * each Open switches to a new file. Tests in the "Configuration" collection do not run in
 * parallel, so these tests never share that state at the same time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using DentalDB.Base.WorkParameters.Model;
using DentalDB.Base.WorkParameters.Model.Materials;
using DentalDB.Base.WorkParameters.Model.Treatment.Parameters;
using DentalDB.DataAccess.Model;
using WorkParamConfigToolWPF.Services;
using WorkParamConfigToolWPF.Utils;
using Xunit;

namespace WorkParamConfigToolWPF.Tests
{
    [Collection("Configuration")]
    public class DataLayerTests
    {
        /// <summary>
        /// Rebuilds the DAO factory from the file, dropping any object cached in memory.
        /// </summary>
        private static void Reopen(string path) => Helper.ReloadDAOFactory(path);

        [Fact]
        public void SaveMaterial_AddsANewMaterial_AndChangesAnExistingOne()
        {
            var path = TestConfiguration.Open();
            var service = new BusinessObjectService();

            service.SaveMaterial(new Material { ShortName = "PMMA", DisplayName = "Resin" });
            var zirconia = Helper.DAOFactory.MaterialDAO.GetItem("ZR");
            zirconia.DisplayName = "Zirconia HT";
            service.SaveMaterial(zirconia);

            Reopen(path);
            // The DisplayName given on save comes back as FullName once the file is read again.
            Assert.Equal("Resin", Helper.DAOFactory.MaterialDAO.GetItem("PMMA").FullName);
            Assert.Equal("Zirconia HT", Helper.DAOFactory.MaterialDAO.GetItem("ZR").FullName);
            // The count shows that saving ZR a second time updated its entry in place instead of
            // adding another one.
            Assert.Equal(3, Helper.DAOFactory.MaterialDAO.GetItems().Count);
        }

        [Fact]
        public void DeleteMaterial_RemovesItsWorkDefinitionsAndSortOrderEntry()
        {
            var path = TestConfiguration.Open();

            // Deleting a material also has to remove its work definition from every work type and
            // its entry in the material sort order.
            new BusinessObjectService().DeleteMaterial(Helper.DAOFactory.MaterialDAO.GetItem("ZR"));

            Reopen(path);
            Assert.Null(Helper.DAOFactory.MaterialDAO.GetItem("ZR"));
            Assert.All(Helper.DAOFactory.WorkTypeDAO.GetItems(), wt => Assert.Null(wt.GetWorkDefinition("ZR")));
            // EMAX's definition on Crown must survive, so the delete touches only ZR.
            Assert.NotNull(Helper.DAOFactory.WorkTypeDAO.GetItem("Crown").GetWorkDefinition("EMAX"));
            Assert.Equal(new[] { "EMAX" }, WorkParamsInfo.Default.GetMaterialSortOrder());
        }

        [Fact]
        public void SaveParameter_ThenDelete_RemovesItFromEveryWorkType()
        {
            var path = TestConfiguration.Open();
            var service = new BusinessObjectService();
            // Before it can be added to a work type, the parameter has to be saved and then
            // fetched again from the DAO.
            var angle = new NumericParameterRanged { ShortName = "Angle", DefaultValue = 5, MinValue = 0, MaxValue = 10, StepSize = 1 };
            service.SaveParameter(angle);
            var crown = Helper.DAOFactory.WorkTypeDAO.GetItem("Crown");
            service.AddParameterToWorkType(crown, Helper.DAOFactory.WorkParameterDAO.GetItem("Angle"));
            service.SaveWorkType(crown);
            Reopen(path);
            Assert.Contains(Helper.DAOFactory.WorkTypeDAO.GetItem("Crown").NumericWorkTypeParameters, p => p.Parameter.ShortName == "Angle");

            // CementGap and Angle are deleted together so that the loop below can require no
            // numeric parameter at all, neither on a work type nor among any work definition's
            // values.
            service.DeleteParameter(Helper.DAOFactory.WorkParameterDAO.GetItem("CementGap"));
            service.DeleteParameter(Helper.DAOFactory.WorkParameterDAO.GetItem("Angle"));

            Reopen(path);
            Assert.Null(Helper.DAOFactory.WorkParameterDAO.GetItem("CementGap"));
            foreach (var workType in Helper.DAOFactory.WorkTypeDAO.GetItems())
            {
                Assert.Empty(workType.NumericWorkTypeParameters);
                Assert.All(workType.UsedMaterials, wd => Assert.Empty(wd.GetNumericParams(true)));
            }
        }

        [Fact]
        public void SaveWorkType_KeepsNameAndFlags()
        {
            var path = TestConfiguration.Open();
            var inlay = Helper.DAOFactory.WorkTypeDAO.GetItem("Inlay");
            inlay.WorkName = "Inlay (ceramic)";
            inlay.ConnectorPossible = true;

            new BusinessObjectService().SaveWorkType(inlay);

            Reopen(path);
            var saved = Helper.DAOFactory.WorkTypeDAO.GetItem("Inlay");
            Assert.Equal("Inlay (ceramic)", saved.WorkName);
            Assert.True(saved.ConnectorPossible);
            // Saving the work type keeps the ZR work definition it already had.
            Assert.NotNull(saved.GetWorkDefinition("ZR"));
        }

        [Fact]
        public void ReloadDAOFactory_SwitchesBetweenConfigurationFiles()
        {
            var first = TestConfiguration.Open();
            // The second file lacks the EMAX material and is written under a different name;
            // opening it makes it the current file.
            var second = TestConfiguration.Open(TestConfiguration.Sample.Replace("\"PMMA\"", "\"x\"").Replace("<Material ShortName=\"EMAX\" DisplayName=\"Lithium disilicate\"/>", ""),
                "WorkParamsDB-Lab.xml");
            Assert.Null(Helper.DAOFactory.MaterialDAO.GetItem("EMAX"));
            Assert.Equal(second, Helper.GetWorkParamsDBPath());

            // Reloading the first path switches the factory and the reported path back to it.
            Reopen(first);
            Assert.NotNull(Helper.DAOFactory.MaterialDAO.GetItem("EMAX"));
            Assert.Equal(first, Helper.GetWorkParamsDBPath());
        }

        [Fact]
        public void RenamedValues_StayChosenByTheirRestorationsAndMaterials()
        {
            // The sample is edited so that Crown chooses the Margin value Shoulder and its EMAX
            // definition chooses Layers 1, which gives the renames below something to carry along.
            var path = TestConfiguration.Open(TestConfiguration.Sample
                .Replace("<EnumValue Parameter=\"Layers\"/><TextValue Parameter=\"Margin\"/>", "<EnumValue Parameter=\"Layers\"/><TextValue Parameter=\"Margin\" Value=\"Shoulder\"/>")
                .Replace("<WorkDefinition Material=\"EMAX\"/>", "<WorkDefinition Material=\"EMAX\"><EnumValue Parameter=\"Layers\" Value=\"1\"/></WorkDefinition>"));
            var service = new BusinessObjectService();
            var margin = (TextualParameter)Helper.DAOFactory.WorkParameterDAO.GetItem("Margin");
            var shoulder = margin.ParameterList.Single(v => v.ShortName == "Shoulder");
            var layers = (NumericParameterEnumerative)Helper.DAOFactory.WorkParameterDAO.GetItem("Layers");

            shoulder.ShortName = "Shoulder2";
            service.SaveParameter(margin);
            // The editor stays on the saved parameter: a second rename follows the first.
            shoulder.ShortName = "Shoulder3";
            service.SaveParameter(margin);
            // Changing the value 1 to 5 must follow through to the EMAX definition that chose 1.
            layers.Values.Single(v => v.Value == 1).Value = 5;
            service.SaveParameter(layers);

            Reopen(path);
            var crown = Helper.DAOFactory.WorkTypeDAO.GetItem("Crown");
            Assert.Equal("Shoulder3", crown.TextualWorkTypeParameters.Single().Value.ShortName);
            Assert.Equal(5, crown.GetWorkDefinition("EMAX").FindNumericEnumParameter(layers).Value.Value);
            IList<WorkType> users = null;
            var renamed = ((TextualParameter)Helper.DAOFactory.WorkParameterDAO.GetItem("Margin")).ParameterList.Single(v => v.ShortName == "Shoulder3");
            // After the rename, the value still counts as used by a work type.
            Assert.True(Helper.DAOFactory.WorkTypeDAO.IsTextualParameterValueInUseByWorkType(renamed, ref users));
        }

        [Fact]
        public void GetWorkParamsFromDentalProject_ReturnsTheConfiguration_OrNullWithoutOne()
        {
            // Open is called here only to get a folder for the project files.
            var folder = Path.GetDirectoryName(TestConfiguration.Open());
            var configuration = Encoding.UTF8.GetBytes(TestConfiguration.Sample);
            var packed = new MemoryStream();
            // leaveOpen keeps packed usable after the gzip stream is disposed, and that dispose
            // writes out the final compressed block before ToArray reads the bytes.
            using (var gzip = new GZipStream(packed, CompressionLevel.Optimal, true))
                gzip.Write(configuration, 0, configuration.Length);
            var project = Path.Combine(folder, "case.dentalproject");
            File.WriteAllText(project, "<Treatment><WorkParams>" + Convert.ToBase64String(packed.ToArray()) + "</WorkParams></Treatment>");
            var empty = Path.Combine(folder, "empty.dentalproject");
            File.WriteAllText(empty, "<Treatment><Other/></Treatment>");

            // The WorkParams element holds base64 gzip of the configuration, so the bytes returned
            // must equal the original UTF-8 text.
            Assert.Equal(configuration, Helper.GetWorkParamsFromDentalProject(project));
            // A project with no WorkParams element gives null rather than an error.
            Assert.Null(Helper.GetWorkParamsFromDentalProject(empty));
        }
    }
}
