/*
 * Holds the selected entry of a textual parameter, always an instance from its PossibleValues
 * list, and moves it between the editor and a TextualWorkTypeParameter model object.
 */
using System.Collections.Generic;
using System.Linq;
using DentalDB.Base.WorkParameters.Model.Treatment.Parameters;
using GalaSoft.MvvmLight;

namespace WorkParamConfigToolWPF.ViewModel
{
    public class TextualParameterValueViewModel : ViewModelBase, IParameterValueViewModel
    {
        private ParamTextValue _value;

        public TextualParameterValueViewModel(ParameterImage icon, string name, string value, IList<ParamTextValue> possibleValues, IEnumerable<System.Tuple<string, GalaSoft.MvvmLight.Command.RelayCommand>> contextActions)
        {
            Icon = icon;
            DisplayName = name;
            PossibleValues = possibleValues;
            // First throws if no entry has this ShortName, so value must name one of
            // possibleValues.
            _value = PossibleValues.First(v => v.ShortName == value);
        }

        public ParameterImage Icon { get; private set; }
        public string DisplayName { get; private set; }

        public ParamTextValue Value
        {
            get { return _value; }
            // The incoming value is replaced by the list entry with the same ShortName, so
            // bindings always see list instances. A null or unknown value throws. The final true
            // also broadcasts the change through the messenger.
            set { Set(() => Value, ref _value, PossibleValues.First(v => v.ShortName == value.ShortName), true); }
        }

        public IList<ParamTextValue> PossibleValues { get; private set; }

        public void CommitToModel(WorkTypeParameterBase parameter)
        {
            // The cast throws InvalidCastException unless parameter is a TextualWorkTypeParameter.
            var textualWorkTypeParameter = (TextualWorkTypeParameter)parameter;
            textualWorkTypeParameter.Value = Value;
        }

        public void RevertFromModel(WorkTypeParameterBase parameter)
        {
            var textualWorkTypeParameter = (TextualWorkTypeParameter)parameter;
            Value = textualWorkTypeParameter.Value;
        }

        public void ApplyToOther(IParameterValueViewModel parameterValueViewModel)
        {
            ((TextualParameterValueViewModel)parameterValueViewModel).Value = Value;
        }
    }
}
