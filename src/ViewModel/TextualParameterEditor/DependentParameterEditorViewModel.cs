/*
 * Backs the dialog that creates or edits one dependent textual parameter. Each constructor picks
 * the title key and the parameter to work on, and SetupProperties seeds the form fields from that
 * parameter and nests the display options. For a new parameter, CreateModel has the factory build
 * it from the entered name and takes over the parameter returned. A following UpdateModel then
 * writes name, hidden flag and kind into that parameter, since _isNewModel stays true.
 */
using System.Collections.Generic;
using System.Linq;
using DentalDB.DentalObjects.Model.Treatment.Parameters;
using DentalDB.DentalObjects.Model.Treatment.Parameters.Dependent;
using WorkParamConfigToolWPF.ViewModel.Forms;

namespace WorkParamConfigToolWPF.ViewModel.TextualParameterEditor
{
    class DependentParameterEditorViewModel : EditorDialogViewModel
    {
        private DependentTextualParameter _model;
        private bool _isNewModel;

        /// <summary>
        /// Create mode starts from a blank parameter of kind PropertyInt. Only in this mode can the
        /// kind be changed and written back.
        /// </summary>
        public DependentParameterEditorViewModel(IEnumerable<DependentTextualParameter> allParams) : base("WorkParamConfigToolWPF.WorkParameterEditor.CreateDependentParameter")
        {
            this._model = new DependentTextualParameter { Kind = DependentParameterKind.PropertyInt };
            this._isNewModel = true;
            this.SetupProperties(allParams, ParameterDisplayMode.Default);
        }

        public DependentParameterEditorViewModel(DependentTextualParameter model, ParameterDisplayMode parameterDisplayMode, IEnumerable<DependentTextualParameter> allParams) : base("WorkParamConfigToolWPF.WorkParameterEditor.EditDependentParameter")
        {
            this._model = model;
            this.SetupProperties(allParams, parameterDisplayMode);
        }

        private void SetupProperties(IEnumerable<DependentTextualParameter> allParams, ParameterDisplayMode parameterDisplayMode)
        {
            // An empty name passes the letter-or-digit rule, because All is true on no characters,
            // so Required is what rejects it. "Shade-1" fails on the hyphen. The uniqueness check
            // reads allParams each time it runs and skips the edited parameter by reference, so
            // keeping one's own name is allowed. A new parameter is not in the list, so any equal
            // name clashes with it.
            this.Property("ParameterName", this._model.ShortName, setup => setup
                .Required("WorkParamConfigToolWPF.WorkParameterEditor.ParameterNameIsRequired", "", null)
                .Validate("WorkParamConfigToolWPF.WorkParameterEditor.ParameterNameShouldBeAlfaNumeric", x => x.All(char.IsLetterOrDigit))
                .Validate("WorkParamConfigToolWPF.WorkParameterEditor.ParameterNameShouldBeUnique", x => !allParams.Any(p => p.ShortName == x && !ReferenceEquals(p, this._model))));

            this.Property("ParameterKind", this._model.Kind);

            this.Property("IsHidden", this._model.HiddenFromUser);

            this.DisplayOptions = new ParameterDisplayOptionsViewModel(parameterDisplayMode);
            this.AddNestedViewModel(this.DisplayOptions);
        }

        public ParameterDisplayOptionsViewModel DisplayOptions { get; private set; }

        public bool CanEditKind
        {
            get { return this._isNewModel; }
        }

        public DependentTextualParameterValueGroup CreateModel(System.Func<string, DependentTextualParameterValueGroup> factory)
        {
            var result = factory(this.Get<string>("ParameterName"));
            this._model = result.DependentParameter;
            return result;
        }

        public void UpdateModel()
        {
            this._model.ShortName = Get<string>("ParameterName");
            this._model.HiddenFromUser = Get<bool>("IsHidden");
            if (this._isNewModel)
            {
                this._model.Kind = Get<DependentParameterKind>("ParameterKind");
            }
        }
    }
}
