/*
 * Tree item for one textual value, wrapping either a root ParamTextValue or a
 * DependentParamTextValue, depending on which constructor was used. Name and RequiredModule read
 * whichever model is set, while Keyword and Category exist only for dependent values. The item's
 * child column is a DependentParametersViewModel built over the same model.
 */
using DentalDB.Base.WorkParameters.Model.Treatment.Parameters;
using DentalDB.DentalObjects.Model.Treatment.Parameters.Dependent;
using GalaSoft.MvvmLight;
using WorkParamConfigToolWPF.Services;
using WorkParamConfigToolWPF.Utils;
using WorkParamConfigToolWPF.ViewModel.ParameterHierarchicals;
using IParameterHierarchyItemNode = WorkParamConfigToolWPF.ViewModel.ParameterHierarchicals.IParameterHierarchyItemNode;
using IParameterHierarchyListNode = WorkParamConfigToolWPF.ViewModel.ParameterHierarchicals.IParameterHierarchyListNode;

namespace WorkParamConfigToolWPF.ViewModel.TextualParameterEditor {
	public class TextualParameterValueItemViewModel : ViewModelBase, IParameterHierarchyItemNode {
		private readonly ParamTextValue _parameterValue;
		/// <summary>
		/// Exactly one of the two fields is set, chosen by the constructor.
		/// </summary>
		private readonly DependentParamTextValue _parameterValueDep;

		private bool _isSelected;

		public TextualParameterValueItemViewModel(ParamTextValue parameterValue, IUserInteractionService userInteractionService, IParameterDisplayManager parameterDisplayManager) {
			_parameterValue = parameterValue;
			DependentParameters = new DependentParametersViewModel(_parameterValue, userInteractionService, parameterDisplayManager);
		}

		public TextualParameterValueItemViewModel(DependentParamTextValue parameterValue, IUserInteractionService userInteractionService, IParameterDisplayManager parameterDisplayManager) {
			_parameterValueDep = parameterValue;
			DependentParameters = new DependentParametersViewModel(_parameterValueDep, userInteractionService, parameterDisplayManager);
		}


		/// <summary>
		/// Null for items built from a DependentParamTextValue.
		/// </summary>
		internal ParamTextValue ParameterValue {
			get { return _parameterValue; }
		}


		internal DependentParamTextValue DependentParameterValue {
			get { return _parameterValueDep; }
		}

		public string Name {
			get {
				return _parameterValue != null ? _parameterValue.ShortName : _parameterValueDep.ShortName;
			}
			set {
				// Writes straight into whichever model is wrapped, then notifies.
				if (_parameterValue != null) {
					_parameterValue.ShortName = value;
				} else {
					_parameterValueDep.ShortName = value;
				}
				RaisePropertyChanged(() => Name);
			}
		}


		public string Keyword {
			get {
				return (_parameterValueDep != null) ? _parameterValueDep.Keyword : null;
			}
			set {
				// For root values the setter does nothing and raises no notification, and the
				// getter returns null.
				if (_parameterValueDep != null) {
					_parameterValueDep.Keyword = value;
					RaisePropertyChanged(() => Keyword);
				}
			}
		}

		public string Category {
			get {
				return (_parameterValueDep != null) ? _parameterValueDep.Category : null;
			}
			set {
				if (_parameterValueDep != null) {
					_parameterValueDep.Category = value;
					RaisePropertyChanged(() => Category);
				}
			}
		}

		public string RequiredModule {
			get {
				var metadata = _parameterValue != null ? _parameterValue.Metadata : _parameterValueDep.Metadata;
				// Null when the wrapped model has no metadata.
				return metadata != null ? ParameterValueMetadataHelper.GetRequiredModuleName(metadata) : null;
			}
		}

		public DependentParametersViewModel DependentParameters {
			get; private set;
		}

		/// <summary>
		/// The hierarchy shows this list in the next column when the item is selected.
		/// </summary>
		public IParameterHierarchyListNode ChildList {
			get {
				return DependentParameters;
			}
		}

		/// <summary>
		/// Checked state for multi-select, read by the list node's SelectedItems; it is separate
		/// from the column's SelectedItem.
		/// </summary>
		public bool IsSelected {
			get {
				return _isSelected;
			}
			set {
				Set(() => IsSelected, ref _isSelected, value);
			}
		}

	}
}
