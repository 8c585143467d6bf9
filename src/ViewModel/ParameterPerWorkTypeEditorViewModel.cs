/*
 * Abstract editor for one parameter of one material. It shows a material-wide default value plus a
 * separate editor for each applicable work type whose stored value differs from that default. The
 * constructor asks the business object service for the applicable work types, has the subclass
 * compute the default, and creates child editors for the differing work types. The
 * add-specific-defaults dialog then switches work types between having their own editor or not,
 * and each add or remove broadcasts ChildAddedOrRemovedMessage. CommitValuesToModel writes every
 * applicable work type from its own editor or from the default. RestoreValuesFromModel rebuilds
 * the editors from stored values.
 */
using DentalConfig;
using DentalDB.Base.WorkParameters.Model;
using DentalDB.Base.WorkParameters.DAO;
using DentalDB.Base.WorkParameters.Model.Materials;
using DentalDB.Base.WorkParameters.Model.Treatment.Parameters;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using WorkParamConfigToolWPF.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace WorkParamConfigToolWPF.ViewModel
{
    public abstract class ParameterPerWorkTypeEditorViewModel<TModel, TValue, TValueViewModel> : ParameterPerWorkTypeEditorViewModelBase
        where TModel : AParameter
        where TValueViewModel : IParameterValueViewModel
    {
        private readonly Material _material;
        private readonly TModel _parameter;

        private readonly IUserInteractionService _userInteractionService;
        private readonly BusinessObjectService _businessObjectService;

        private AddRestorationSpecificDefaultsViewModel _addRestorationSpecificDefaultsViewModel;

        /// <summary>
        /// Maps each work type that has its own editor to that editor. AddChild and RemoveChild
        /// keep it in step with WorkTypeValueEditors, and its keys are what HasChild and
        /// CommitValuesToModel test.
        /// </summary>
        private readonly Dictionary<WorkType, WorkTypeParameterViewModel<TValueViewModel>> _workTypeToViewModel;
        /// <summary>
        /// Fixed once in the constructor, so commit, restore, the add dialog and InfoText all work
        /// over the same set of work types.
        /// </summary>
        private readonly List<WorkType> _applicableWorkTypes;

        protected ParameterPerWorkTypeEditorViewModel(List<WorkType> allWorkTypes, Material material, TModel parameter, IUserInteractionService userInteractionService, BusinessObjectService businessObjectService)
        {
            _material = material;
            _parameter = parameter;

            _userInteractionService = userInteractionService;
            _businessObjectService = businessObjectService;

            ParameterDisplayName = parameter.Description;
            ParameterShortName = parameter.ShortName;

            _applicableWorkTypes = businessObjectService.GetApplicableWorkTypes<TModel>(allWorkTypes, material, parameter).ToList();

            // The default must exist before the child editors are built, because a work type only
            // gets its own editor when its value differs from this default.
            TValue defaultValue = GetDefault(_material, _applicableWorkTypes, _parameter, _businessObjectService);
            MaterialDefault = CreateMaterialDefaultViewModel(material.BitmapImage, ConfigBase.Translation[$"WorkParamConfigToolWPF.MaterialWorkTypeParameters.MaterialDefault"], defaultValue, parameter);
            // GetNonDefaultWorkTypes is evaluated here. For example, with three applicable work
            // types of which two store the default, exactly one child editor is created.
            _workTypeToViewModel = GetNonDefaultWorkTypes().Select(workType => Tuple.Create(workType, CreateChild(workType))).ToDictionary(x => x.Item1, x => x.Item2);
            // The bound collection starts with the same editors as the dictionary, and both must
            // be changed together afterwards.
            WorkTypeValueEditors = new(_workTypeToViewModel.Values);

            AddRestorationSpecificDefaultsCommand = new RelayCommand(() => ShowAddRestorationSpecificDefaults(_applicableWorkTypes), true);
            // The first action asks the subclass to reset the material default, and the second
            // copies the parameter's short name to the clipboard.
            ContextActions = new List<ContextActionDescriptor>
            {
                new ContextActionDescriptor(ConfigBase.Translation[$"WorkParamConfigToolWPF.MaterialWorkTypeParameters.ResetToParameterDefault"], new RelayCommand(() => ResetMaterialDefaultToParameterDefault(parameter), true)),
                new ContextActionDescriptor(ConfigBase.Translation[$"WorkParamConfigToolWPF.MaterialWorkTypeParameters.CopyShortNameAction"], new RelayCommand(() => Clipboard.SetText(_parameter.ShortName), true))
            };
        }

        public IList<ContextActionDescriptor> ContextActions { get; private set; }

        public TValueViewModel MaterialDefault { get; private set; }
        public ObservableCollection<WorkTypeParameterViewModel<TValueViewModel>> WorkTypeValueEditors { get; private set; }


        public override void CommitValuesToModel()
        {
            // Every applicable work type is written. Those with an editor take its value and all
            // others take the material default, so removing a work type's editor makes that work
            // type store the default on the next commit.
            foreach (WorkType workType in _applicableWorkTypes)
            {
                WorkTypeParameterBase workTypeParameter = _businessObjectService.GetWorkDefinitionParameter(workType, _material, _parameter);

                if (_workTypeToViewModel.ContainsKey(workType))
                {
                    _workTypeToViewModel[workType].Editor.CommitToModel(workTypeParameter);
                }
                else
                {
                    MaterialDefault.CommitToModel(workTypeParameter);
                }
            }
        }

        public override void RestoreValuesFromModel()
        {
            // This is a deferred query, so stored values are read again each time it is
            // enumerated, both in the Contains call below and in the foreach.
            var nonDefaultWorkTypes = GetNonDefaultWorkTypes();
            // Pairs each applicable work type with whether its stored value differs from the
            // default. This is the same shape the add dialog delivers, so editors added or removed
            // since the last commit are reconciled back to the model.
            var workTypeChildrenStateBeforeEdit = _applicableWorkTypes.Select(wt => Tuple.Create(wt, nonDefaultWorkTypes.Contains(wt))).ToList();

            AddAndRemoveWorkTypeSpecificEditors(workTypeChildrenStateBeforeEdit);

            foreach (WorkType workType in nonDefaultWorkTypes)
            {
                WorkTypeParameterBase workTypeParameter = _businessObjectService.GetWorkDefinitionParameter(workType, _material, _parameter);
                _workTypeToViewModel[workType].Editor.RevertFromModel(workTypeParameter);
            }

            // The default editor is reloaded from the first work type that still stores the
            // default. This requires at least one such work type, because First throws when every
            // applicable work type holds a different value.
            var defaultWorkType = workTypeChildrenStateBeforeEdit.First(wt => !wt.Item2).Item1;
            MaterialDefault.RevertFromModel(_businessObjectService.GetWorkDefinitionParameter(defaultWorkType, _material, _parameter));
        }

        protected abstract TValue GetWorkDefinitionParameterValue(Material material, WorkType workType, TModel parameter, BusinessObjectService businessObjectService);
        protected abstract TValue GetDefault(Material material, List<WorkType> applicableWorkTypes, TModel parameter, BusinessObjectService businessObjectService);

        /// <summary>
        /// Passed to the add dialog as a delegate so it can pre-mark work types that already have
        /// their own editor.
        /// </summary>
        private bool HasChild(WorkType workType)
        {
            return _workTypeToViewModel.ContainsKey(workType);
        }

        /// <summary>
        /// Adds the editor to both the bound collection and the lookup, then tells listeners that
        /// the set of editors changed.
        /// </summary>
        private void AddChild(WorkType workType)
        {
            WorkTypeParameterViewModel<TValueViewModel> child = CreateChild(workType);

            WorkTypeValueEditors.Add(child);
            _workTypeToViewModel.Add(workType, child);

            Messenger.Default.Send(new ChildAddedOrRemovedMessage());
        }

        /// <summary>
        /// Builds a work-type editor whose remove command asks the user first and only then calls
        /// RemoveChild for the captured work type.
        /// </summary>
        private WorkTypeParameterViewModel<TValueViewModel> CreateChild(WorkType workType)
        {
            return new WorkTypeParameterViewModel<TValueViewModel>(CreateValueEditor(workType, _material, _parameter, _businessObjectService), new RelayCommand(() =>
            {
                bool confirmed = _userInteractionService.Confirm("WorkParamConfigToolWPF.MaterialWorkTypeParameters.ConfirmRemoveSpecificValue");
                if (confirmed)
                {
                    RemoveChild(workType);
                }
            }, true));
        }

        protected abstract TValueViewModel CreateValueEditor(WorkType workType, Material material, TModel parameter, BusinessObjectService businessObjectService);

        /// <summary>
        /// Expects an editor for the work type to exist, because the dictionary indexer throws
        /// otherwise.
        /// </summary>
        private void RemoveChild(WorkType workType)
        {
            WorkTypeValueEditors.Remove(_workTypeToViewModel[workType]);
            _workTypeToViewModel.Remove(workType);

            Messenger.Default.Send(new ChildAddedOrRemovedMessage());
        }

        #region Add specific defaults
        public RelayCommand AddRestorationSpecificDefaultsCommand { get; private set; }
        
        /// <summary>
        /// The setter raises two notifications because button visibility is derived from whether
        /// the dialog view model is set.
        /// </summary>
        public AddRestorationSpecificDefaultsViewModel AddRestorationSpecificDefaultsViewModel
        {
            get => _addRestorationSpecificDefaultsViewModel;
            private set
            {
                _addRestorationSpecificDefaultsViewModel = value;
                RaisePropertyChanged(() => AddRestorationSpecificDefaultsViewModel);
                RaisePropertyChanged(() => this.AddRestorationSpecificDefaultsButtonVisible);
            }
        }
        
        /// <summary>
        /// Setting the dialog view model opens the dialog and hides the add button at the same
        /// time.
        /// </summary>
        private void ShowAddRestorationSpecificDefaults(List<WorkType> applicableWorkTypes)
        {
            AddRestorationSpecificDefaultsViewModel = new AddRestorationSpecificDefaultsViewModel(applicableWorkTypes, HasChild, OnConfirmSpecificDefaults, OnCancelSpecificDefaults, ParameterDisplayName, _businessObjectService);
        }

        public bool AddRestorationSpecificDefaultsButtonVisible => AddRestorationSpecificDefaultsViewModel == null;

        /// <summary>
        /// Each tuple is a work type and whether it is selected. Confirmation is needed only for
        /// work types being deselected that still have an editor, because only those lose values;
        /// their names are listed one per line. If the user declines, nothing changes and the
        /// dialog stays open.
        /// </summary>
        private void OnConfirmSpecificDefaults(IEnumerable<Tuple<WorkType, bool>> selectedWorkTypes)
        {
            var deselectedWorkTypesWithData = selectedWorkTypes.Where(x => !x.Item2 && HasChild(x.Item1)).ToList();
            if (deselectedWorkTypesWithData.Count == 0 || _userInteractionService.Confirm(string.Format(ConfigBase.Translation[$"WorkParamConfigToolWPF.MaterialWorkTypeParameters.ConfirmRemoveDeselectedSpecificValues"], string.Join("\n", deselectedWorkTypesWithData.Select(r => r.Item1.WorkName)))))
            {
                AddAndRemoveWorkTypeSpecificEditors(selectedWorkTypes);
                AddRestorationSpecificDefaultsViewModel = null;
            }
        }

        /// <summary>
        /// Closes the dialog without touching any editors.
        /// </summary>
        private void OnCancelSpecificDefaults()
        {
            AddRestorationSpecificDefaultsViewModel = null;
        }
        
        /// <summary>
        /// Only work types whose selection disagrees with their current state are changed. Editors
        /// that stay selected keep their unsaved edits.
        /// </summary>
        private void AddAndRemoveWorkTypeSpecificEditors(IEnumerable<Tuple<WorkType, bool>> selectedWorkTypes)
        {
            foreach (var selectedWorkType in selectedWorkTypes)
            {
                bool isSelected = selectedWorkType.Item2;
                bool hasWorkTypeSpecificValue = HasChild(selectedWorkType.Item1);

                if (isSelected && !hasWorkTypeSpecificValue)
                {
                    AddChild(selectedWorkType.Item1);
                }
                else if (!isSelected && hasWorkTypeSpecificValue)
                {
                    RemoveChild(selectedWorkType.Item1);
                }
            }
        }
        #endregion Add specific defaults

        #region Workertypes with standardvalues

        /// <summary>
        /// Returns a deferred query that compares each work type's stored value to the default with
        /// Equals. It therefore depends on TValue implementing value equality.
        /// </summary>
        private IEnumerable<WorkType> GetNonDefaultWorkTypes()
        {
            TValue defaultValue = GetDefault(_material, _applicableWorkTypes, _parameter, _businessObjectService);
            return _applicableWorkTypes.Select(workType => new { workType, value = GetWorkDefinitionParameterValue(_material, workType, _parameter, _businessObjectService) } )
                                       .Where(a => !a.value.Equals(defaultValue))
                                       .Select(a => a.workType);
        }

        #endregion

        protected abstract TValueViewModel CreateMaterialDefaultViewModel(ImageSource image, string name, TValue value, TModel parameter);
        /// <summary>
        /// Invoked by the first context action.
        /// </summary>
        protected abstract void ResetMaterialDefaultToParameterDefault(TModel parameter);

        #region Info
        private bool _infoPopupVisible;

        /// <summary>
        /// Set only raises PropertyChanged when the value actually changes.
        /// </summary>
        public bool InfoPopupVisible
        {
            get => _infoPopupVisible;
            set
            {
                Set(() => InfoPopupVisible, ref _infoPopupVisible, value);
            }
        }

        /// <summary>
        /// Rebuilt on every read by joining the applicable work type names with commas into the
        /// translated template.
        /// </summary>
        public string InfoText => string.Format(ConfigBase.Translation[$"WorkParamConfigToolWPF.MaterialWorkTypeParameters.ParameterInfo"], string.Join(", ", _applicableWorkTypes.Select(wt => wt.WorkName)));
        #endregion Info
    }
}
