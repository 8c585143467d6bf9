/*
 * Edits the treatment parameters stored through the DAO, along with each parameter's list of
 * values and its two default values, one for a single jaw and one for both jaws. ParameterList
 * holds the loaded parameters. Selecting a parameter fills ParameterValuesList and the two default
 * selectors from it. Edits to values and defaults go into the selected parameter and add it to
 * _changedParameters. Deletions first ask for confirmation, which arrives back through the
 * messenger. CommitChanges compares ParameterList with the database by ShortName, then deletes,
 * adds and saves the changed parameters in that order.
 */
using DentalDB.Base.WorkParameters.DAO;
using DentalDB.Base.WorkParameters.Model.Treatment;
using DentalGUIHelper;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using System.ComponentModel;
using System.Linq;
using WorkParamConfigToolWPF.Utils;

namespace WorkParamConfigToolWPF.ViewModel
{
    public class TreatmentParameterEditorViewModel : MainContentViewModel, IShowableViewModel
    {
        /// <summary>
        /// Each token routes one kind of confirmation reply to its own handler, so confirming a
        /// value deletion can never remove a whole parameter.
        /// </summary>
        private const string DELETE_PARAMETER_CONFIRMED_TOKEN = "delete_treatment_parameter_confirmed";
        private const string DELETE_PARAMETER_VALUE_CONFIRMED_TOKEN = "delete_treatment_parameter_value_confirmed";

        public TreatmentParameterEditorViewModel()
        {
            // The list is loaded before the handlers and commands exist, so a freshly built editor
            // already shows the stored parameters.
            InitParameterList();

            // Only NotificationMessages sent with the matching token reach these handlers; each
            // handler also checks that the message targets this instance.
            Messenger.Default.Register<NotificationMessage>(this, DELETE_PARAMETER_CONFIRMED_TOKEN, (msg) => OnDeleteParameterConfirmed(msg));
            Messenger.Default.Register<NotificationMessage>(this, DELETE_PARAMETER_VALUE_CONFIRMED_TOKEN, (msg) => OnDeleteParameterValueConfirmed(msg));

            InitializeCommands();
        }

        public void Show()
        {
            // Clearing the selection first runs UpdateDefaultCandidates, which empties the value
            // list and defaults before the parameter list is reloaded.
            SelectedParameter = null;
            _changedParameters?.Clear();
            // Reloading from the DAO discards every uncommitted edit, which is why IsChanged is
            // reset right after.
            InitParameterList();
            IsChanged = false;
            _isUpdatingDefaultValues = false;
            Messenger.Default.Send(
                new Hint(){Text = "WorkParamConfigToolWPF.TreatmentParameterEditor.SelectTreatmentParameterHintText"});
        }

        private void OnDeleteParameterConfirmed(NotificationMessage notificationMessage)
        {
            // Other editors may use the same confirmation token, so replies aimed at a different
            // target are ignored.
            if (this != notificationMessage.Target || ParameterList == null || SelectedParameter == null)
            {
                return;
            }

            // Dropping the parameter from the changed list keeps CommitChanges from saving it
            // again after deleting it.
            _changedParameters?.Remove(SelectedParameter);
            ParameterList.Remove(SelectedParameter);
            SelectedParameter = null;
            IsChanged = true;
        }

        private void OnDeleteParameterValueConfirmed(NotificationMessage notificationMessage)
        {
            if (this != notificationMessage.Target || SelectedParameterValue == null || ParameterValuesList == null)
            {
                return;
            }

            // Both defaults are cleared before removal while the update flag is off, so the
            // setters also write null into the parameter; otherwise it would keep a default that
            // is no longer in its value list.
            if (SelectedDefaultForSingleJaw == SelectedParameterValue)
            {
                SelectedDefaultForSingleJaw = null;
            }

            if (SelectedDefaultForBothJaws == SelectedParameterValue)
            {
                SelectedDefaultForBothJaws = null;
            }

            // ParameterValuesList wraps the parameter's own ParameterValueList, so this removal
            // changes the parameter itself.
            ParameterValuesList.Remove(SelectedParameterValue);
            SelectedParameterValue = null;
            AddSelectedToChangedParameters();
            // Rebuilds the value list and reloads both defaults from the parameter after the
            // removal.
            UpdateDefaultCandidates();
        }

        private void InitParameterList()
        {
            // The BindingList wraps the list returned by the DAO, so adding and removing here
            // changes that list.
            ParameterList = new BindingList<TextualTreatmentParameter>(Helper.DAOFactory.TreatmentParameterDAO.GetItems());
        }

        private void UpdateDefaultCandidates()
        {
            // While this flag is set, the default setters only update the view and do not write
            // back into the parameter or mark it changed. Loading a selection therefore never
            // counts as an edit.
            _isUpdatingDefaultValues = true;

            if (SelectedParameter == null)
            {
                ParameterValuesList = null;
                _isUpdatingDefaultValues = false;
                return;
            }

            // A new wrapper over the same underlying list, so later Add and Remove calls reach
            // SelectedParameter.ParameterValueList.
            ParameterValuesList = new BindingList<TextualTreatmentParameterValue>(SelectedParameter.ParameterValueList);
            SelectedDefaultForSingleJaw = SelectedParameter.DefaultValue;
            SelectedDefaultForBothJaws = SelectedParameter.DefaultValueOnBothJaws;

            _isUpdatingDefaultValues = false;
        }

        /// <summary>
        /// Works on a fresh database read rather than on what Show loaded, and matches parameters
        /// only by ShortName. Example: the database holds A and B, and the editor holds B and C. A
        /// is deleted, C is saved as new, and then every parameter in _changedParameters is saved.
        /// The method returns true in all cases.
        /// </summary>
        protected override bool CommitChanges()
        {
            using (new HourGlassHolder())
            {
                var parameterDAO = Helper.DAOFactory.TreatmentParameterDAO;

                // Get all parameters stored in DB
                var daoParameterList = new BindingList<TextualTreatmentParameter>(parameterDAO.GetItems());

                // get all parameters that have been deleted
                var deletedParameterList =
                    daoParameterList.Where(p => !ParameterList.Any(p2 => p.ShortName.Equals(p2.ShortName))).ToList();

                // get all new parameters that must be added
                var addedParameterList =
                    ParameterList.Where(p => !daoParameterList.Any(p2 => p.ShortName.Equals(p2.ShortName))).ToList();

                foreach (var param in deletedParameterList)
                {
                    parameterDAO.DeleteItem(param);
                }

                foreach (var param in addedParameterList)
                {
                    parameterDAO.Save(param);
                }

                // Changed parameters are saved after the diff. This covers edits to parameters
                // that already exist, which the name comparison alone would miss.
                if (_changedParameters != null)
                {
                    foreach (var param in _changedParameters)
                    {
                        parameterDAO.Save(param);
                    }

                    _changedParameters.Clear();
                }
            }

            return true;
        }

        protected override void RevertChanges()
        {
        }

        public BindingList<TextualTreatmentParameter> ParameterList
        {
            get => _parameterList;
            set
            {
                _parameterList = value;
                RaisePropertyChanged(() => ParameterList);
            }
        }

        /// <summary>
        /// Changing the selection clears both new-name inputs. It then reloads the value list and
        /// defaults under the update flag, and sends the hint that matches whether a parameter is
        /// now selected.
        /// </summary>
        public TextualTreatmentParameter SelectedParameter
        {
            get => _selectedParameter;
            set
            {
                _selectedParameter = value;
                RaisePropertyChanged(() => SelectedParameter);

                NewParameterShortName = null;
                NewParameterValueShortName = null;

                UpdateDefaultCandidates();
                Messenger.Default.Send(new Hint()
                    {Text = SelectedParameter != null
                            ? "WorkParamConfigToolWPF.TreatmentParameterEditor.EditTreatmentParameterHintText"
                            : "WorkParamConfigToolWPF.TreatmentParameterEditor.SelectTreatmentParameterHintText"});
            }
        }

        public string NewParameterShortName
        {
            get => _newParameterShortName;
            set
            {
                _newParameterShortName = value;
                RaisePropertyChanged(() => NewParameterShortName);
            }
        }

        public string NewParameterValueShortName
        {
            get => _newParameterValueShortName;
            set
            {
                _newParameterValueShortName = value;
                RaisePropertyChanged(() => NewParameterValueShortName);
            }
        }

        public BindingList<TextualTreatmentParameterValue> ParameterValuesList
        {
            get => _parameterValuesList;
            set
            {
                _parameterValuesList = value;
                RaisePropertyChanged(() => ParameterValuesList);
            }
        }

        public TextualTreatmentParameterValue SelectedParameterValue
        {
            get => _selectedParameterValue;
            set
            {
                _selectedParameterValue = value;
                RaisePropertyChanged(() => SelectedParameterValue);

                NewParameterValueShortName = null;
            }
        }

        /// <summary>
        /// The getter is derived from SelectedDefaultForSingleJaw. Setting true clears the default
        /// and marks the parameter changed. Setting false changes nothing and only raises the
        /// notifications.
        /// </summary>
        public bool DefaultForSingleJawIsNull
        {
            get => SelectedDefaultForSingleJaw == null;
            set
            {
                if (value)
                {
                    // Writes the backing field to avoid the setter's write-back, and clears
                    // SelectedParameter.DefaultValue, which is what gets saved.
                    _selectedDefaultForSingleJaw = null;
                    SelectedParameter.DefaultValue = null;
                    AddSelectedToChangedParameters();
                }

                RaisePropertyChanged(() => SelectedDefaultForSingleJaw);
                RaisePropertyChanged(() => DefaultForSingleJawIsNull);
            }
        }

        public TextualTreatmentParameterValue SelectedDefaultForSingleJaw
        {
            get => _selectedDefaultForSingleJaw;
            set
            {
                _selectedDefaultForSingleJaw = value;

                // Writes through to the parameter only for user edits; during
                // UpdateDefaultCandidates or SingleJawCheckedChanged the flag blocks this branch.
                if (SelectedParameter != null && !_isUpdatingDefaultValues)
                {
                    SelectedParameter.DefaultValue = _selectedDefaultForSingleJaw;
                    // Example: choosing value V sets DefaultValue to V, and passing false here
                    // only refreshes. Choosing null passes true, which clears the default again
                    // and records the change.
                    DefaultForSingleJawIsNull = (_selectedDefaultForSingleJaw == null);
                    AddSelectedToChangedParameters();
                }

                RaisePropertyChanged(() => SelectedDefaultForSingleJaw);
                RaisePropertyChanged(() => DefaultForSingleJawIsNull);
            }
        }

        /// <summary>
        /// Mirrors DefaultForSingleJawIsNull for the both-jaws default.
        /// </summary>
        public bool DefaultForBothJawsIsNull
        {
            get => SelectedDefaultForBothJaws == null;
            set
            {
                if (value)
                {
                    // Same as the single-jaw case, for SelectedParameter.DefaultValueOnBothJaws.
                    _selectedDefaultForBothJaws = null;
                    SelectedParameter.DefaultValueOnBothJaws = null;
                    AddSelectedToChangedParameters();
                }

                RaisePropertyChanged(() => SelectedDefaultForBothJaws);
                RaisePropertyChanged(() => DefaultForBothJawsIsNull);
            }
        }

        public TextualTreatmentParameterValue SelectedDefaultForBothJaws
        {
            get => _selectedDefaultForBothJaws;
            set
            {
                _selectedDefaultForBothJaws = value;

                // Same write-through rule as the single-jaw setter, applied to
                // DefaultValueOnBothJaws.
                if (SelectedParameter != null && !_isUpdatingDefaultValues)
                {
                    SelectedParameter.DefaultValueOnBothJaws = _selectedDefaultForBothJaws;
                    DefaultForBothJawsIsNull = (_selectedDefaultForBothJaws == null);
                    AddSelectedToChangedParameters();
                }

                RaisePropertyChanged(() => SelectedDefaultForBothJaws);
                RaisePropertyChanged(() => DefaultForBothJawsIsNull);
            }
        }

        public RelayCommand SaveNewParameterCommand { get; private set; }
        public RelayCommand SaveNewParameterValueCommand { get; private set; }
        public RelayCommand DeleteParameterCommand { get; private set; }
        public RelayCommand DeleteParameterValueCommand { get; private set; }
        public RelayCommand<object> DisableOnSingleJawCheckedChangedCommand { get; private set; }
        public RelayCommand<TextualTreatmentParameterValue> ChangeSingleJawDefaultCommand { get; private set; }
        public RelayCommand<TextualTreatmentParameterValue> ChangeBothJawDefaultCommand { get; private set; }

        /// <summary>
        /// CanDelete always returns true, so both delete commands stay enabled. The nulls are
        /// checked in the delete methods and again in the confirmation handlers.
        /// </summary>
        private void InitializeCommands()
        {
            SaveNewParameterCommand = new RelayCommand(SaveNewParameter, CanSaveNewParameter);
            SaveNewParameterValueCommand = new RelayCommand(SaveNewParameterValue, CanSaveNewParameterValue);
            DeleteParameterCommand = new RelayCommand(DeleteParameter, CanDelete);
            DeleteParameterValueCommand = new RelayCommand(DeleteParameterValue, CanDelete);
            DisableOnSingleJawCheckedChangedCommand = new RelayCommand<object>(SingleJawCheckedChanged);
            ChangeSingleJawDefaultCommand = new RelayCommand<TextualTreatmentParameterValue>(ChangeSingleJawDefault);
            ChangeBothJawDefaultCommand = new RelayCommand<TextualTreatmentParameterValue>(ChangeBothJawDefault);
        }

        private void SaveNewParameter()
        {
            // The duplicate check uses string.Equals, which is ordinal and case-sensitive, so
            // "abc" and "ABC" count as different names.
            if (ParameterList.Any(currParam => currParam.ShortName.Equals(NewParameterShortName)))
            {
                Messenger.Default.Send<NotificationMessage>(new NotificationMessage("WorkParamConfigToolWPF.TextualParameterExists"), "show_warning_message_box");
                return;
            }

            var newParameter = new TextualTreatmentParameter
            {
                ShortName = NewParameterShortName,
                ParameterValueList = new System.Collections.Generic.List<TextualTreatmentParameterValue>()
            };

            newParameter.TranslatableDescription.Translate(DentalDB.DataAccess.Model.WorkParamsInfo.Default);
            newParameter.TranslatableToolTip.Translate(DentalDB.DataAccess.Model.WorkParamsInfo.Default);

            // The new parameter is not added to _changedParameters. CommitChanges finds it as new
            // because its ShortName is missing from the database.
            ParameterList.Add(newParameter);
            // Selecting the new parameter already sets NewParameterShortName to null through the
            // setter; the next line then sets it to an empty string.
            SelectedParameter = newParameter;
            NewParameterShortName = "";
            IsChanged = true;

            Messenger.Default.Send(new NavigationHelper());
        }

        private bool CanSaveNewParameter()
        {
            return NewParameterShortName != null && NewParameterShortName.Length > 0;
        }

        private void SaveNewParameterValue()
        {
            // Duplicates are checked only within the selected parameter's values, so two
            // parameters may each have a value with the same ShortName.
            if (ParameterValuesList.Any(currParamValue => currParamValue.ShortName.Equals(NewParameterValueShortName)))
            {
                Messenger.Default.Send<NotificationMessage>(new NotificationMessage("WorkParamConfigToolWPF.TextualParameterExists"), "show_warning_message_box");
                return;
            }

            var newParamValue = new TextualTreatmentParameterValue
            {
                ShortName = NewParameterValueShortName,
                Parameter = SelectedParameter
            };

            newParamValue.TranslatableDescription.Translate(DentalDB.DataAccess.Model.WorkParamsInfo.Default);

            ParameterValuesList.Add(newParamValue);
            // The SelectedParameterValue setter clears the input name, so no separate reset is
            // needed here.
            SelectedParameterValue = newParamValue;
            // A new value changes only its parent parameter, which must be saved on commit.
            AddSelectedToChangedParameters();
            UpdateDefaultCandidates();
        }

        /// <summary>
        /// Lazily creates the changed list and marks the selected parameter for saving. It relies
        /// on SelectedParameter being set by the caller.
        /// </summary>
        private void AddSelectedToChangedParameters()
        {
            if (_changedParameters == null)
            {
                _changedParameters = new System.Collections.Generic.List<TextualTreatmentParameter>();
            }

            // The Contains check keeps each parameter in the list once, however many edits it
            // gets.
            if (!_changedParameters.Contains(SelectedParameter))
            {
                _changedParameters.Add(SelectedParameter);
            }

            IsChanged = true;
        }

        private bool CanSaveNewParameterValue()
        {
            return NewParameterValueShortName != null && NewParameterValueShortName.Length > 0 &&
                   ParameterValuesList != null && SelectedParameter != null;
        }

        private void DeleteParameter()
        {
            if (ParameterList == null || SelectedParameter == null)
            {
                return;
            }

            ViewHelper.ConfirmDangerousOperation(this, DELETE_PARAMETER_CONFIRMED_TOKEN);
        }

        private void DeleteParameterValue()
        {
            if (SelectedParameterValue == null || ParameterValuesList == null)
            {
                return;
            }

            ViewHelper.ConfirmDangerousOperation(this, DELETE_PARAMETER_VALUE_CONFIRMED_TOKEN);
        }

        private bool CanDelete()
        {
            return true;
        }

        private void SingleJawCheckedChanged(object checkedValue)
        {
            // The argument arrives as object, and anything that is not a
            // TextualTreatmentParameterValue becomes null and skips the default check.
            var currentValue = checkedValue as TextualTreatmentParameterValue;

            // A value marked as disabled on a single jaw cannot stay the single-jaw default, so
            // the default is cleared when it points to that value.
            if (currentValue != null && currentValue.DisabledOnSingleJaw && SelectedParameter.DefaultValue == currentValue)
            {
                SelectedParameter.DefaultValue = null;
            }

            // Syncs the selector to the parameter's current default without writing back, since
            // the parameter was already updated directly.
            _isUpdatingDefaultValues = true;

            SelectedDefaultForSingleJaw = SelectedParameter.DefaultValue;

            _isUpdatingDefaultValues = false;

            // Runs in every case, so toggling the check box always marks the selected parameter
            // for saving.
            AddSelectedToChangedParameters();
        }

        private void ChangeSingleJawDefault(TextualTreatmentParameterValue treatParam)
        {
            // Null is ignored, so these commands only switch defaults; clearing a default goes
            // through the IsNull properties.
            if (treatParam != null)
            {
                SelectedDefaultForSingleJaw = treatParam;
            }
        }

        private void ChangeBothJawDefault(TextualTreatmentParameterValue treatParam)
        {
            if (treatParam != null)
            {
                SelectedDefaultForBothJaws = treatParam;
            }
        }

        public override string Headline => "WorkParamConfigToolWPF.TreatmentParameters.Title";

        /// <summary>
        /// Stays null until the first edit, then holds each parameter that CommitChanges must save;
        /// Show and CommitChanges clear it.
        /// </summary>
        private System.Collections.Generic.List<TextualTreatmentParameter> _changedParameters;
        /// <summary>
        /// True only while UpdateDefaultCandidates or SingleJawCheckedChanged is loading the
        /// default selectors.
        /// </summary>
        private bool _isUpdatingDefaultValues = false;
        private BindingList<TextualTreatmentParameter> _parameterList;
        private TextualTreatmentParameter _selectedParameter;
        private string _newParameterShortName;
        private string _newParameterValueShortName;
        private BindingList<TextualTreatmentParameterValue> _parameterValuesList;
        private TextualTreatmentParameterValue _selectedParameterValue;
        private TextualTreatmentParameterValue _selectedDefaultForSingleJaw;
        private TextualTreatmentParameterValue _selectedDefaultForBothJaws;
    }
}
