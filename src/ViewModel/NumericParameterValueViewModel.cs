/*
 * Holds one editable value with its minimum and maximum for a numeric parameter, as decimals
 * converted from the model's doubles. The three setters keep Min ≤ Value ≤ Max by moving the other
 * side: pushing Value past a bound drags that bound along, and moving a bound past Value drags
 * Value along. CommitToModel writes the numbers back as doubles into a NumericWorkTypeParameter,
 * RevertFromModel reads them from one, and ApplyToOther copies them into another row of this type.
 */
using GalaSoft.MvvmLight;
using WorkParamConfigToolWPF.Services;
using DentalDB.Base.WorkParameters.Model.Treatment.Parameters;

namespace WorkParamConfigToolWPF.ViewModel
{
    public class NumericParameterValueViewModel : ViewModelBase, IParameterValueViewModel
    {
        private decimal _value;
        private decimal _min;
        private decimal _max;

        /// <summary>
        /// Fixed at construction; BigStepSize is ten times this, so 0.1 gives 1.0.
        /// </summary>
        private readonly decimal _stepSize;

        public NumericParameterValueViewModel(ParameterImage icon, string name, RangedNumericValue value, string unit)
        {
            DisplayName = name;
            Icon = icon;
            Unit = unit;

            _value = (decimal)value.Value;
            _min = (decimal)value.Min;
            _max = (decimal)value.Max;
            _stepSize = (decimal)value.StepSize;
        }

        public ParameterImage Icon { get; private set; }

        public string DisplayName { get; private set; }

        // The value is a decimal because that's the type of the value the WPF NumericUpDown expects,
        // Having a double backed value caused the value increment to apply again and again if the '
        // new value was lost because the old value was equal, The gory details can be found in
        // the NumericUpDown.UpdateValueText(): _innerUpdate is not reset if !e.Handled.

        public decimal Value
        {
            get => _value;
            set
            {
                // Set returns false when the value is unchanged, so adjustments run only on real
                // changes; its last argument also broadcasts the change through the MvvmLight
                // messenger. With Min 0 and Max 10, setting Value to 12 raises Max to 12.
                if (Set(() => Value, ref _value, value, true))
                {
                    if (Value > Max)
                    {
                        Max = Value;
                    }

                    if (Value < Min)
                    {
                        Min = Value;
                    }
                }
            }
        }

        public decimal Min
        {
            get => _min;
            set
            {
                if (Set(() => Min, ref _min, value, true))
                {
                    // Raising Min above Value pulls Value up to it. The Value setter then finds
                    // Value equal to Min, so it does not move Min back.
                    if (Min > Value)
                    {
                        Value = Min;
                    }
                }
            }
        }

        public decimal Max
        {
            get => _max;
            set
            {
                if (Set(() => Max, ref _max, value, true))
                {
                    // For example, lowering Max to 5 while Value is 8 sets Value to 5.
                    if (Max < Value)
                    {
                            Value = Max;
                    }
                }
            }
        }

        public decimal StepSize => _stepSize;

        public decimal BigStepSize => _stepSize * 10;

        public string Unit { get; private set; }

        public void CommitToModel(WorkTypeParameterBase parameter)
        {
            // Any other parameter type throws InvalidCastException here. Value is assigned through
            // the generic base type.
            var numericParameter = (NumericWorkTypeParameter)parameter;
            ((AWorkTypeParameter<NumericParameterRanged, double, double?>)numericParameter).Value = (double)Value;
            numericParameter.MinValue = (double)Min;
            numericParameter.MaxValue = (double)Max;
        }

        public void RevertFromModel(WorkTypeParameterBase parameter)
        {
            var numericParameter = (NumericWorkTypeParameter)parameter;
            // Value is set first and may stretch the current range, then Min and Max overwrite
            // that range. A model with Min ≤ Value ≤ Max therefore ends up restored exactly. For
            // example, with a current range of 0–10 and a model of Value 20, Min 15, Max 25: Max
            // becomes 20, then Min becomes 15 and Max becomes 25.
            Value = (decimal)((AWorkTypeParameter<NumericParameterRanged, double, double?>)numericParameter).Value;
            Min = (decimal)numericParameter.MinValue;
            Max = (decimal)numericParameter.MaxValue;
        }

        public void ApplyToOther(IParameterValueViewModel parameterValueViewModel)
        {
            var other = (NumericParameterValueViewModel)parameterValueViewModel;

            // Uses the same Value-then-bounds order as RevertFromModel, so a consistent triple
            // arrives unchanged in the other row.
            other.Value = Value;
            other.Min = Min;
            other.Max = Max;
        }
    }
}
