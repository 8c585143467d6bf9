/*
 * Wraps an optional AParameter for editing. The constructor copies five of its values into local
 * fields. The setters change only those copies and raise change notifications, so the wrapped
 * parameter is never written here. HasChanges compares each copy against the parameter's current
 * value to report whether anything was edited.
 */
using System;
using DentalConfig;
using DentalDB.Base.WorkParameters.Model.Treatment.Parameters;
using GalaSoft.MvvmLight;

namespace WorkParamConfigToolWPF.ViewModel
{
    public class AParameterViewModel : ViewModelBase
    {
        private readonly AParameter _parameter;

        private string _shortName;
        private string _description;
        private bool _hiddenFromUser;
        private bool _advancedParameter;
        private bool _excludeInMultiDieMode;

        /// <summary>
        /// A null parameter is allowed: the fields keep their defaults (null strings, false flags),
        /// and HasChanged then compares against the same defaults.
        /// </summary>
        public AParameterViewModel(AParameter parameter)
        {
            _parameter = parameter;

            if (parameter != null)
            {
                _shortName = parameter.ShortName;
                _description = parameter.Description;
                _hiddenFromUser = parameter.HiddenFromUser;
                _advancedParameter = parameter.AdvancedParameter;
                _excludeInMultiDieMode = parameter.ExcludeInMultiDieMode;
            }
        }

        public string ShortName
        {
            get => _shortName;
            set
            {
                _shortName = value;
                RaisePropertyChanged(() => ShortName);
            }
        }

        public string Description
        {
            get => _description;
            set
            {
                _description = value;
                RaisePropertyChanged(() => Description);
            }
        }

        public bool HiddenFromUser
        {
            get => _hiddenFromUser;
            set
            {
                _hiddenFromUser = value;
                RaisePropertyChanged(() => HiddenFromUser);
            }
        }

        public bool AdvancedParameter
        {
            get => _advancedParameter;
            set
            {
                _advancedParameter = value;
                RaisePropertyChanged(() => AdvancedParameter);
            }
        }

        public bool ExcludeInMultiDieMode
        {
            get => _excludeInMultiDieMode;
            set
            {
                _excludeInMultiDieMode = value;
                RaisePropertyChanged(() => ExcludeInMultiDieMode);
            }
        }

        public bool HasChanges
        {
            get
            {
                // Short-circuits at the first differing value; no comparison result is cached, so
                // each read re-checks against the live parameter.
                return HasChanged(_shortName, x => x.ShortName)  || HasChanged(_description, x => x.Description) ||
                    HasChanged(_hiddenFromUser, x => x.HiddenFromUser) || HasChanged(_advancedParameter, x => x.AdvancedParameter) ||
                    HasChanged(_excludeInMultiDieMode, x => x.ExcludeInMultiDieMode);
            }
        }

        /// <summary>
        /// Uses object.Equals, so strings compare by value and null equals null. With a null
        /// _parameter, the baseline is default(T): ShortName "X" against null reports a change,
        /// while false against default(bool) reports none.
        /// </summary>
        private bool HasChanged<T>(T value, Func<AParameter, T> propAccessor)
        {
            return !Equals(value, _parameter == null ? default(T) : propAccessor(_parameter));
        }
    }
}
