/*
 * Root column of a textual parameter's value tree, wrapping each ParamTextValue as an item. Its
 * commands add, edit, delete and choose the default value. Each command edits the TextualParameter
 * model directly and keeps Items in step with it. Before deleting, it asks the DAOs whether any
 * value is still used by work types or work definitions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DentalDB.Base.WorkParameters.Model;
using DentalDB.Base.WorkParameters.Model.Materials;
using DentalDB.Base.WorkParameters.Model.Treatment.Parameters;
using DentalDB.DentalObjects.Model.Treatment.Parameters.Dependent;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using WorkParamConfigToolWPF.Services;
using WorkParamConfigToolWPF.Utils;
using WorkParamConfigToolWPF.ViewModel.ParameterHierarchicals;

namespace WorkParamConfigToolWPF.ViewModel.TextualParameterEditor {

	public class TextualParameterRootValuesViewModel: ParameterHierarchyListNode {
		private readonly TextualParameter _param;

		public TextualParameterRootValuesViewModel(TextualParameter param, IUserInteractionService userInteractionService, IParameterDisplayManager parameterDisplayManager)
			: base(param.ParameterList.Select((ParamTextValue baseParamValue) =>
				new TextualParameterValueItemViewModel(baseParamValue, userInteractionService, parameterDisplayManager))) {
			if (param == null) {
				throw new ArgumentNullException("param");
			}
			_param = param;


			NewValueCommand = new RelayCommand(() => {
				var editor = new TextualParameterValueEditorViewModel(Items.Cast<TextualParameterValueItemViewModel>().ToList(), parameterDisplayManager.HasColorfulDisplayMode(param));
				if (userInteractionService.ShowDialog(editor)) {
					// UpdateModel fills the new ParamTextValue from the dialog; the value is then
					// tied to this parameter and added to its list before an item is made for it.
					ParamTextValue modifiedValueItem = editor.UpdateModel();
					modifiedValueItem.Parameter = _param;

					param.ParameterList.Add(modifiedValueItem);
					// The first value added to a parameter without a default becomes its default.
					if (_param.DefaultValue == null) {
						_param.DefaultValue = modifiedValueItem;
						RaisePropertyChanged(() => DefaultValue);
					}
					var item = new TextualParameterValueItemViewModel(modifiedValueItem, userInteractionService, parameterDisplayManager);
					Items.Add(item);
					// Selecting the new item broadcasts the change, so the hierarchy opens its
					// child column.
					SelectedItem = item;
				}
			}, true);
			EditValueCommand = new RelayCommand<TextualParameterValueItemViewModel>((item) => {
				var editor = new TextualParameterValueEditorViewModel(item.ParameterValue, Items.Cast<TextualParameterValueItemViewModel>().ToList(), parameterDisplayManager.HasColorfulDisplayMode(param));
				if (userInteractionService.ShowDialog(editor)) {
					// Nothing is written when the dialog was cancelled or nothing changed.
					if (editor.HasChanges) {
						editor.UpdateModel();
						item.Name = item.Name; //RaisePropertyChanged is not enough, we need to update the tree
						Messenger.Default.Send(new ParameterChildrenChangedMessage());
					}
				}
			});
			DeleteValueCommand = new RelayCommand<TextualParameterValueItemViewModel>(x => DeleteSelectedValues(userInteractionService, x));
			ChangeDefaultValueCommand = new RelayCommand<TextualParameterValueItemViewModel>(v => { DefaultValue = v; });
		}

		public RelayCommand NewValueCommand {
			get; private set;
		}

		public RelayCommand<TextualParameterValueItemViewModel> EditValueCommand {
			get; private set;
		}

		public RelayCommand<TextualParameterValueItemViewModel> ChangeDefaultValueCommand {
			get; set;
		}

		public RelayCommand<TextualParameterValueItemViewModel> DeleteValueCommand {
			get; private set;
		}

		public TextualParameterValueItemViewModel DefaultValue {
			get {
				// Maps the model's default back to its item by reference; returns null when there
				// is no default or no item wraps it.
				return Items.Cast<TextualParameterValueItemViewModel>().SingleOrDefault(i => i.ParameterValue == _param.DefaultValue);
			}
			set {
				var oldValue = _param.DefaultValue;
				// The model value is found by a ShortName equal to the item's Name;
				// SingleOrDefault expects at most one match, which the editor's uniqueness check
				// keeps. The old and new items are broadcast together.
				_param.DefaultValue = value == null ? null : _param.ParameterList.SingleOrDefault(v => v.ShortName == value.Name);
				RaisePropertyChanged(() => DefaultValue,
					Items.Cast<TextualParameterValueItemViewModel>().SingleOrDefault(i => i.ParameterValue == oldValue),
					value, broadcast: true);
			}
		}

		private void DeleteSelectedValues(IUserInteractionService userInteractionService, TextualParameterValueItemViewModel commandArg) {
			// Acts on all checked items when the clicked one is checked, otherwise on the clicked
			// one only.
			List<TextualParameterValueItemViewModel> itemsToDelete = SelectedItems(commandArg);
			string valuesMessage = GetValuesInUseMessage(itemsToDelete.Select(x => x.ParameterValue));

			// If any value is still in use, nothing is deleted and the collected message is shown.
			if (!string.IsNullOrEmpty(valuesMessage)) {
				userInteractionService.ShowErrorMessage(valuesMessage);
				return;
			}

			if (userInteractionService.ConfirmDangerousOperation()) {
				itemsToDelete.ForEach(value => {
					// A default that is being deleted passes the default to the next item, or to
					// the previous one when it is last. For example, in [A, B, C] deleting default
					// B makes C the default, and deleting a lone default leaves none.
					if (value == DefaultValue) {
						int valueIndex = Items.IndexOf(value);
						DefaultValue = Items.Count > 1 ? (TextualParameterValueItemViewModel)(valueIndex < Items.Count - 1 ? Items[valueIndex + 1] : Items[valueIndex - 1]) : null;
					}
					// Removes the item first, which moves the column's selection, then deletes the
					// model value.
					DeleteItem(value);
					value.ParameterValue.Delete();
				});
			}
		}

		private string GetValuesInUseMessage(IEnumerable<ParamTextValue> values) {
			var msg = new System.Text.StringBuilder();
			foreach (var value in values) {
				IList<WorkType> workTypes = new List<WorkType>();
				IList<WorkDefinition> workDefinitions = new List<WorkDefinition>();
				// Both lists are filled through ref by the DAO calls. Because || stops at the
				// first true check, workDefinitions is filled only when no work type uses the
				// value.
				if (Helper.DAOFactory.WorkTypeDAO.IsTextualParameterValueInUseByWorkType(value, ref workTypes) ||
					Helper.DAOFactory.WorkTypeDAO.IsTextualParameterValueInUseByWorkDefinition(value, ref workDefinitions)) {
					msg.AppendLine(ErrorMessageHelper.GenerateValueInUseMessage(workTypes, workDefinitions));
				}
			}
			return msg.ToString();
		}
	}

}
