/*
 * Presents an enumerative numeric parameter for editing by wrapping its values in a bindable list,
 * recording which wrapper matches the parameter's default, and tying value selection to a
 * hierarchy of dependent parameters. Selecting a value rebuilds that hierarchy from the chosen
 * value's inner value, using the interaction and display services passed to the constructor.
 */
using DentalDB.Base.WorkParameters.Model.Treatment.Parameters;
using DentalDB.DentalObjects.Model.Treatment.Parameters.Dependent;
using GalaSoft.MvvmLight;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using WorkParamConfigToolWPF.Services;
using WorkParamConfigToolWPF.ViewModel.ParameterHierarchicals;
using WorkParamConfigToolWPF.ViewModel.TextualParameterEditor;

namespace WorkParamConfigToolWPF.ViewModel
{
    public class NumericEnumParameterViewModel : ViewModelBase
    {
        readonly IUserInteractionService _interactionService;
        readonly IParameterDisplayManager _parameterDisplayManager;

        NumericEnumValue _defaultValueObject;
        NumericEnumValue _selectedValue;

        public NumericEnumParameterViewModel(
            NumericParameterEnumerative baseParam, 
            IUserInteractionService interactionService, 
            IParameterDisplayManager parameterDisplayManager)
        {
            _interactionService = interactionService;
            _parameterDisplayManager = parameterDisplayManager;

            Values = new BindingList<NumericEnumValue>(baseParam.Values.Select(x => new NumericEnumValue(x)).ToList());

            if (baseParam.DefaultValueObject is not null)
            {
                // Matches by Value, so the result is null when no wrapper matches; SingleOrDefault
                // throws if two wrappers share the default's Value.
                DefaultValueObject = Values.SingleOrDefault(x => x.Value == baseParam.DefaultValueObject.Value);
            }

            // Subscribed after the list is filled, so items present at construction never pass
            // through this handler; only items added later get Param set to the base parameter.
            Values.ListChanged += (s, a) => 
            {
                if (a.ListChangedType == ListChangedType.ItemAdded)
                {
                    Values[a.NewIndex].Param = baseParam;
                }
            };

            // The hierarchy starts with null content until a value is selected.
            ParameterHierarchy = new ParameterHierarchyViewModel(null);

            DependentParameters = baseParam.DependentParameters;
        }

        public ParameterHierarchyViewModel ParameterHierarchy { get; private set; }

        public NumericEnumValue DefaultValueObject
        {
            get => _defaultValueObject;
            set
            {
                _defaultValueObject = value;
                RaisePropertyChanged(() => DefaultValueObject);
            }
        }

        public BindingList<NumericEnumValue> Values { get; private set; }

        public NumericEnumValue SelectedValue
        {
            get => _selectedValue;
            set
            {
                // Setting the same value again neither raises a change nor rebuilds the hierarchy.
                if (!Equals(_selectedValue, value))
                {
                    _selectedValue = value;
                    RaisePropertyChanged(nameof(SelectedValue));

                    // A null selection resets the hierarchy to null, clearing any dependent
                    // parameters shown.
                    ParameterHierarchy.Reset(value is null 
                        ? null 
                        : new DependentParametersViewModel(value.InnerValue, _interactionService, _parameterDisplayManager));                
                }
            }
        }

        internal IEnumerable<DependentTextualParameter> DependentParameters { get; private set; }
    }
}
