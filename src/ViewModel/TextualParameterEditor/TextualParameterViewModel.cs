/*
 * Top-level view model for editing one textual parameter. It builds the root value list, a column
 * hierarchy that starts at that list, and display options taken from the display manager's entry
 * for the parameter. Display option changes are written to that entry as they happen. IsValid and
 * HasChanges depend only on the display options.
 */
using System;
using System.Collections.Generic;
using DentalDB.Base.WorkParameters.Model.Treatment.Parameters;
using DentalDB.DentalObjects.Model.Treatment.Parameters;
using GalaSoft.MvvmLight;
using WorkParamConfigToolWPF.Services;
using WorkParamConfigToolWPF.ViewModel.ParameterHierarchicals;

namespace WorkParamConfigToolWPF.ViewModel.TextualParameterEditor {
	public class TextualParameterViewModel : ViewModelBase {
		private bool _useLastSelectedValueAsDefaultInProject;
		private TextualParameterRootValuesViewModel _parameterList;
		private bool _isValueDisplayOptionsExpanded;

		public TextualParameterViewModel(TextualParameter parameter, IUserInteractionService userInteractionService, IParameterDisplayManager parameterDisplayManager) {
			if (parameter == null) {
				throw new ArgumentNullException("parameter");
			}

			Parameter = parameter;
			// ParameterList must exist before ParameterHierarchy, which takes it as its root
			// column.
			ParameterList = new TextualParameterRootValuesViewModel(parameter, userInteractionService, parameterDisplayManager);
			// The flag is copied once; the setter stores it only in this view model and doesn't
			// write it to Parameter.
			UseLastSelectedValueAsDefaultInProject = parameter.UseLastSelectedValueAsDefaultInProject;
			ParameterHierarchy = new ParameterHierarchyViewModel(ParameterList);
			DisplayOptions = new ParameterDisplayOptionsViewModel(parameterDisplayManager.GetEntry(parameter).DisplayMode);
			// Any property change on the options pushes the current DisplayMode to the manager
			// entry and raises PropertyChanged for DisplayOptions.
			DisplayOptions.PropertyChanged += (s, e) => {
				parameterDisplayManager.GetEntry(parameter).Update(DisplayOptions.Get<ParameterDisplayMode>("DisplayMode"));
				RaisePropertyChanged(() => DisplayOptions);
			};
		}

		public ParameterHierarchyViewModel ParameterHierarchy {
			get;
			private set;
		}


		public void ApplyChanges() {
		}

		public void ResetChanges() {
		}

		public TextualParameter Parameter {
			get;
			private set;
		}

		public bool UseLastSelectedValueAsDefaultInProject {
			get {
				return _useLastSelectedValueAsDefaultInProject;
			}
			set {
				_useLastSelectedValueAsDefaultInProject = value;
				RaisePropertyChanged(() => UseLastSelectedValueAsDefaultInProject);
			}
		}

		public TextualParameterRootValuesViewModel ParameterList {
			get {
				return _parameterList;
			}
			set {
				_parameterList = value;
				RaisePropertyChanged(() => ParameterList);
			}
		}

		public ParameterDisplayOptionsViewModel DisplayOptions {
			get;
			private set;
		}

		public bool IsValid {
			get {
				return !DisplayOptions.HasErrors;
			}
		}

		public bool HasChanges {
			get {
				return DisplayOptions.HasChanges;
			}
		}

		public bool IsValueDisplayOptionsExpanded {
			get {
				return _isValueDisplayOptionsExpanded;
			}
			set {
				Set(() => IsValueDisplayOptionsExpanded, ref _isValueDisplayOptionsExpanded, value);
			}
		}

		private List<TextualParameterValueItemViewModel> RemovedTreeItems {
			get;
			set;
		}
	}

}
