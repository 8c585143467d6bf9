/*
 * Backs the add and edit screens for one work parameter, which is a ranged numeric, an enumerated
 * numeric or a textual parameter. The constructor builds a temporary view model for each of the
 * three kinds, so the user can switch kinds before saving. Edits to any of them, to the slider
 * values or to the work-type selection set IsChanged through PropertyChanged handlers and
 * Messenger messages. CommitChanges checks the name, validates and writes the chosen kind into the
 * parameter, then saves it together with its work-type assignments. OnAfterSave then navigates to
 * a fresh edit editor for the saved parameter.
 */
using DentalDB.Base.WorkParameters.DAO.Parameters;
using DentalDB.Base.WorkParameters.Model;
using DentalDB.Base.WorkParameters.Model.Materials;
using DentalDB.Base.WorkParameters.Model.Treatment.Parameters;
using DentalDB.DentalObjects.Model.Treatment.Parameters.Dependent;
using DentalGUIHelper;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Media;
using WorkParamConfigToolWPF.Utils;
using WorkParamConfigToolWPF.ViewModel.ParameterHierarchicals;
using WorkParamConfigToolWPF.ViewModel.TextualParameterEditor;
using WorkParamConfigToolWPF.Wrapper;
using DentalConfig;
using WorkParamConfigToolWPF.Services;
namespace WorkParamConfigToolWPF.ViewModel
{
    /// <summary>
    ///   Base class for the ViewModels to edit work parameters.
    /// </summary>
    public abstract class WorkParameterEditorViewModel : MainContentViewModel, INavigationAware
    {
        private readonly INavigator _navigator;
        private readonly IUserInteractionService _userInteractionService;
        private readonly BusinessObjectService _businessObjectService;
        private readonly IParameterDisplayManager _parameterDisplayManager;
        /// <summary>
        /// Set to true once the user confirms saving a ranged parameter without a unit, so
        /// ValidateUnit asks only once. WriteRangedParameter resets it after each write.
        /// </summary>
        private bool _continueWithNoUnitSet;
        /// <summary>
        /// The parameter being edited, or null when a new parameter is being added. The Write
        /// methods then create the object instead.
        /// </summary>
        protected AParameter _workParameter;
        private bool _isTextualParameter;
        private bool _isNumericParameter = true;
        private bool _isNumericEnumParameter;
        private AParameterViewModel _commonParamTempValues;
        private NumericParameterViewModel _numericParamTempValues;
        private EditableValueSliderValues _rangedParameterValues;
        private NumericEnumParameterViewModel _numericEnumParamTempValues;
        private TextualParameterViewModel _textualParamTempValues;
        private DependentTextualParameter _selectedDependentTextualParameter;
        private string _newValueShortName;
        private WorkTypeSelectionViewModel _workTypeSelection;
        /// <summary>
        /// The object written by CommitChanges; OnAfterSave opens the edit editor on it and then
        /// clears it.
        /// </summary>
        private AParameter _savedParameter;

        public abstract bool IsInEditMode { get; }

        protected WorkParameterEditorViewModel(AParameter parameter, INavigator navigator, IUserInteractionService userInteractionService, BusinessObjectService businessObjectService,
            IParameterDisplayManager parameterDisplayManager)
        {
            _workParameter = parameter;
            _navigator = navigator;
            _userInteractionService = userInteractionService;
            _businessObjectService = businessObjectService;
            _parameterDisplayManager = parameterDisplayManager;

            // With no parameter the fields keep their initial values, so a new parameter starts as
            // ranged numeric. The fields are assigned directly rather than through the setters, so
            // no hint messages are sent here.
            if (_workParameter != null)
            {
                _isNumericParameter = parameter is NumericParameterRanged;
                _isNumericEnumParameter = parameter is NumericParameterEnumerative;
                _isTextualParameter = parameter is TextualParameter;
            }

            // The true flag makes MVVM Light also deliver messages of types derived from
            // PropertyChangedMessageBase to OnPropertyChange.
            Messenger.Default.Register<PropertyChangedMessageBase>(this, true, OnPropertyChange);
            Messenger.Default.Register<ParameterChildrenChangedMessage>(this, msg => IsChanged = true);
            InitializeCommands();

            // Each kind's view model gets the parameter only if it has that kind, otherwise a new
            // empty instance. Going through the setters attaches the handlers that set IsChanged.
            CommonParamTempValues = new AParameterViewModel(_workParameter);
            NumericParamTempValues = new NumericParameterViewModel(_workParameter as NumericParameterRanged ?? new NumericParameterRanged());
            NumericEnumParamTempValues = new NumericEnumParameterViewModel(_workParameter as NumericParameterEnumerative ?? new NumericParameterEnumerative(), _userInteractionService,
                _parameterDisplayManager);

            TextualParamTempValues = new TextualParameterViewModel(_workParameter as TextualParameter ?? new TextualParameter(), _userInteractionService, _parameterDisplayManager);
            // The slider values are seeded from the numeric view model. From then on,
            // OnRangedParametersChanged copies every slider change back into it.
            RangedParameterValues = new EditableValueSliderValues(NumericParamTempValues.DefaultValue,
                NumericParamTempValues.MinValue,
                NumericParamTempValues.MaxValue,
                NumericParamTempValues.StepSize,
                NumericParamTempValues.Unit);
            NewValueShortName = "";

            // CanSave reads TextualParamTempValues.HasChanges, so the tracking left over from
            // construction is cleared here.
            TextualParamTempValues.ResetChanges();

            /* 
             * The WorkTypes in this set are only loaded from the db if a parameter editor is open.
             */
            IList<WorkType> workTypeSet = Helper.DAOFactory.WorkTypeDAO.GetItems();
            // A work type starts as selected when its list for this parameter's kind holds an
            // entry with the same ShortName. For a new parameter no work type is preselected.
            WorkTypeSelection = new WorkTypeSelectionViewModel(
                workTypeSet,
                workType => _workParameter != null && GetAppropriateList(workType).Any(param => _workParameter != null && param.ShortName == _workParameter.ShortName),
                _businessObjectService);
        }

        public WorkTypeSelectionViewModel WorkTypeSelection
        {
            get => _workTypeSelection;
            set => Set(() => WorkTypeSelection, ref _workTypeSelection, value);
        }

        /// <summary>
        /// The kind flags are checked in order textual, then enumerated, and anything else falls
        /// back to the ranged numeric list. The result is cast to the common base so that callers
        /// can compare ShortName values.
        /// </summary>
        private IEnumerable<WorkTypeParameterBase> GetAppropriateList(WorkType workType)
        {
            if (IsTextualParameter)
            {
                return workType.TextualWorkTypeParameters.Cast<WorkTypeParameterBase>();
            }

            return IsNumericEnumParameter ? workType.NumericEnumWorkTypeParameters.Cast<WorkTypeParameterBase>() : workType.NumericWorkTypeParameters.Cast<WorkTypeParameterBase>();
        }


        /// <summary>
        /// Work-type assignments are applied before the parameter itself is saved. The display
        /// manager is then given every parameter name from the DAO. An InvalidDataException from
        /// any of these steps becomes an error message box and a false result, while any other
        /// exception propagates.
        /// </summary>
        private bool Save(AParameter wp, IList<WorkTypeSelectionViewModel.SelectionChangeItem> changes)
        {
            IWorkParameterDAO dao = Helper.DAOFactory.WorkParameterDAO;
            try
            {
                ApplyWorkTypeSelectionChanges(changes, wp);
                _businessObjectService.SaveParameter(wp);
                _parameterDisplayManager.SaveChanges(dao.GetAllParameterNames());
            }
            catch (InvalidDataException ex)
            {
                Messenger.Default.Send(new NotificationMessage(ex.Message), "show_error_message_box");
                return false;
            }

            return true;
        }

        /// <summary>
        /// A prompt appears only when the application setting is on, the unit is null or empty, and
        /// the user has not already agreed during this save. The user's answer is both stored and
        /// returned, so a refusal stops the save.
        /// </summary>
        private bool ValidateUnit(string unit)
        {
            if (Config.ApplicationSettings.TriggerWarningWhenRangedParameterHasNoUnitSet && string.IsNullOrEmpty(unit) && !_continueWithNoUnitSet)
            {
                return _continueWithNoUnitSet = _userInteractionService.Confirm("WorkParamConfigToolWPF.UnitMustBeSet");
            }

            return true;
        }

        private void WriteCommonValues(AParameter parameter)
        {
            // The trimmed name is written back to the view model, so the screen and the saved
            // parameter hold the same name.
            CommonParamTempValues.ShortName = CommonParamTempValues.ShortName.Trim();
            parameter.ShortName = CommonParamTempValues.ShortName;
            parameter.Description = CommonParamTempValues.Description;
            parameter.HiddenFromUser = CommonParamTempValues.HiddenFromUser;
            parameter.AdvancedParameter = CommonParamTempValues.AdvancedParameter;
            parameter.ExcludeInMultiDieMode = CommonParamTempValues.ExcludeInMultiDieMode;
        }

        /// <summary>
        /// The checks run in order and the first one that fails ends the commit with false:
        /// confirming the removal of work types, an empty name, a name that is not alphanumeric,
        /// and a duplicate name when adding. Then come the kind-specific validate and write steps
        /// and Save.
        /// </summary>
        protected override bool CommitChanges()
        {
            // The changes are computed against each work type's current list for this kind. An
            // existing ShortName match counts as already assigned.
            IList<WorkTypeSelectionViewModel.SelectionChangeItem> workTypeSelection = WorkTypeSelection.GetWorkTypeSelectionChanges(workType =>
                GetAppropriateList(workType).Any(p => _workParameter != null && p.ShortName == _workParameter.ShortName));

            if (workTypeSelection.Any(c => c.Type == WorkTypeSelectionViewModel.SelectionChangeItem.ChangeType.Remove) &&
                !_userInteractionService.Confirm("WorkParamConfigToolWPF.ConfirmRemoveWorkTypeFromParameter"))
            {
                return false;
            }

            if (string.IsNullOrEmpty(CommonParamTempValues.ShortName.Trim()))
            {
                Messenger.Default.Send(new NotificationMessage("WorkParamConfigToolWPF.ParameterNameCantBeEmpty"), "show_warning_message_box");
                return false;
            }

            // This runs on the untrimmed name, so leading or trailing spaces also fail here,
            // although WriteCommonValues trims them later.
            if (!CommonParamTempValues.ShortName.All(char.IsLetterOrDigit))
            {
                Messenger.Default.Send(new NotificationMessage("WorkParamConfigToolWPF.WorkParameterEditor.ParameterNameShouldBeAlfaNumeric"), "show_warning_message_box");
                return false;
            }

            // The duplicate check applies only when adding. An existing name is compared against
            // the trimmed input, so "Abc " clashes with an existing "Abc".
            if (!IsInEditMode && Helper.DAOFactory.WorkParameterDAO.GetItems().Any(p => p.ShortName == CommonParamTempValues.ShortName.Trim()))
            {
                Messenger.Default.Send(new NotificationMessage("WorkParamConfigToolWPF.ParameterExists"), "show_warning_message_box");
                return false;
            }

            // HourGlassHolder is disposed when the block ends, which covers both the early
            // validation return and the return after Save.
            using (new HourGlassHolder())
            {
                Func<bool> validate;
                Func<AParameter> write;
                // The flags are not forced to be exclusive in this class, so the numeric flag wins
                // over the enumerated one, and textual is used only when neither is set.
                if (IsNumericParameter)
                {
                    validate = ValidateRangedParameter;
                    write = WriteRangedParameter;
                }
                else if (IsNumericEnumParameter)
                {
                    validate = ValidateEnumParameter;
                    write = WriteEnumParameter;
                }
                else
                {
                    validate = ValidateTextualParameter;
                    write = WriteTextualParameter;
                }

                if (!validate())
                {
                    return false;
                }

                _savedParameter = write();
                return Save(_savedParameter, workTypeSelection);
            }
        }

        /// <summary>
        /// The checks are chained with &amp;&amp;, so the unit prompt comes first, and a failing
        /// check stops the later ones. Each Helper check receives the decimal values shown in the
        /// editor.
        /// </summary>
        private bool ValidateRangedParameter()
        {
            decimal defaultValue = NumericParamTempValues.DefaultValue;
            decimal minValue = NumericParamTempValues.MinValue;
            decimal maxValue = NumericParamTempValues.MaxValue;
            decimal stepSize = NumericParamTempValues.StepSize;
            string unit = NumericParamTempValues.Unit;

            return ValidateUnit(unit) &&
                   Helper.ValidateNumericParameterValue(defaultValue, minValue, maxValue) &&
                   Helper.ValidateNumericParameterMinValue(defaultValue, minValue, maxValue) &&
                   Helper.ValidateNumericParameterMaxValue(defaultValue, minValue, maxValue) &&
                   Helper.ValidateNumericParameterStepSize(minValue, maxValue, stepSize) &&
                   Helper.IsNumericParameterValueMatchStepSize(defaultValue, minValue, stepSize);
        }

        private AParameter WriteRangedParameter()
        {
            // In edit mode this cast assumes _workParameter is ranged. In add mode a new object is
            // created.
            NumericParameterRanged wp = (NumericParameterRanged)_workParameter ?? new NumericParameterRanged();
            WriteCommonValues(wp);
            // The view model holds decimals, and the model stores doubles.
            wp.DefaultValue = (double)NumericParamTempValues.DefaultValue;
            wp.MinValue = (double)NumericParamTempValues.MinValue;
            wp.MaxValue = (double)NumericParamTempValues.MaxValue;
            wp.StepSize = (double)NumericParamTempValues.StepSize;
            wp.Unit = NumericParamTempValues.Unit;
            _continueWithNoUnitSet = false;
            return wp;
        }

        private bool ValidateEnumParameter()
        {
            // The enumerated writer takes Values[0] as a fallback default, so at least one value
            // is required here.
            if (NumericEnumParamTempValues.Values.Count == 0)
            {
                Messenger.Default.Send(new NotificationMessage("WorkParamConfigToolWPF.ProvideSomeValue"), "show_warning_message_box");
                return false;
            }

            return true;
        }

        private AParameter WriteEnumParameter()
        {
            NumericParameterEnumerative wp = (NumericParameterEnumerative)_workParameter ?? new NumericParameterEnumerative();
            WriteCommonValues(wp);
            // If no default was picked, the first value becomes the default. ValidateEnumParameter
            // guarantees that this entry exists.
            wp.DefaultValueObject = (NumericEnumParamTempValues.DefaultValueObject ?? NumericEnumParamTempValues.Values[0]).InnerValue;
            wp.Values = NumericEnumParamTempValues.Values.Select(x => x.InnerValue).ToList();
            // Dependent parameters are only added here, never removed. An entry already present,
            // compared with ==, is skipped, so writing twice adds nothing twice.
            foreach (DependentTextualParameter dp in NumericEnumParamTempValues.DependentParameters)
            {
                if (!wp.DependentParameters.Any(x => x == dp))
                {
                    wp.DependentParameters.Add(dp);
                }
            }

            return wp;
        }

        private bool ValidateTextualParameter()
        {
            if (TextualParamTempValues.ParameterList.Items.Count == 0)
            {
                Messenger.Default.Send(new NotificationMessage("WorkParamConfigToolWPF.ProvideSomeValue"), "show_warning_message_box");
                return false;
            }

            return true;
        }

        private TextualParameter WriteTextualParameter()
        {
            // In add mode the object held by TextualParamTempValues as Parameter is written and
            // saved. Its values are not copied over, unlike in WriteEnumParameter.
            TextualParameter wp = (TextualParameter)_workParameter ?? TextualParamTempValues.Parameter;
            WriteCommonValues(wp);
            wp.UseLastSelectedValueAsDefaultInProject = TextualParamTempValues.UseLastSelectedValueAsDefaultInProject;
            return wp;
        }

        protected override void OnAfterSave()
        {
            // The factory defers creating the edit editor to the navigator. The expanded state of
            // the value display options is passed along, and OnNavigatedTo reads such an argument
            // back.
            _navigator.TryNavigateTo(() => new EditWorkParameterViewModel(_savedParameter, _navigator, _userInteractionService, _businessObjectService, _parameterDisplayManager),
                TextualParamTempValues.IsValueDisplayOptionsExpanded);
            _savedParameter = null;
        }

        protected override void RevertChanges()
        {
        }

        /// <summary>
        /// Each affected work type first has the parameter removed. Only Add changes put it back,
        /// so both kinds of change go through the removal. All affected work types are then saved
        /// in a single call.
        /// </summary>
        private void ApplyWorkTypeSelectionChanges(IList<WorkTypeSelectionViewModel.SelectionChangeItem> workTypeSelectionChanges, AParameter parameter)
        {
            foreach (WorkTypeSelectionViewModel.SelectionChangeItem wtChange in workTypeSelectionChanges)
            {
                WorkType workType = wtChange.AffectedWorkType;

                _businessObjectService.RemoveParameterFromWorkType(workType, parameter);
                if (wtChange.Type == WorkTypeSelectionViewModel.SelectionChangeItem.ChangeType.Add)
                {
                    _businessObjectService.AddParameterToWorkType(workType, parameter);
                }
            }

            _businessObjectService.SaveWorkTypes(workTypeSelectionChanges.Select(x => x.AffectedWorkType).ToList());
        }

        /// <summary>
        /// A change to any slider property copies all five values. The numeric view model's own
        /// PropertyChanged handler also sets IsChanged.
        /// </summary>
        private void OnRangedParametersChanged()
        {
            _numericParamTempValues.DefaultValue = RangedParameterValues.DefaultValue;
            _numericParamTempValues.MinValue = RangedParameterValues.MinValue;
            _numericParamTempValues.MaxValue = RangedParameterValues.MaxValue;
            _numericParamTempValues.StepSize = RangedParameterValues.StepSize;
            _numericParamTempValues.Unit = RangedParameterValues.Unit;

            IsChanged = true;
        }

        public bool IsTextualParameter
        {
            get { return _isTextualParameter; }

            set
            {
                _isTextualParameter = value;

                // In add mode, switching to textual shows a hint asking for at least one value.
                // Editing an existing parameter shows no hint.
                if (_isTextualParameter && !IsInEditMode)
                {
                    Messenger.Default.Send(new Hint
                    {
                        Text = "WorkParamConfigToolWPF.WorkParameterEditor.AddAtLeastOneValueHintText"
                    });
                }

                RaisePropertyChanged(() => IsTextualParameter);
            }
        }

        public bool IsNumericParameter
        {
            get { return _isNumericParameter; }
            set
            {
                _isNumericParameter = value;
                // In add mode the hint depends on whether a name has been typed yet: with no name
                // it suggests adding one, otherwise it refers to editing. CommonParamTempValues is
                // checked for null before the name is read.
                if (_isNumericParameter && !IsInEditMode)
                {
                    if (CommonParamTempValues != null && string.IsNullOrEmpty(CommonParamTempValues.ShortName))
                    {
                        Messenger.Default.Send(new Hint
                        {
                            Text = "WorkParamConfigToolWPF.WorkParameterEditor.AddNewParameterHintText"
                        });
                    }
                    else
                    {
                        Messenger.Default.Send(new Hint
                        {
                            Text = "WorkParamConfigToolWPF.WorkParameterEditor.EditNewParameterHintText"
                        });
                    }
                }
                RaisePropertyChanged(() => IsNumericParameter);
            }
        }

        public bool IsNumericEnumParameter
        {
            get { return _isNumericEnumParameter; }
            set
            {
                _isNumericEnumParameter = value;

                if (_isNumericEnumParameter && !IsInEditMode)
                {
                    Messenger.Default.Send(new Hint
                    {
                        Text = "WorkParamConfigToolWPF.WorkParameterEditor.AddAtLeastOneValueHintText"
                    });
                }

                RaisePropertyChanged(() => IsNumericEnumParameter);
            }
        }

        public AParameterViewModel CommonParamTempValues
        {
            get { return _commonParamTempValues; }
            set
            {
                _commonParamTempValues = value;
                // Any property change on the common values, whatever its name, marks the editor as
                // changed.
                _commonParamTempValues.PropertyChanged += (s, e) => { IsChanged = true; };
                RaisePropertyChanged(() => CommonParamTempValues);
            }
        }

        public NumericParameterViewModel NumericParamTempValues
        {
            get { return _numericParamTempValues; }
            set
            {
                _numericParamTempValues = value;
                _numericParamTempValues.PropertyChanged += (s, e) => { IsChanged = true; };
                RaisePropertyChanged(() => NumericParamTempValues);
            }
        }

        public EditableValueSliderValues RangedParameterValues
        {
            get => _rangedParameterValues;
            set
            {
                _rangedParameterValues = value;
                // Slider edits are not flagged directly but forwarded through
                // OnRangedParametersChanged, which both copies them and sets IsChanged.
                _rangedParameterValues.PropertyChanged += (s, e) => { OnRangedParametersChanged(); };

                RaisePropertyChanged(() => RangedParameterValues);
            }
        }

        public NumericEnumParameterViewModel NumericEnumParamTempValues
        {
            get { return _numericEnumParamTempValues; }
            set
            {
                _numericEnumParamTempValues = value;
                _numericEnumParamTempValues.PropertyChanged += (s, e) =>
                {
                    // A change of the selected value alone is not treated as an edit.
                    if (e.PropertyName != "SelectedValue")
                    {
                        IsChanged = true;
                    }
                };
                RaisePropertyChanged(() => NumericEnumParamTempValues);
            }
        }

        public TextualParameterViewModel TextualParamTempValues
        {
            get { return _textualParamTempValues; }
            set
            {
                _textualParamTempValues = value;
                _textualParamTempValues.PropertyChanged += (s, e) =>
                {
                    // Expanding or collapsing the value display options does not count as an edit.
                    // That state is instead carried over to the next editor by OnAfterSave and
                    // OnNavigatedTo.
                    if (e.PropertyName != "IsValueDisplayOptionsExpanded")
                    {
                        IsChanged = true;
                    }
                };
                RaisePropertyChanged(() => TextualParamTempValues);
            }
        }

        public DependentTextualParameter SelectedDependentTextualParameter
        {
            get => _selectedDependentTextualParameter;
            set
            {
                _selectedDependentTextualParameter = value;
                RaisePropertyChanged(() => SelectedDependentTextualParameter);
            }
        }

        public string NewValueShortName
        {
            get => _newValueShortName;
            set
            {
                _newValueShortName = value;
                RaisePropertyChanged(() => NewValueShortName);
            }
        }

        /// <summary>
        /// These static colors are exposed for binding when dependent parameters and their values
        /// are shown.
        /// </summary>
        public static Color DepParamColor => Colors.Red;

        public static Color DepParamHiddenFromUserColor => Colors.Aquamarine;

        public static Color DepParamValueColor => Colors.Green;

        public RelayCommand SaveNewValueCommand { get; private set; }

        public RelayCommand<object> DeleteValueCommand { get; private set; }

        public RelayCommand<object> EditValueCommand { get; private set; }

        public RelayCommand<object> ChangeDefaultValueCommand { get; private set; }

        private void InitializeCommands()
        {
            // Only SaveNewValueCommand has a can-execute check; the other three commands always
            // run.
            SaveNewValueCommand = new RelayCommand(SaveNewValue, CanSaveNewValue);
            DeleteValueCommand = new RelayCommand<object>(DeleteValue);
            EditValueCommand = new RelayCommand<object>(EditValue);
            ChangeDefaultValueCommand = new RelayCommand<object>(ChangeDefaultValue);
        }

        /// <summary>
        /// Saving needs a name that is not blank, a valid textual view model when the parameter is
        /// textual, and at least one change. That change can be in the common values, in the
        /// textual values (for textual only), or recorded in IsChanged.
        /// </summary>
        protected override bool CanSave()
        {
            return base.CanSave()
                && CommonParamTempValues != null && !string.IsNullOrWhiteSpace(CommonParamTempValues.ShortName)
                && (!IsTextualParameter || TextualParamTempValues.IsValid)
                && (CommonParamTempValues.HasChanges || IsTextualParameter && TextualParamTempValues.HasChanges || IsChanged);
        }

        /// <summary>
        ///   Saves a new value in the list.
        /// </summary>
        private void SaveNewValue()
        {
            if (IsNumericEnumParameter)
            {
                NumericEnumValueEditorViewModel vm = new(NumericEnumParamTempValues.Values);
                if (_userInteractionService.ShowDialog(vm))
                {
                    NumericEnumValue numericEnumValue = vm.UpdateModel();
                    // The count is taken before the Add, so the first value ever added becomes the
                    // default automatically.
                    bool isFirstNumericValue = NumericEnumParamTempValues.Values.Count <= 0;
                    NumericEnumParamTempValues.Values.Add(numericEnumValue);
                    if (isFirstNumericValue)
                    {
                        NumericEnumParamTempValues.DefaultValueObject = numericEnumValue;
                    }

                    IsChanged = true;
                }
            }
        }

        private bool CanSaveNewValue()
        {
            // For enumerated parameters the command is always enabled. For textual ones it needs a
            // non-empty NewValueShortName, and for ranged ones it stays disabled.
            if (IsNumericEnumParameter)
            {
                return true;
            }

            return IsTextualParameter && NewValueShortName != null && NewValueShortName.Length > 0;
        }

        private void DeleteValue(object valueToDelete)
        {
            // Only enumerated parameters are handled; other kinds, or a value of another type,
            // make this do nothing.
            if (IsNumericEnumParameter && valueToDelete is NumericEnumValue)
            {
                DoubleEnumValue enumToDelete = ((NumericEnumValue)valueToDelete).InnerValue;

                // In edit mode, deletion is blocked when any work type, or any material work
                // definition, stores this value as an overridden default for this parameter. Work
                // definitions whose own work type is already listed are left out of the second
                // list.
                if (IsInEditMode)
                {
                    IList<WorkType> workTypes = Helper.DAOFactory.WorkTypeDAO.GetItems();
                    List<WorkType> workTypesWhichUseThisValue = workTypes.Where(wt =>
                            wt.NumericEnumWorkTypeParameters.Where(p => p.Parameter.ShortName == _workParameter.ShortName).Where(p =>
                                p.IsOverriddenDefaultValue() && p.Value.Equals(enumToDelete)).Any())
                        .ToList();

                    List<WorkDefinition> workDefinitionsWhichUseThisValue = workTypes.SelectMany(wt =>
                            wt.UsedMaterials.Where(wd =>
                                wd.GetNumericEnumParams(false).Where(p => p.Parameter.ShortName == _workParameter.ShortName).Where(e => !workTypesWhichUseThisValue.Contains(wd.WorkType)
                                    && e.IsOverriddenDefaultValue() && e.Value.Equals(enumToDelete)).Any()))
                        .ToList();

                    // Either list being non-empty shows one combined error and aborts before the
                    // confirmation.
                    if (workTypesWhichUseThisValue.Count > 0 || workDefinitionsWhichUseThisValue.Count > 0)
                    {
                        _userInteractionService.ShowErrorMessage(ErrorMessageHelper.GenerateValueInUseMessage(workTypesWhichUseThisValue, workDefinitionsWhichUseThisValue));
                        return;
                    }
                }

                if (_userInteractionService.ConfirmDangerousOperation())
                {
                    // If the default is being deleted and other values remain, the default moves
                    // to the next entry, or to the previous one if it was last. For example, with
                    // values [a, b, c]: deleting default b makes c the default, and deleting
                    // default c makes b the default.
                    if (NumericEnumParamTempValues.DefaultValueObject == valueToDelete && NumericEnumParamTempValues.Values.Count > 1)
                    {
                        int idInList = NumericEnumParamTempValues.Values.IndexOf((NumericEnumValue)valueToDelete);
                        bool isLastEntry = idInList == NumericEnumParamTempValues.Values.Count - 1;
                        NumericEnumParamTempValues.DefaultValueObject = NumericEnumParamTempValues.Values[isLastEntry ? idInList - 1 : idInList + 1];
                    }

                    NumericEnumParamTempValues.Values.Remove((NumericEnumValue)valueToDelete);

                    // The inner value's Delete is called during the edit, not in CommitChanges.
                    enumToDelete.Delete();
                    IsChanged = true;
                }
            }
        }

        private void ChangeDefaultValue(object defaultValue)
        {
            // The command argument is assumed to be a NumericEnumValue, and a different type
            // throws here.
            NumericEnumParamTempValues.DefaultValueObject = (NumericEnumValue)defaultValue;
        }

        private void EditValue(object parameter)
        {
            // The dialog edits the given value in place and receives the full list as well.
            NumericEnumValueEditorViewModel vm = new((NumericEnumValue)parameter, NumericEnumParamTempValues.Values);

            if (_userInteractionService.ShowDialog(vm) && vm.HasChanges)
            {
                vm.UpdateModel();
                // ResetItem at the value's index makes bound views refresh that one entry after
                // UpdateModel changes it.
                NumericEnumParamTempValues.Values.ResetItem(NumericEnumParamTempValues.Values.IndexOf(parameter as NumericEnumValue));

                RaisePropertyChanged(() => NumericEnumParamTempValues);
                IsChanged = true;
            }
        }

        /// <summary>
        /// In add mode the headline is the key string itself. In edit mode the translated edit
        /// headline is formatted with the parameter's description.
        /// </summary>
        public override string Headline =>
            !IsInEditMode
                ? "WorkParamConfigToolWPF.AddParameter.Headline"
                : string.Format(ConfigBase.Translation["WorkParamConfigToolWPF.EditParameter.Headline"], _workParameter.Description);

        private void OnPropertyChange(PropertyChangedMessageBase msg)
        {
            // Only this editor's own restorations count: other selections broadcast the same message.
            if (msg.Sender is WorkTypeSelectorItemViewModel item && msg.PropertyName == "IsSelected"
                && WorkTypeSelection.WorkTypeGroups.Any(g => g.AvailableRestorations.Contains(item)))
            {
                IsChanged = true;
            }

            // Changes to a hierarchy list node's default, or to an item node's name or hidden
            // flag, count as edits from any sender of those types, with no ownership check.
            if (msg.Sender is ParameterHierarchyListNode && msg.PropertyName == "DefaultValue")
            {
                IsChanged = true;
            }

            if (msg.Sender is IParameterHierarchyItemNode && (msg.PropertyName == "Name" || msg.PropertyName == "HiddenFromUser"))
            {
                IsChanged = true;
            }
        }

        /// <summary>
        /// Convert.ToBoolean turns a null argument into false, which collapses the value display
        /// options.
        /// </summary>
        public void OnNavigatedTo(object args)
        {
            TextualParamTempValues.IsValueDisplayOptionsExpanded = Convert.ToBoolean(args);
        }
    }
}
