/*
 * Holds one editable selection for an enumerative parameter, always kept as an entry of its list
 * of possible values. It copies that selection to and from a work type parameter model or another
 * editor of the same kind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DentalDB.Base.WorkParameters.Model.Treatment.Parameters;
using GalaSoft.MvvmLight;

namespace WorkParamConfigToolWPF.ViewModel
{
    public class EnumerativeParameterValueViewModel : ViewModelBase, IParameterValueViewModel
    {
        private DoubleEnumValue _value;

        public EnumerativeParameterValueViewModel(ParameterImage icon, string name, double value, IList<DoubleEnumValue> possibleValues, IEnumerable<Tuple<string, GalaSoft.MvvmLight.Command.RelayCommand>> contextActions)
        {
            Icon = icon;
            DisplayName = name;
            PossibleValues = possibleValues;
            // Matching uses exact double equality; if no entry matches, First throws
            // InvalidOperationException.
            _value = possibleValues.First(v => v.Value == value);
        }

        public ParameterImage Icon { get; private set; }
        public string DisplayName { get; private set; }

        public DoubleEnumValue Value
        {
            get { return _value; }
            // The assigned object is replaced by the list entry with equal Value, so the selection
            // stays identical to an item in PossibleValues. The final true also broadcasts the
            // change through the messenger.
            set { Set(() => Value, ref _value, PossibleValues.First(v => v.Value == value.Value), true); }
        }

        public IList<DoubleEnumValue> PossibleValues { get; private set; }

        public void CommitToModel(WorkTypeParameterBase parameter)
        {
            ((NumericEnumWorkTypeParameter)parameter).Value = Value;
        }

        /// <summary>
        /// Going through the setter maps the model's value back onto a list entry and raises the
        /// change notification.
        /// </summary>
        public void RevertFromModel(WorkTypeParameterBase parameter)
        {
            Value = ((NumericEnumWorkTypeParameter)parameter).Value;
        }

        /// <summary>
        /// Throws InvalidCastException if the other editor is not enumerative.
        /// </summary>
        public void ApplyToOther(IParameterValueViewModel parameterValueViewModel)
        {
            ((EnumerativeParameterValueViewModel)parameterValueViewModel).Value = Value;
        }
    }
}
