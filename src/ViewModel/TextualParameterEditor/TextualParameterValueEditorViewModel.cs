/*
 * Dialog model for creating or editing one textual parameter value through three form fields: the
 * value name, a required module and a background brush. The first constructor works on a new
 * ParamTextValue and the second on an existing one. UpdateModel writes the fields back to that
 * model only when it is called, which the callers do after the dialog is accepted.
 */
using System.Collections.Generic;
using System.Linq;
using DentalConfig;
using DentalDB.Base.WorkParameters.Model.Treatment.Parameters;
using WorkParamConfigToolWPF.Utils;
using WorkParamConfigToolWPF.ViewModel.Forms;

namespace WorkParamConfigToolWPF.ViewModel.TextualParameterEditor {
	class TextualParameterValueEditorViewModel : EditorDialogViewModel {
		private readonly ParamTextValue _model;

		public TextualParameterValueEditorViewModel(IEnumerable<TextualParameterValueItemViewModel> allValues, bool isBackgroundTabVisible)
			:base("WorkParamConfigToolWPF.WorkParameterEditor.NewTextualValue") {
			_model = new ParamTextValue();
			IsBackgroundTabVisible = isBackgroundTabVisible;
			SetupProperties(allValues);
		}

		public TextualParameterValueEditorViewModel(ParamTextValue model, IEnumerable<TextualParameterValueItemViewModel> allValues, bool isBackgroundTabVisible)
			: base("WorkParamConfigToolWPF.WorkParameterEditor.EditParameterValue") {
			_model = model;
			IsBackgroundTabVisible = isBackgroundTabVisible;
			SetupProperties(allValues);
		}

		public bool IsBackgroundTabVisible {
			get;
			private set;
		}

		public ParamTextValue UpdateModel() {
			UpdateShortName(Get<string>("Value"));
			_model.Metadata = ParameterValueMetadataHelper.EnsureMetadata(Get<string>("RequiredModule"), Get<System.Windows.Media.LinearGradientBrush>("Background"));
			return _model;
		}

		private void SetupProperties(IEnumerable<TextualParameterValueItemViewModel> allValues) {
			Property("Value", _model.ShortName, setup => {
				// Both "" and null count as empty. The uniqueness check skips the item that wraps
				// the model being edited, so keeping an unchanged name passes.
				setup.Required("WorkParamConfigToolWPF.WorkParameterEditor.ParameterValueIsRequired", "", null)
				.Validate("WorkParamConfigToolWPF.WorkParameterEditor.ParameterValueShouldBeUnique", x => !allValues.Any(p => p.ParameterValue.ShortName == x && _model != p.ParameterValue));
			});

			Property("RequiredModule", ParameterValueMetadataHelper.GetRequiredModuleName(_model.Metadata),
				setup => {
					// All returns true for an empty string, so an empty module name passes.
					setup.Validate("WorkParamConfigToolWPF.WorkParameterEditor.RequiredModuleShouldBeAlfaNumeric", x => x.All(char.IsLetterOrDigit));
				});

			Property("Background", ParameterValueMetadataHelper.GetBackgroundBrush(_model.Metadata));
		}

		private void UpdateShortName(string newValue) {
			// Dependent values that refer to this value by its old ShortName are repointed before
			// the name changes; for example, renaming "A" to "B" turns their "A" references into
			// "B". This is skipped when the value has no name yet, no parameter or no dependent
			// list.
			if (_model.ShortName != null  && _model.Parameter != null && _model.Parameter.DependentParameterList != null) {
				foreach (var dependentValue in _model.Parameter.DependentParameterList.SelectMany(x => x.DependentValues).Where(x => x.ValueReference == _model.ShortName)) {
					dependentValue.ValueReference = newValue;
				}
			}
			_model.ShortName = newValue;
		}
	}
}
