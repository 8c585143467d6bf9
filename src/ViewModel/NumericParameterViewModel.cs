/*
 * Presents a ranged numeric parameter's definition (default, minimum, maximum, step size and unit)
 * as bindable properties. Each setter raises PropertyChanged on every assignment, even when the
 * value is unchanged. The setters do not relate the values to one another, so a default outside
 * the range is kept as set. The constructor copies from the model once, and nothing here writes
 * back to it.
 */
using GalaSoft.MvvmLight;
using DentalDB.Base.WorkParameters.Model.Treatment.Parameters;

namespace WorkParamConfigToolWPF.ViewModel
{
    public class NumericParameterViewModel : ViewModelBase
    {
        private decimal _defaultValue;
        private decimal _minValue;
        private decimal _maxValue;
        private decimal _stepSize;
        private string _unit;

        public NumericParameterViewModel(NumericParameterRanged baseParam)
        {
            // DefaultValue is declared on NumericParameter, hence the cast. A NaN or out-of-range
            // double makes the decimal conversion throw OverflowException.
            DefaultValue = (decimal) ((NumericParameter) baseParam).DefaultValue;
            MinValue = (decimal) baseParam.MinValue;
            MaxValue = (decimal) baseParam.MaxValue;
            StepSize = (decimal) baseParam.StepSize;
            Unit = baseParam.Unit;
        }

        public decimal DefaultValue
        {
            get => _defaultValue;
            set
            {
                _defaultValue = value;
                RaisePropertyChanged(() => DefaultValue);
            }
        }

        public decimal MinValue
        {
            get => _minValue;
            set
            {
                _minValue = value;
                RaisePropertyChanged(() => MinValue);
            }
        }

        public decimal MaxValue
        {
            get => _maxValue;
            set
            {
                _maxValue = value;
                RaisePropertyChanged(() => MaxValue);
            }
        }

        public decimal StepSize
        {
            get => _stepSize;
            set
            {
                _stepSize = value;
                RaisePropertyChanged(() => StepSize);
            }
        }

        public string Unit
        {
            get => _unit;
            set
            {
                _unit = value;
                RaisePropertyChanged(() => Unit);
            }
        }
    }
}
