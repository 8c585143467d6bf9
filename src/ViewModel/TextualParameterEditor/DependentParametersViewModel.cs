/*
 * Lists the dependent parameters attached to one parent value and provides commands to add, edit
 * and delete them. Three public constructors accept a DoubleEnumValue, a ParamTextValue or a
 * DependentParamTextValue. Each finds the value group belonging to that value in each candidate
 * dependent parameter and passes the value's AddDependentParameter as the factory for new
 * parameters. Parameter changes go through DependentParameterEditorViewModel, and each parameter's
 * display mode is kept in step in the parameter display manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DentalDB.Base.WorkParameters.Model.Treatment.Parameters;
using DentalDB.DentalObjects.Model.Treatment.Parameters;
using DentalDB.DentalObjects.Model.Treatment.Parameters.Dependent;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using WorkParamConfigToolWPF.Services;
using WorkParamConfigToolWPF.Utils;
using WorkParamConfigToolWPF.ViewModel.ParameterHierarchicals;

namespace WorkParamConfigToolWPF.ViewModel.TextualParameterEditor
{
    public class DependentParametersViewModel : ParameterHierarchyListNode
    {
        /// <summary>
        /// For a DoubleEnumValue, candidates come from value.Param.DependentParameters.
        /// </summary>
        public DependentParametersViewModel(DoubleEnumValue value, IUserInteractionService userInteractionService, IParameterDisplayManager parameterDisplayManager)
            : this(GetItems(value, userInteractionService, parameterDisplayManager), value.AddDependentParameter, userInteractionService, parameterDisplayManager)
        {
        }

        /// <summary>
        /// For a ParamTextValue, candidates come from its parameter's DependentParameterList.
        /// </summary>
        public DependentParametersViewModel(ParamTextValue value, IUserInteractionService userInteractionService, IParameterDisplayManager parameterDisplayManager)
            : this(GetItems(value, value.Parameter.DependentParameterList, userInteractionService, parameterDisplayManager), value.AddDependentParameter, userInteractionService, parameterDisplayManager)
        {
        }

        /// <summary>
        /// For a dependent value, candidates come from its own value group's
        /// DependentTextualParameterList, so ValueGroup must be set.
        /// </summary>
        public DependentParametersViewModel(DependentParamTextValue value, IUserInteractionService userInteractionService, IParameterDisplayManager parameterDisplayManager)
            : this(GetItems(value, value.ValueGroup.DependentTextualParameterList, userInteractionService, parameterDisplayManager), value.AddDependentParameter, userInteractionService, parameterDisplayManager)
        {
        }

        /// <summary>
        /// Receives the item list already built and a factory that creates a value group for a new
        /// parameter. In the public constructors that factory is the parent value's
        /// AddDependentParameter.
        /// </summary>
        protected DependentParametersViewModel(IEnumerable<DependentParameterItemViewModel> items, Func<string, DependentTextualParameterValueGroup> addParameter, IUserInteractionService userInteractionService, IParameterDisplayManager parameterDisplayManager)
            : base(items)
        {
            NewParameterCommand = new RelayCommand(() =>
            {
                // Hands the editor the dependent parameters already listed, for comparison with
                // the new one.
                var contextModel = new DependentParameterEditorViewModel(Items.Cast<DependentParameterItemViewModel>().Select(x => x.ValueGroup.DependentParameter).ToList());
                if (userInteractionService.ShowDialog(contextModel))
                {
                    // CreateModel builds the value group through the factory before UpdateModel
                    // fills in the rest. The display entry is looked up by the new group's
                    // parameter, so it can be updated only after the model exists.
                    var model = contextModel.CreateModel(addParameter);
                    contextModel.UpdateModel();
                    var result = new DependentParameterItemViewModel(model, userInteractionService, parameterDisplayManager);
                    Items.Add(result);
                    SelectedItem = result;
                    parameterDisplayManager.GetEntry(model.DependentParameter).Update(contextModel.DisplayOptions.Get<ParameterDisplayMode>("DisplayMode"));
                }
            }, true);

            EditParameterCommand = new RelayCommand<DependentParameterItemViewModel>((item) =>
            {
                // Fetched before the dialog so the editor starts from the current display mode,
                // and reused afterwards to store the new one.
                var displayEntry = parameterDisplayManager.GetEntry(item.ValueGroup.DependentParameter);
                var contextModel = new DependentParameterEditorViewModel(item.ValueGroup.DependentParameter, displayEntry.DisplayMode, Items.Cast<DependentParameterItemViewModel>().Select(x => x.ValueGroup.DependentParameter).ToList());
                // The model and display mode change only when the dialog is confirmed and reports
                // changes. The name-change event and the broadcast message then refresh views of
                // the renamed parameter.
                if (userInteractionService.ShowDialog(contextModel) && contextModel.HasChanges)
                {
                    contextModel.UpdateModel();
                    displayEntry.Update(contextModel.DisplayOptions.Get<ParameterDisplayMode>("DisplayMode"));
                    item.RaiseNameChanged();
                    Messenger.Default.Send(new ParameterChildrenChangedMessage());
                }
            });

            DeleteParameterCommand = new RelayCommand<DependentParameterItemViewModel>((x) =>
            {
                if (userInteractionService.ConfirmDangerousOperation())
                {
                    DeleteSelectedParameters(parameterDisplayManager, x);
                }
            });
        }

        public RelayCommand NewParameterCommand { get; private set; }

        public RelayCommand<DependentParameterItemViewModel> EditParameterCommand { get; private set; }

        public RelayCommand<DependentParameterItemViewModel> DeleteParameterCommand { get; private set; }

        private void DeleteSelectedParameters(IParameterDisplayManager parameterDisplayManager, DependentParameterItemViewModel commandArg)
        {
            // For each selected item, the display entries of the parameter and of every parameter
            // in its subtree are removed first. The item is then dropped from this node, and the
            // parameter is deleted with the group's ValueReference.
            foreach (var item in this.SelectedItems(commandArg))
            {
                foreach (var parameter in item.ValueGroup.DependentParameter.GetParametersInSubtree())
                {
                    parameterDisplayManager.GetEntry(parameter).Delete();
                }

                DeleteItem(item);
                item.ValueGroup.DependentParameter.Delete(item.ValueGroup.ValueReference);
            }
        }

        /// <summary>
        /// A parameter becomes an item only if it has a value group for this value. Parameters
        /// without one are skipped, and GetValueGroup is evaluated again to build the item.
        /// </summary>
        private static IEnumerable<DependentParameterItemViewModel> GetItems(ParamTextValue value, IList<DependentTextualParameter> allDependentParameters, IUserInteractionService userInteractionService, IParameterDisplayManager parameterDisplayManager)
        {
            return from dp in allDependentParameters
                   where GetValueGroup(value, dp) != null
                   select new DependentParameterItemViewModel(GetValueGroup(value, dp), userInteractionService, parameterDisplayManager);
        }

        private static IEnumerable<DependentParameterItemViewModel> GetItems(DoubleEnumValue value, IUserInteractionService userInteractionService, IParameterDisplayManager parameterDisplayManager)
        {
            return from dp in value.Param.DependentParameters
                   where GetValueGroup(value, dp) != null
                   select new DependentParameterItemViewModel(GetValueGroup(value, dp), userInteractionService, parameterDisplayManager);
        }

        private static DependentTextualParameterValueGroup GetValueGroup(ParamTextValue value, DependentTextualParameter param)
        {
            // Matches the group whose BaseValue equals the value. SingleOrDefault gives null when
            // none match and throws if several do.
            return param.DependentValues.SingleOrDefault(vg => vg.BaseValue.Equals(value));
        }

        private static DependentTextualParameterValueGroup GetValueGroup(DoubleEnumValue value, DependentTextualParameter param)
        {
            // Matches by text: the group's ValueReference must equal value.Value.ToString(). For
            // example, a value whose text is "3" matches a group with ValueReference "3".
            return param.DependentValues
                        .SingleOrDefault(vg => vg.ValueReference == value.Value.ToString());
        }

        private static IEnumerable<DependentParameterItemViewModel> GetItems(
            DependentParamTextValue value,
            IList<DependentTextualParameter> allDependentParameters,
            IUserInteractionService userInteractionService,
            IParameterDisplayManager parameterDisplayManager)
        {
            // Same as the other overloads, but also leaves out parameters marked
            // IsParamDynamicallyGenerated.
            return from dp in allDependentParameters
                   where GetValueGroup(value, dp) != null && !dp.IsParamDynamicallyGenerated
                   select new DependentParameterItemViewModel(GetValueGroup(value, dp), userInteractionService, parameterDisplayManager);
        }

        private static DependentTextualParameterValueGroup GetValueGroup(
            DependentParamTextValue value,
            DependentTextualParameter param)
        {
            // Matches the group whose BaseValueDep equals this dependent value. More than one
            // match throws.
            return param.DependentValues
                        .SingleOrDefault(vg => value.Equals(vg.BaseValueDep));
        }
    }
}
