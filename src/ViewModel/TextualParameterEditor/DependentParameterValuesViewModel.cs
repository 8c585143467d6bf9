/*
 * Presents the values of one dependent parameter's value group as a list node with new, edit and
 * delete commands. Each command opens or confirms through the user interaction service. Each one
 * then changes both the model (the group's ValueList or the value itself) and the node's Items, so
 * the two stay in step. Edits broadcast a ParameterChildrenChangedMessage through the default
 * messenger.
 */
using System.Linq;
using DentalDB.DentalObjects.Model.Treatment.Parameters.Dependent;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using WorkParamConfigToolWPF.Services;
using WorkParamConfigToolWPF.Utils;
using WorkParamConfigToolWPF.ViewModel.ParameterHierarchicals;

namespace WorkParamConfigToolWPF.ViewModel.TextualParameterEditor
{
    public class DependentParameterValuesViewModel : ParameterHierarchyListNode
    {
        /// <summary>
        /// Wraps each existing value of the group in an item view model. The kind of the group's
        /// dependent parameter decides which editor rules apply to every value in this list.
        /// </summary>
        public DependentParameterValuesViewModel(DependentTextualParameterValueGroup valueGroup, IUserInteractionService userInteractionService, IParameterDisplayManager parameterDisplayManager)
            : base(valueGroup.ValueList.Select(v => new TextualParameterValueItemViewModel(v, userInteractionService, parameterDisplayManager)))
        {
            ParameterKind = valueGroup.DependentParameter.Kind;

            NewValueCommand = new RelayCommand(() =>
            {
                // Passes a snapshot of the current items so the editor can check the new value's
                // name and keyword for uniqueness. Colorability comes from the display manager's
                // setting for this dependent parameter.
                var contextModel = new DependentParameterValueEditorViewModel(
                    ParameterKind,
                    Items.Cast<TextualParameterValueItemViewModel>().ToList(),
                    parameterDisplayManager.HasColorfulDisplayMode(valueGroup.DependentParameter));

                if (userInteractionService.ShowDialog(contextModel))
                {
                    // The model is linked to its parameter and group only after UpdateModel. It is
                    // then added to the group's ValueList and shown as a new, selected item.
                    var model = contextModel.UpdateModel();
                    model.Parameter = valueGroup.DependentParameter;
                    model.ValueGroup = valueGroup;
                    valueGroup.ValueList.Add(model);

                    var item = new TextualParameterValueItemViewModel(model, userInteractionService, parameterDisplayManager);
                    Items.Add(item);
                    SelectedItem = item;
                }
            }, true);

            EditValueCommand = new RelayCommand<TextualParameterValueItemViewModel>((item) =>
            {
                var contextModel = new DependentParameterValueEditorViewModel(
                    item.DependentParameterValue,
                    Items.Cast<TextualParameterValueItemViewModel>().ToList(),
                    parameterDisplayManager.HasColorfulDisplayMode(valueGroup.DependentParameter));

                // The model is changed only if the dialog is confirmed and reports changes.
                // UpdateModel edits item.DependentParameterValue in place.
                if (userInteractionService.ShowDialog(contextModel) && contextModel.HasChanges)
                {
                    contextModel.UpdateModel();
                    // Reassigns Name to its current value so its setter runs again after the model
                    // changed.
                    item.Name = item.Name;
                    Messenger.Default.Send(new ParameterChildrenChangedMessage());
                }
            });
            DeleteValueCommand = new RelayCommand<TextualParameterValueItemViewModel>((commandArg) =>
            {
                // Asks once for confirmation, then handles every item that SelectedItems yields
                // for the argument. Each item is removed from this node and its model value is
                // deleted.
                if (userInteractionService.ConfirmDangerousOperation())
                {
                    this.SelectedItems(commandArg).ForEach(item =>
                    {
                        DeleteItem(item);
                        item.DependentParameterValue.Delete();
                    });
                }
            });
        }

        public RelayCommand NewValueCommand { get; private set; }

        public RelayCommand<TextualParameterValueItemViewModel> EditValueCommand { get; private set; }

        public RelayCommand<TextualParameterValueItemViewModel> DeleteValueCommand { get; set; }

        public DependentParameterKind ParameterKind { get; private set; }
    }
}
