/*
 * Backs the dialog that creates or edits one value of a dependent parameter. The constructor chain
 * settles the title, the model and whether the background tab shows, then registers the validated
 * dialog properties from the model's current fields. Nothing reaches the model until UpdateModel
 * runs, and it copies the dialog properties back into the same model instance. When the short name
 * changes, matching value references in the value group's dependent parameters are renamed along
 * with it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using DentalDB.DentalObjects.Model.Treatment.Parameters.Dependent;
using WorkParamConfigToolWPF.Utils;
using WorkParamConfigToolWPF.ViewModel.Forms;

namespace WorkParamConfigToolWPF.ViewModel.TextualParameterEditor
{
    internal class DependentParameterValueEditorViewModel : EditorDialogViewModel
    {
        /// <summary>
        /// Either the value being edited or a fresh DependentParamTextValue for a new value;
        /// UpdateModel writes into this instance and returns it.
        /// </summary>
        private readonly DependentParamTextValue _model;

        /// <summary>
        /// Creates a new value: the kind comes from the caller and the model is null, so the title
        /// is a "new" title.
        /// </summary>
        public DependentParameterValueEditorViewModel(
            DependentParameterKind parameterKind,
            IEnumerable<TextualParameterValueItemViewModel> allValues,
            bool isParameterColorable)
            : this(parameterKind, null, allValues, isParameterColorable)
        {
        }

        /// <summary>
        /// Edits an existing value: the kind is read from model.Parameter.Kind, so model and its
        /// Parameter must be non-null.
        /// </summary>
        public DependentParameterValueEditorViewModel(
            DependentParamTextValue model,
            IEnumerable<TextualParameterValueItemViewModel> allValues,
            bool isParameterColorable)
            : this(model.Parameter.Kind, model, allValues, isParameterColorable)
        {
        }

        private DependentParameterValueEditorViewModel(
            DependentParameterKind parameterKind,
            DependentParamTextValue model,
            IEnumerable<TextualParameterValueItemViewModel> allValues,
            bool isParameterColorable)
            : base(GetTitle(parameterKind, model == null))
        {
            // A null model means "new", so a blank value is created for the properties to start
            // from.
            _model = model ?? new DependentParamTextValue();
            ParameterKind = parameterKind;
            // The background tab shows only for CheckButton parameters whose parameter is
            // colorable. For example, a colorable DropDownList still hides it.
            IsBackgroundTabVisible = isParameterColorable && ParameterKind == DependentParameterKind.CheckButton;
            // Runs after ParameterKind is set because the validation lambdas read ParameterKind.
            SetupProperties(allValues);
        }

        public DependentParameterKind ParameterKind { get; private set; }

        public bool IsBackgroundTabVisible { get; private set; }

        /// <summary>
        /// Writes the dialog properties back into _model and returns that same object. The short
        /// name goes first through UpdateShortName so references are renamed while the old name is
        /// still on the model. Metadata is rebuilt from the required module name and the background
        /// brush.
        /// </summary>
        public DependentParamTextValue UpdateModel()
        {
            UpdateShortName(Get<string>("Value"));
            _model.Keyword = Get<string>("Keyword");
            _model.Category = Get<string>("Category");
            _model.Metadata = ParameterValueMetadataHelper.EnsureMetadata(Get<string>("RequiredModule"), Get<LinearGradientBrush>("Background"));
            return _model;
        }

        private void SetupProperties(IEnumerable<TextualParameterValueItemViewModel> allValues)
        {
            // The value is required. It must parse as a double unless the kind is CheckButton. It
            // must not equal the ShortName of any other value in allValues. The model itself is
            // excluded by reference, so re-saving an unchanged name passes. Example: for a
            // DropDownList, "2.5" passes and "abc" fails.
            Property<string>("Value", _model.ShortName, setup =>
            {
                setup
                    .Required("WorkParamConfigToolWPF.WorkParameterEditor.ParameterValueIsRequired", "", null)
                    .Validate("WorkParamConfigToolWPF.WorkParameterEditor.ParameterValueShouldBeNumeric",
                        x => ParameterKind == DependentParameterKind.CheckButton || IsNumber(x))
                    .Validate("WorkParamConfigToolWPF.WorkParameterEditor.ParameterValueShouldBeUnique",
                        x => !allValues.Any(p => p.DependentParameterValue.ShortName == x && _model != p.DependentParameterValue));
            });

            Property<string>("Keyword", _model.Keyword, validation =>
            {
                // Keyword rules apply only to DropDownList values: the keyword is required and
                // unique among the other values. Other kinds accept any keyword.
                if (ParameterKind == DependentParameterKind.DropDownList)
                {
                    validation
                        .Required("WorkParamConfigToolWPF.WorkParameterEditor.ParameterKeywordIsRequired", "", null)
                        .Validate("WorkParamConfigToolWPF.WorkParameterEditor.ParameterKeywordShouldBeUnique",
                            x => !allValues.Any(p => p.DependentParameterValue.Keyword == x && _model != p.DependentParameterValue));
                }
            });
            Property("Category", _model.Category);
            Property("RequiredModule", _model.Metadata.GetRequiredModuleName(), setup =>
            {
                // Each character must be a letter or digit. An empty string passes, because All is
                // true for an empty sequence.
                setup.Validate("WorkParamConfigToolWPF.WorkParameterEditor.RequiredModuleShouldBeAlfaNumeric", x => x.All(Char.IsLetterOrDigit));
            });
            Property("Background", _model.Metadata.GetBackgroundBrush());
        }

        private static bool IsNumber(string s)
        {
            double temp;
            // double.TryParse with the current culture, so the accepted decimal separator follows
            // the machine's settings.
            return double.TryParse(s, out temp);
        }

        private static string GetTitle(DependentParameterKind parameterKind, bool isNewModel)
        {
            // New CheckButton values get the textual-value title and every other new kind gets the
            // numeric-value title. Existing values get the edit title.
            if (isNewModel)
            {
                return parameterKind == DependentParameterKind.CheckButton
                     ? "WorkParamConfigToolWPF.WorkParameterEditor.NewTextualValue"
                     : "WorkParamConfigToolWPF.WorkParameterEditor.NewNumericValue";
            }

            return "WorkParamConfigToolWPF.WorkParameterEditor.EditParameterValue";
        }

        private void UpdateShortName(string newValue)
        {
            // Renaming runs only when there is an old short name and the model sits in a value
            // group with a dependent parameter list. A new, detached value just takes the new
            // name.
            if (_model.ShortName != null && _model.ValueGroup != null && _model.ValueGroup.DependentTextualParameterList != null)
            {
                // Collects value groups in the sibling dependent parameters whose ValueReference
                // equals the old short name. Example: renaming "5" to "7" turns every
                // ValueReference "5" into "7", so those groups keep pointing at this value.
                var matchingReferences = from dp in _model.ValueGroup.DependentTextualParameterList
                                         from vg in dp.DependentValues
                                         where vg.ValueReference == _model.ShortName
                                         select vg;

                foreach (var reference in matchingReferences)
                {
                    reference.ValueReference = newValue;
                }
            }

            // Set last, because the query above compares against the old name.
            _model.ShortName = newValue;
        }
    }
}
