/*
 * Wraps one dependent parameter's value group as a node of the parameter tree, with its values
 * view model as the child list. Name, kind and hidden flag are read straight from the wrapped
 * parameter, not kept as copies.
 */
using DentalDB.DentalObjects.Model.Treatment.Parameters;
using DentalDB.DentalObjects.Model.Treatment.Parameters.Dependent;
using GalaSoft.MvvmLight;
using WorkParamConfigToolWPF.Services;
using WorkParamConfigToolWPF.ViewModel.ParameterHierarchicals;

namespace WorkParamConfigToolWPF.ViewModel.TextualParameterEditor
{
    public class DependentParameterItemViewModel : ViewModelBase, IParameterHierarchyItemNode
    {
        private readonly DependentTextualParameter _parameter;
        private bool _isSelected;

        public DependentParameterItemViewModel(DependentTextualParameterValueGroup dpGroup, IUserInteractionService userInteractionService, IParameterDisplayManager parameterDisplayManager)
        {
            this._parameter = dpGroup.DependentParameter;
            this.Values = new DependentParameterValuesViewModel(dpGroup, userInteractionService, parameterDisplayManager);
            this.ValueGroup = dpGroup;
        }

        public DependentParameterValuesViewModel Values { get; set; }

        public bool HiddenFromUser
        {
            get { return this._parameter.HiddenFromUser; }
            set
            {
                bool oldValue = this._parameter.HiddenFromUser;
                this._parameter.HiddenFromUser = value;
                // The new value is already in the model at this point. With broadcast true,
                // MvvmLight also sends the old and new value as a PropertyChangedMessage through
                // the messenger.
                this.RaisePropertyChanged(()=>HiddenFromUser, oldValue, value, true);
            }
        }

        public string Name
        {
            get { return _parameter.ShortName; }
        }

        public DependentParameterKind Kind
        {
            get { return this._parameter.Kind; }
        }

        /// <summary>
        /// Name has no setter and no stored copy. When the parameter's ShortName is changed
        /// elsewhere, this must be called for bound views to show the new name.
        /// </summary>
        public void RaiseNameChanged()
        {
            this.RaisePropertyChanged(() => this.Name);
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            // Set raises the change only when the value differs from the stored one.
            set { this.Set(()=>IsSelected, ref this._isSelected, value); }
        }

        internal DependentTextualParameterValueGroup ValueGroup { get; private set; }

        public IParameterHierarchyListNode ChildList { get { return this.Values; } }
    }
}
