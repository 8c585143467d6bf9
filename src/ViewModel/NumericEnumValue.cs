/*
 * Wraps a DoubleEnumValue and passes every property read and write straight through to it, so
 * edits made through this class change the wrapped object itself. InnerValue hands that same
 * object back to code in this assembly.
 */
using DentalDB.Base.WorkParameters.Model.Treatment.Parameters;
using DentalDB.DentalObjects.Model.Treatment.Parameters;
using WorkParamConfigToolWPF.Utils;

namespace WorkParamConfigToolWPF.ViewModel;

public class NumericEnumValue
{
    private readonly DoubleEnumValue _innerValue;

    public NumericEnumValue(DoubleEnumValue innerValue)
    {
        // The wrapped object is not checked for null; a null one makes every property throw on
        // access.
        _innerValue = innerValue;
    }

    public double Value
    {
        get => _innerValue.Value;
        set => _innerValue.Value = value;
    }

    public string Keyword
    {
        get => _innerValue.Keyword;
        set => _innerValue.Keyword = value;
    }

    public NumericParameterEnumerative Param
    {
        get => _innerValue.Param;
        set => _innerValue.Param = value;
    }

    public ParameterValueMetadata Metadata
    {
        get => _innerValue.Metadata;
        set => _innerValue.Metadata = value;
    }

    internal DoubleEnumValue InnerValue => _innerValue;
}
