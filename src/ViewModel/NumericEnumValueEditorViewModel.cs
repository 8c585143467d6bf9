/*
 * Backs the dialog that creates or edits one numeric entry of an enumerative parameter. Each
 * constructor picks the dialog title key and either wraps a fresh DoubleEnumValue or keeps the
 * given entry. SetupProperties then registers Value, Keyword, RequiredModule and Background as
 * form fields, checking uniqueness against allValues while skipping the entry being edited.
 * UpdateModel writes the fields back into the wrapped model and returns it; double.Parse throws on
 * text that is not a number, so it relies on the field having passed validation.
 */
using System.Linq;
using System.Collections.Generic;
using System.Windows.Media;
using DentalDB.Base.WorkParameters.Model.Treatment.Parameters;
using WorkParamConfigToolWPF.Services;
using WorkParamConfigToolWPF.Utils;
using WorkParamConfigToolWPF.ViewModel.Forms;
using DentalDB.DentalObjects.Model.Treatment.Parameters;
using DentalDB.DentalObjects.Model.Treatment.Parameters.Dependent;

namespace WorkParamConfigToolWPF.ViewModel;

internal class NumericEnumValueEditorViewModel : EditorDialogViewModel
{
    private readonly NumericEnumValue _model;
    /// <summary>
    /// Only the first constructor sets this. It selects the suggested next value and skips
    /// rewriting dependent references in UpdateValue.
    /// </summary>
    private bool _isNewModel;

    public NumericEnumValueEditorViewModel(IEnumerable<NumericEnumValue> allValues)
        : base("WorkParamConfigToolWPF.WorkParameterEditor.NewNumericValue")
    {
        _model = new NumericEnumValue(new DoubleEnumValue());
        _isNewModel = true;

        SetupProperties(allValues);
    }

    public NumericEnumValueEditorViewModel(NumericEnumValue model, IEnumerable<NumericEnumValue> allValues)
        : base("WorkParamConfigToolWPF.WorkParameterEditor.EditParameterValue")
    {
        _model = model;

        SetupProperties(allValues);
    }

    public DependentParameterKind ParameterKind => DependentParameterKind.Numeric;

    public bool IsBackgroundTabVisible => false;

    public NumericEnumValue UpdateModel()
    {
        UpdateValue(Get<string>("Value"));
        _model.Keyword = Get<string>("Keyword");
        // Metadata is replaced with whatever EnsureMetadata returns for the module name and
        // background fields.
        _model.Metadata = ParameterValueMetadataHelper.EnsureMetadata(Get<string>("RequiredModule"), Get<LinearGradientBrush>("Background") as Brush);
        return _model;
    }

    private void SetupProperties(IEnumerable<NumericEnumValue> allValues)
    {
        // A new entry is offered one above the largest existing value, and an edited one keeps its
        // own; for example, existing values 1 and 2.5 suggest 3.5.
        var defaultValue = _isNewModel ? NextValue(allValues).ToString() : _model.Value.ToString();
        // The uniqueness rule lets text that does not parse through and leaves it to the numeric
        // rule. The _model != p test lets an edited entry keep its own number.
        Property("Value", defaultValue, setup => setup
            .Required("WorkParamConfigToolWPF.WorkParameterEditor.ParameterValueIsRequired", string.Empty, null)
            .Validate("WorkParamConfigToolWPF.WorkParameterEditor.ParameterValueShouldBeNumeric", x => IsNumber(x))
            .Validate("WorkParamConfigToolWPF.WorkParameterEditor.ParameterValueShouldBeUnique", x => !double.TryParse(x, out var number) || !allValues.Any(p => p.Value == number && _model != p)));

        // Keywords must be unique among all the other entries, compared by exact, case-sensitive
        // string equality.
        Property("Keyword", _model.Keyword, validation => validation
            .Required("WorkParamConfigToolWPF.WorkParameterEditor.ParameterKeywordIsRequired", string.Empty, null)
            .Validate("WorkParamConfigToolWPF.WorkParameterEditor.ParameterKeywordShouldBeUnique", x => !allValues.Any(p => p.Keyword == x && _model != p)));

        // An empty module name passes because All is true for an empty sequence; any character
        // other than a letter or digit fails.
        Property("RequiredModule", _model.Metadata.GetRequiredModuleName(), setup => setup
            .Validate("WorkParamConfigToolWPF.WorkParameterEditor.RequiredModuleShouldBeAlfaNumeric", x => x.All(char.IsLetterOrDigit)));

        // Background is registered with no validation rules.
        Property("Background", _model.Metadata.GetBackgroundBrush(), null);
    }

    private static bool IsNumber(string s)
    {
        return double.TryParse(s, out _);
    }

    private double NextValue(IEnumerable<NumericEnumValue> allValues)
    {
        // With no entries, the first suggested value is 1.
        return (allValues.Any() ? allValues.Max(x => x.Value) : 0) + 1;
    }

    /// <summary>
    /// Dependent values refer to this value by its text, so references must be rewritten before the
    /// value changes or the match on the old text is lost. They get the number's own text, as the
    /// value gives it later, not the text as typed.
    /// </summary>
    private void UpdateValue(string newValue)
    {
        if (!_isNewModel)
        {
            // A missing Param or dependency list leaves nothing to rewrite, and only the value
            // itself changes.
            if (_model.Param != null && _model.Param.DependentParameters != null)
            {
                foreach (var dependentValue in _model.Param.DependentParameters.SelectMany(x => x.DependentValues).Where(x => x.ValueReference == _model.Value.ToString()))
                {
                    dependentValue.ValueReference = double.Parse(newValue).ToString();
                }
            }
        }

        _model.Value = double.Parse(newValue);
    }
}
