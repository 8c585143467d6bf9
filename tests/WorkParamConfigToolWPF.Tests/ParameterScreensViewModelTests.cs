/*
 * Checks three screens. The first test needs no configuration: it builds CustomInfoFieldsViewModel
 * with a null argument and records the names raised by PropertyChanged. The other two replace the
 * shared static factory. One does so through TestConfiguration.Open, the other by reloading from a
 * temporary path where no file has been written, which gives the treatment editor a configuration
 * with no parameters of its own.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DentalDB.Base.WorkParameters.Model.Treatment;
using WorkParamConfigToolWPF.Utils;
using WorkParamConfigToolWPF.ViewModel;
using Xunit;

namespace WorkParamConfigToolWPF.Tests
{
    /// <summary>
    /// Joins the Configuration collection because two of the tests replace Helper.DAOFactory.
    /// </summary>
    [Collection("Configuration")]
    public class ParameterScreensViewModelTests
    {
        [Fact]
        public void CustomInfoFields_SelectingAField_LetsItsSettingsBeChanged()
        {
            var viewModel = new CustomInfoFieldsViewModel(null);
            var raised = new List<string>();
            viewModel.PropertyChanged += (s, e) => raised.Add(e.PropertyName);

            viewModel.SelectedInfoField = new JobCustomInfoField { ShortName = "Field" };

            Assert.True(viewModel.CanChangeDisplayValues);
            // Selecting a field must also raise a notice for CanChangeDisplayValues, so that bound
            // controls read the new value.
            Assert.Contains(nameof(CustomInfoFieldsViewModel.CanChangeDisplayValues), raised);
        }

        [Fact]
        public void ViewModelLocator_GivesAnAddScreenForTheWorkParameterEditor()
        {
            TestConfiguration.Open();

            Assert.IsType<AddWorkParameterViewModel>(new ViewModelLocator().WorkParameterEditorViewModelInstance);
        }

        [Fact]
        public void TreatmentParameters_NoDefault_ClearsTheDefaultsOfTheParameter()
        {
            // No file is written at this path before the reload.
            Helper.ReloadDAOFactory(Path.Combine(Path.GetTempPath(), "WorkParamsDB-" + Guid.NewGuid().ToString("N") + ".xml"));
            var viewModel = new TreatmentParameterEditorViewModel();
            viewModel.NewParameterShortName = "Parameter";
            viewModel.SaveNewParameterCommand.Execute(null);
            viewModel.NewParameterValueShortName = "Value";
            viewModel.SaveNewParameterValueCommand.Execute(null);
            var value = viewModel.ParameterValuesList[0];
            viewModel.SelectedDefaultForSingleJaw = value;
            viewModel.SelectedDefaultForBothJaws = value;
            Assert.Same(value, viewModel.SelectedParameter.DefaultValue);
            Assert.Same(value, viewModel.SelectedParameter.DefaultValueOnBothJaws);

            // Setting the two IsNull flags must clear both defaults on the model itself and mark
            // the editor as changed.
            viewModel.DefaultForSingleJawIsNull = true;
            viewModel.DefaultForBothJawsIsNull = true;

            Assert.Null(viewModel.SelectedParameter.DefaultValue);
            Assert.Null(viewModel.SelectedParameter.DefaultValueOnBothJaws);
            Assert.True(viewModel.IsChanged);
        }
    }
}
