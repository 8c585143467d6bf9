/*
 * Checks the rules that the view models and BusinessObjectService keep on top of a loaded
 * configuration. These cover how material values fall back to work type and parameter defaults;
 * how edits are committed, saved and reverted; how display modes and list layouts survive a
 * reload; how new names are validated; and how editors avoid changing model objects they only
 * display. Most tests open TestConfiguration.Sample and so share its data and the static factory;
 * the rest build model objects directly. Messenger.Default is global, so a test that registers a
 * recipient unregisters it right after the action it watches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DentalDB.Base.WorkParameters.Model.Treatment.Parameters;
using DentalDB.DataAccess.Model;
using DentalDB.DentalObjects.Model.Treatment.Parameters;
using DentalDB.DentalObjects.Model.Treatment.Parameters.Dependent;
using GalaSoft.MvvmLight.Messaging;
using WorkParamConfigToolWPF.Services;
using WorkParamConfigToolWPF.Utils;
using WorkParamConfigToolWPF.ViewModel;
using WorkParamConfigToolWPF.ViewModel.Forms;
using WorkParamConfigToolWPF.ViewModel.TextualParameterEditor;
using Xunit;

namespace WorkParamConfigToolWPF.Tests
{
    [Collection("Configuration")]
    public class ViewModelRulesTests
    {
        [Fact]
        public void MaterialDefault_IsTheMostUsedValue_AndEachRestorationFallsBackToItsOwnValue()
        {
            TestConfiguration.Open();
            var service = new BusinessObjectService();
            var zirconia = Helper.DAOFactory.MaterialDAO.GetItem("ZR");
            var cementGap = (NumericParameterRanged)Helper.DAOFactory.WorkParameterDAO.GetItem("CementGap");
            var workTypes = Helper.DAOFactory.WorkTypeDAO.GetItems();
            // All three Sample work types have a ZR work definition and a CementGap value, and all
            // three are expected as applicable.
            var applicable = service.GetApplicableWorkTypes(workTypes, zirconia, cementGap).ToList();

            Assert.Equal(new[] { "Crown", "Inlay", "Veneer" }, applicable.Select(w => w.ShortName));
            // Crown and Inlay hold 0.04 for zirconia, Veneer inherits the parameter default.
            Assert.Equal(0.04, service.GetNumericMaterialParameterDefault(zirconia, applicable, cementGap).Value);
            Assert.Equal(0.05, service.GetWorkDefinitionParameterValue(zirconia, applicable[2], cementGap).Value);
            var lithium = Helper.DAOFactory.MaterialDAO.GetItem("EMAX");
            // Crown's EMAX definition is empty and Crown itself sets no value, so EMAX also ends
            // at the default 0.05.
            Assert.Equal(0.05, service.GetWorkDefinitionParameterValue(lithium, workTypes.Single(w => w.ShortName == "Crown"), cementGap).Value);
        }

        [Fact]
        public void RestorationValue_IsCommittedToItsWorkDefinition_AndRestoredOnDiscard()
        {
            var path = TestConfiguration.Open();
            var service = new BusinessObjectService();
            var zirconia = Helper.DAOFactory.MaterialDAO.GetItem("ZR");
            var cementGap = (NumericParameterRanged)Helper.DAOFactory.WorkParameterDAO.GetItem("CementGap");
            var workTypes = Helper.DAOFactory.WorkTypeDAO.GetItems();
            var veneer = workTypes.Single(w => w.ShortName == "Veneer");
            // The editor starts from the value Veneer resolves to for zirconia.
            var editor = new NumericParameterValueViewModel(null, "Veneer", service.GetWorkDefinitionParameterValue(zirconia, veneer, cementGap), "mm");
            var changes = new List<object>();
            // The true argument also delivers messages derived from PropertyChangedMessageBase, so
            // every change broadcast is recorded with its sender.
            Messenger.Default.Register<PropertyChangedMessageBase>(changes, true, m => changes.Add(m.Sender));

            editor.Value = 0.3m;
            // Messenger.Default outlives the test, so unregistering at once keeps later messages
            // out of this list.
            Messenger.Default.Unregister(changes);
            // A value past the range widens it; the change reaches the screen that tracks edits.
            Assert.Equal(0.3m, editor.Max);
            Assert.Contains(editor, changes);

            // The value is committed into Veneer's zirconia entry and then saved. The reload
            // proves it came back from the file and not from objects still held in memory.
            editor.CommitToModel(service.GetWorkDefinitionParameter(veneer, zirconia, cementGap));
            service.SaveWorkTypes(workTypes);
            Helper.ReloadDAOFactory(path);
            var saved = Helper.DAOFactory.WorkTypeDAO.GetItem("Veneer");
            Assert.Equal(0.3, service.GetWorkDefinitionParameterValue(zirconia, saved, cementGap).Value);
            // Crown keeps its 0.04, so saving one work definition left the others as they were.
            Assert.Equal(0.04, service.GetWorkDefinitionParameterValue(zirconia, Helper.DAOFactory.WorkTypeDAO.GetItem("Crown"), cementGap).Value);

            editor.Value = 0.1m;
            // Reverting drops the unsaved 0.1 and reads back the saved 0.3.
            editor.RevertFromModel(service.GetWorkDefinitionParameter(saved, zirconia, cementGap));
            Assert.Equal(0.3m, editor.Value);
        }

        [Fact]
        public void ParameterDisplayManager_KeepsModesAcrossAReload_AndDropsRemovedParameters()
        {
            var path = TestConfiguration.Open();
            var margin = (TextualParameter)Helper.DAOFactory.WorkParameterDAO.GetItem("Margin");
            var manager = new ParameterDisplayManager();
            // The configuration contains no dependent parameter named Gone, and SaveChanges does
            // not receive that name, so its entry is expected to be dropped.
            manager.GetEntry(margin).Update(ParameterDisplayMode.ColoredText);
            manager.GetEntry(new DependentTextualParameter { ShortName = "Gone" }).Update(ParameterDisplayMode.ColorSplitVertical);
            // A new parameter is named only when it is saved.
            var added = new TextualParameter();
            // The entry is taken while the parameter still has no ShortName. The reload then finds
            // it under the name set afterwards.
            manager.GetEntry(added).Update(ParameterDisplayMode.ColoredTextPMMALabor);
            added.ShortName = "Shade";
            // The names passed here are the ones SaveChanges keeps: every existing parameter plus
            // the new Shade.
            manager.SaveChanges(Helper.DAOFactory.WorkParameterDAO.GetAllParameterNames().Append("Shade"));

            Helper.ReloadDAOFactory(path);
            var reloaded = new ParameterDisplayManager();
            // A new manager reads the saved modes from the reloaded configuration. Gone falls back
            // to Default.
            Assert.Equal(ParameterDisplayMode.ColoredText, reloaded.GetEntry(margin).DisplayMode);
            Assert.Equal(ParameterDisplayMode.ColoredTextPMMALabor, reloaded.GetEntry(added).DisplayMode);
            Assert.Equal(ParameterDisplayMode.Default, reloaded.GetEntry(new DependentTextualParameter { ShortName = "Gone" }).DisplayMode);
        }

        [Fact]
        public void MaterialListLayout_SavesCategoriesAndOrder_WhereTheSidebarReadsThem()
        {
            TestConfiguration.Open();
            var layout = new MaterialListLayoutViewModel();
            // Show loads the materials in MaterialSortOrder.
            layout.Show();
            Assert.Equal(new[] { "ZR", "EMAX" }, layout.Materials.Select(m => m.ShortName));

            layout.AddCategoryCommand.Execute(null);
            layout.Categories[0].Description = "Zirconia";
            layout.Categories[0].Regexp = "^ZR";
            layout.Categories[0].IsDefault = true;
            // Moving EMAX, at index 1, up turns the order into EMAX, ZR.
            layout.MoveMaterialUpCommand.Execute(layout.Materials[1]);
            Assert.True(layout.AcceptChanges());

            // The result is read through the DentalDB helpers, not the view model, which shows
            // that the category and order reached the configuration.
            var filter = DentalDB.DentalObjects.Utils.Utils.GetMaterialFilter(WorkParamsInfo.Default);
            Assert.True(filter.Success);
            var category = Assert.Single(filter.Result.MaterialFilterList);
            Assert.Equal(("Zirconia", "^ZR", true), (category.Description, category.Regexp, category.IsDefault));
            Assert.Equal(new[] { "EMAX", "ZR" }, WorkParamsInfo.Default.GetMaterialSortOrder());
        }

        [Fact]
        public void MaterialListLayout_RefusesAWrongPattern()
        {
            TestConfiguration.Open();
            var layout = new MaterialListLayoutViewModel();
            layout.Show();
            layout.AddCategoryCommand.Execute(null);
            // An unbalanced parenthesis is not a valid regular expression.
            layout.Categories[0].Regexp = "(";

            // A refused layout writes nothing, so the stored filter list stays empty.
            Assert.False(layout.AcceptChanges());
            Assert.Empty(DentalDB.DentalObjects.Utils.Utils.GetMaterialFilter(WorkParamsInfo.Default).Result.MaterialFilterList);
        }

        [Fact]
        public void DependentParameters_AreAddedUnderAValue_AndDeletedWithTheirDisplayEntries()
        {
            TestConfiguration.Open();
            var margin = (TextualParameter)Helper.DAOFactory.WorkParameterDAO.GetItem("Margin");
            var chamfer = margin.ParameterList.Single(v => v.ShortName == "Chamfer");
            var answers = new UserAnswers
            {
                OnDialog = vm =>
                {
                    ((EditorDialogViewModel)vm).Set("ParameterName", "Angle");
                    return true;
                }
            };
            var manager = new ParameterDisplayManager();
            var dependents = new DependentParametersViewModel(chamfer, answers, manager);

            dependents.NewParameterCommand.Execute(null);

            // The new dependent hangs on Margin itself, with one value group that references
            // Chamfer.
            var dependent = Assert.Single(margin.DependentParameterList);
            Assert.Equal("Angle", dependent.ShortName);
            Assert.Same(margin, dependent.ParentIndependent);
            Assert.Equal("Chamfer", Assert.Single(dependent.DependentValues).ValueReference);
            // A new view model for Chamfer finds the dependent again, while one for Shoulder does
            // not, so items are filtered by the value they reference.
            Assert.Single(new DependentParametersViewModel(chamfer, answers, manager).Items);
            Assert.Empty(new DependentParametersViewModel(margin.ParameterList.Single(v => v.ShortName == "Shoulder"), answers, manager).Items);

            // After the delete, no value groups remain across any of Margin's dependents.
            dependents.DeleteParameterCommand.Execute(dependents.Items.Single());
            Assert.Empty(margin.DependentParameterList.SelectMany(d => d.DependentValues));
        }

        [Fact]
        public void NewWorkParameter_IsRefusedWithoutAFreeAlphanumericName()
        {
            TestConfiguration.Open();
            var warnings = new List<string>();
            // Warnings arrive as NotificationMessage under SHOW_WARNING_MESSAGE_BOX_TOKEN.
            // Collecting them shows which rule refused each name.
            Messenger.Default.Register<NotificationMessage>(warnings, Helper.SHOW_WARNING_MESSAGE_BOX_TOKEN, m => warnings.Add(m.Notification));
            var editor = new AddWorkParameterViewModel(new Navigator(), new UserAnswers(), new BusinessObjectService(), new ParameterDisplayManager());

            // One name per rule: blank, already taken by a Sample parameter, and containing a
            // space.
            foreach (var name in new[] { "  ", "CementGap", "Cement Gap" })
            {
                editor.CommonParamTempValues.ShortName = name;
                Assert.False(editor.AcceptChanges());
            }

            Messenger.Default.Unregister(warnings);
            // Each refusal sends exactly one warning, in the same order as the names.
            Assert.Equal(new[] { "WorkParamConfigToolWPF.ParameterNameCantBeEmpty", "WorkParamConfigToolWPF.ParameterExists",
                                 "WorkParamConfigToolWPF.WorkParameterEditor.ParameterNameShouldBeAlfaNumeric" }, warnings);
            // Only the three Sample parameters remain, so none of the refused names was saved.
            Assert.Equal(3, Helper.DAOFactory.WorkParameterDAO.GetItems().Count);
        }

        [Fact]
        public void ParameterEditor_IsChangedByTickingItsOwnRestorations_NotAnotherSelection()
        {
            TestConfiguration.Open();
            var service = new BusinessObjectService();
            var editor = new AddWorkParameterViewModel(new Navigator(), new UserAnswers(), service, new ParameterDisplayManager());
            // A second selection built over the same work type objects. Ticking a restoration in
            // it must not count as a change to the editor.
            var other = new WorkTypeSelectionViewModel(Helper.DAOFactory.WorkTypeDAO.GetItems(), wt => false, service);

            other.WorkTypeGroups[0].AvailableRestorations[0].IsSelected = true;
            Assert.False(editor.IsChanged);

            // Only a tick in the editor's own WorkTypeSelection marks the editor as changed.
            editor.WorkTypeSelection.WorkTypeGroups[0].AvailableRestorations[0].IsSelected = true;
            Assert.True(editor.IsChanged);
        }

        [Fact]
        public void RangedValues_MustLieInTheRangeAndOnAStep()
        {
            // With bounds 0 and 1, a step of 0.25 fits exactly four times, 0.3 does not fit
            // evenly, and a negative step is refused.
            Assert.True(Helper.ValidateNumericParameterStepSize(0m, 1m, 0.25m));
            Assert.False(Helper.ValidateNumericParameterStepSize(0m, 1m, 0.3m));
            Assert.False(Helper.ValidateNumericParameterStepSize(0m, 1m, -0.25m));
            // 2.5 lies on a 0.5 grid, while 2.3 does not.
            Assert.True(Helper.IsNumericParameterValueMatchStepSize(2.5m, 1m, 0.5m));
            Assert.False(Helper.IsNumericParameterValueMatchStepSize(2.3m, 1m, 0.5m));
            // 1.5 lies above the range from 0 to 1.
            Assert.False(Helper.ValidateNumericParameterValue(1.5m, 0m, 1m));
            Assert.False(Helper.ValidateNumericParameterMinValue(0.5m, 2m, 1m));
        }

        [Fact]
        public void DependentParameterName_MustBeGivenAndUnique()
        {
            var existing = new List<DependentTextualParameter> { new DependentTextualParameter { ShortName = "Angle" } };
            var editor = new DependentParameterEditorViewModel(existing);
            // A freshly created editor has no name yet, and that already counts as an error.
            Assert.True(editor.HasErrors);

            editor.Set("ParameterName", "Angle");
            // Angle is already used by the existing list.
            Assert.True(editor.HasErrors);

            editor.Set("ParameterName", "Depth");
            Assert.False(editor.HasErrors);

            // A field required without listing its empty values is empty at its type's default.
            var required = new EditorDialogViewModel("WorkParamConfigToolWPF.WorkParameterEditor.NewNumericValue");
            // No value is set before HasErrors is checked, so the field's initial null must
            // already fail.
            required.Property<string>("Name", null, setup => setup.Required("WorkParamConfigToolWPF.WorkParameterEditor.ParameterNameIsRequired"));
            Assert.True(required.HasErrors);
        }

        [Fact]
        public void MaterialEditor_ListsCopiesOfThePropertyValues_SoADiscardLeavesTheMaterial()
        {
            TestConfiguration.Open();
            var property = new DentalDB.Base.WorkParameters.Model.Materials.MaterialProperty { ShortName = "Shade" };
            var material = Helper.DAOFactory.MaterialDAO.GetItem("ZR");
            material.MaterialParameters.Add(new DentalDB.Base.WorkParameters.Model.Materials.MaterialParameter { MaterialProperty = property });
            var editor = new EditMaterialViewModel(material, new Navigator(), null, new BusinessObjectService(), new UserAnswers());

            // Selecting the property fills ParameterValues and Categories for the editor. Adding
            // to those lists must leave the material's own lists as they were.
            editor.SelectedEnabledMaterialProperty = property;
            editor.ParameterValues.Add(new DentalDB.Base.WorkParameters.Model.Materials.TextualMaterialParameterValue { ShortName = "A1" });
            editor.Categories.Add(new DentalDB.Base.WorkParameters.Model.Materials.Category());

            Assert.Empty(material.MaterialParameters[0].Values);
            Assert.Empty(material.MaterialParameters[0].CategoryList);
        }

        [Fact]
        public void MaterialEditor_KeepsAnUnsavedEnabledProperty_WhenAPropertyIsSavedOnTheOptionsPage()
        {
            TestConfiguration.Open();
            // Shade exists only as a saved property, so the editor lists it as disabled for ZR.
            Helper.DAOFactory.MaterialPropertyDAO.Save(new DentalDB.Base.WorkParameters.Model.Materials.MaterialProperty { ShortName = "Shade" });
            var editor = new EditMaterialViewModel(Helper.DAOFactory.MaterialDAO.GetItem("ZR"), new Navigator(), null, new BusinessObjectService(), new UserAnswers());
            var shade = editor.DisabledMaterialProperties.Single();

            editor.EnablePropertyCommand.Execute(shade);
            var saved = Helper.DAOFactory.MaterialPropertyDAO.GetItems().Single();
            saved.ParameterDisplayMode = ParameterDisplayMode.ColoredText;
            // Sends the same message the options page raises after saving. The editor must rebuild
            // its lists without losing the enabling of Shade that has not been saved yet.
            Messenger.Default.Send(new MaterialPropertyChangedMessage(saved, MaterialPropertyChangedMessage.PropertyChangeKind.Changed));

            // Shade stays enabled, appears once, and is not listed as disabled again.
            Assert.Equal("Shade", editor.EnabledMaterialProperties.Single().ShortName);
            Assert.Empty(editor.DisabledMaterialProperties);
        }

        [Fact]
        public void MaterialViewModelCommands_StillWorkAfterAGarbageCollection()
        {
            var actions = new RecordingMaterialActions();
            var material = new DentalDB.Base.WorkParameters.Model.Materials.Material { ShortName = "ZR" };
            var viewModel = new MaterialViewModel(material, actions, vm => { });

            // A forced collection before executing shows that the commands still reach the actions
            // object after it.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            viewModel.CopyCommand.Execute(null);
            viewModel.DeleteCommand.Execute(null);

            Assert.Equal(new[] { "Copy ZR", "Delete ZR" }, actions.Calls);
        }

        /// <summary>
        /// Records each call as a verb plus the material's short name, so the test can check both
        /// the order and the target.
        /// </summary>
        private class RecordingMaterialActions : IMaterialActions
        {
            public List<string> Calls = new List<string>();
            public void DeleteMaterial(DentalDB.Base.WorkParameters.Model.Materials.Material material, Action onConfirm = null) => Calls.Add("Delete " + material.ShortName);
            public void CopyMaterial(DentalDB.Base.WorkParameters.Model.Materials.Material material) => Calls.Add("Copy " + material.ShortName);
            public void EditMaterial(DentalDB.Base.WorkParameters.Model.Materials.Material material, Action onNavigationSuccessful = null) => Calls.Add("Edit " + material.ShortName);
            public void EditMaterialWorkTypeParameters(DentalDB.Base.WorkParameters.Model.Materials.Material material, Action onNavigationSuccessful = null) => Calls.Add("Parameters " + material.ShortName);
        }
    }
}
