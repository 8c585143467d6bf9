/*
 * Holds observable slider settings: default, minimum, maximum, step size and unit. Each setter
 * raises change notification. The minimum, maximum and default setters push the other bounds so
 * that min ≤ default ≤ max holds after any single set through a property.
 */
using GalaSoft.MvvmLight;

namespace WorkParamConfigToolWPF.Wrapper
{
    public class EditableValueSliderValues : ViewModelBase
    {
        private decimal _minValue;
        private decimal _maxValue;
        private decimal _defaultValue;
        private decimal _stepSize;
        private string _unit;

        /// <summary>
        /// The constructor assigns the fields directly, so out-of-order arguments are kept as given
        /// until a setter runs.
        /// </summary>
        public EditableValueSliderValues(decimal defaultValue, decimal minValue, decimal maxValue, decimal stepSize, string unit = "")
        {
            _defaultValue = defaultValue;
            _minValue = minValue;
            _maxValue = maxValue;
            _stepSize = stepSize;
            _unit = unit;
        }

        public decimal MinValue
        {
            get
            {
                return _minValue;
            }

            set
            {
                _minValue = value;
                RaisePropertyChanged(() => MinValue);

                // Raising the minimum past the default drags the default up, and that setter may
                // then raise the maximum. Example: with min 0, default 5, max 10, setting min to
                // 12 makes the default 12 and then the maximum 12.
                if (MinValue > DefaultValue)
                    DefaultValue = MinValue;
            }

        }
        public decimal MaxValue
        {
            get
            {
                return _maxValue;
            }

            set
            {
                _maxValue = value;
                RaisePropertyChanged(() => MaxValue);

                // Lowering the maximum below the default drags the default down, and that setter
                // may then lower the minimum.
                if (MaxValue < DefaultValue)
                    DefaultValue = MaxValue;
            }
        }
        public decimal DefaultValue
        {
            get
            {
                return _defaultValue;
            }

            set
            {
                _defaultValue = value;
                RaisePropertyChanged(() => DefaultValue);

                // Both checks run, so a default outside either bound moves that bound to the new
                // default.
                if (DefaultValue < MinValue)
                    MinValue = DefaultValue;
                if (DefaultValue > MaxValue)
                    MaxValue = DefaultValue;
            }
        }
        public decimal StepSize
        {
            get
            {
                return _stepSize;
            }

            set
            {
                _stepSize = value;
                RaisePropertyChanged(() => StepSize);
            }
        }
        public string Unit
        {
            get
            {
                return this._unit;
            }
            set
            {
                this._unit = value;
                RaisePropertyChanged(() => Unit);
            }
        }

    }
}
