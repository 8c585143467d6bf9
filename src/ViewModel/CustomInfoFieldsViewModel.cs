/*
 * Lets the user list, add, delete and edit job custom info fields. Show loads the fields from the
 * DAO into a bindable list. Adds and deletes change only that list, and checkbox edits to the
 * selected field are tracked in _changedInfoFields. CommitChanges later compares the list with
 * what is stored, by ShortName, and writes the differences. IsChanged marks unsaved work in
 * between.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DentalConfig;
using DentalDB.Base.WorkParameters.Model.Treatment;
using DentalGUIHelper;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using WorkParamConfigToolWPF.Services;
using WorkParamConfigToolWPF.Utils;

namespace WorkParamConfigToolWPF.ViewModel
{
    public class CustomInfoFieldsViewModel : MainContentViewModel, IShowableViewModel
    {
        private readonly IUserInteractionService _userInteractionService;
        /// <summary>
        /// Fields edited in place since the last commit or Show. It is created on first edit, and
        /// each field appears in it at most once.
        /// </summary>
        private List<JobCustomInfoField> _changedInfoFields;

        private string _newInfoFieldShortName;
        private BindingList<JobCustomInfoField> _customInfoFields;
        private JobCustomInfoField _selectedInfoField;

        public CustomInfoFieldsViewModel(IUserInteractionService userInteractionService)
        {
            _userInteractionService = userInteractionService;

            InitializeCommands();
        }

        /// <summary>
        /// Discards any uncommitted edits by clearing the tracking list and reloading from the DAO.
        /// </summary>
        public void Show()
        {
            IsChanged = false;
            _changedInfoFields?.Clear();
            CustomInfoFields = new BindingList<JobCustomInfoField>(Helper.DAOFactory.JobCustomInfoFieldDAO.GetItems());
            SelectedInfoField = null;
            Messenger.Default.Send(new Hint {Text = "WorkParamConfigToolWPF.CustomInfoFields.HintText"});
        }

        private void AddSelectedToChangedInfoFields()
        {
            if (_changedInfoFields == null)
            {
                _changedInfoFields = new List<JobCustomInfoField>();
            }
            if (!_changedInfoFields.Contains(SelectedInfoField))
            {
                _changedInfoFields.Add(SelectedInfoField);
            }
            IsChanged = true;
        }

        /// <summary>
        /// Reloads the stored fields and diffs them by ShortName, case-sensitively. For example,
        /// stored {A, B} with edited list {B, C} deletes A and saves C; B is saved only if it was
        /// edited. Always returns true.
        /// </summary>
        protected override bool CommitChanges()
        {
            using (new HourGlassHolder())
            {
                var daoCustInf = Helper.DAOFactory.JobCustomInfoFieldDAO;

                var daoCustomInfoFieldList = new BindingList<JobCustomInfoField>(daoCustInf.GetItems());

                // Stored fields whose ShortName is no longer in the edited list; this is how
                // deletions made in the UI reach the database.
                var infoFieldsToRemove = daoCustomInfoFieldList.Where(p => !CustomInfoFields.Any(p2 => p.ShortName.Equals(p2.ShortName))).ToList();
                var infoFieldsToAdd = CustomInfoFields.Where(p => !daoCustomInfoFieldList.Any(p2 => p.ShortName.Equals(p2.ShortName))).ToList();

                foreach (var infoField in infoFieldsToRemove)
                {
                    daoCustInf.DeleteItem(infoField);
                }
                foreach (var infoField in infoFieldsToAdd)
                {
                    daoCustInf.Save(infoField);
                }
                // Edited fields are saved after the add/remove pass, and the tracking list is
                // emptied so the next commit starts fresh.
                if (_changedInfoFields != null)
                {
                    foreach (var infoField in _changedInfoFields)
                    {
                        daoCustInf.Save(infoField);
                    }
                    _changedInfoFields.Clear();
                }
            }

            return true;
        }

        protected override void RevertChanges()
        {
            //nothing to revert, always up to date
        }

        public string NewInfoFieldShortName
        {
            get { return _newInfoFieldShortName; }
            set
            {
                _newInfoFieldShortName = value;
                RaisePropertyChanged(() => NewInfoFieldShortName);
            }
        }

        public bool CanChangeDisplayValues => SelectedInfoField != null;

        public BindingList<JobCustomInfoField> CustomInfoFields
        {
            get { return _customInfoFields; }
            set
            {
                _customInfoFields = value;
                RaisePropertyChanged(() => CustomInfoFields);
            }
        }
        public JobCustomInfoField SelectedInfoField
        {
            get { return _selectedInfoField; }
            set
            {
                _selectedInfoField = value;

                RaisePropertyChanged(() => SelectedInfoField);
                RaisePropertyChanged(() => CanChangeDisplayValues);
            }
        }

        public RelayCommand AddCustomInfoFieldCommand { get; private set; }
        public RelayCommand DeleteCustomInfoFieldCommand { get; private set; }

        /// <summary>
        /// These checkbox commands write straight into SelectedInfoField, so they need a selected
        /// field.
        /// </summary>
        public RelayCommand<bool> IsRequiredChangedCommand { get; private set; }
        public RelayCommand<bool> KeepHistoryChangedCommand { get; private set; }
        public RelayCommand<bool> UseLastEnteredAsDefaultValueChangedCommand { get; private set; }
        public RelayCommand<EventArgs> HistorySizeChangedCommand { get; private set; }

        private void InitializeCommands()
        {
            AddCustomInfoFieldCommand = new RelayCommand(AddCustomInfoField);
            DeleteCustomInfoFieldCommand = new RelayCommand(DeleteCustomInfoField);

            IsRequiredChangedCommand = new RelayCommand<bool>(IsRequiredChanged);
            KeepHistoryChangedCommand = new RelayCommand<bool>(KeepHistoryChanged);
            UseLastEnteredAsDefaultValueChangedCommand = new RelayCommand<bool>(UseLastEnteredAsDefaultValueChanged);
            HistorySizeChangedCommand = new RelayCommand<EventArgs>(HistorySizeChanged);
        }

        private void IsRequiredChanged(bool checkBoxState)
        {
            SelectedInfoField.IsRequired = checkBoxState;
            UpdateDataGrid();
        }

        private void KeepHistoryChanged(bool checkBoxState)
        {
            SelectedInfoField.KeepHistory = checkBoxState;
            UpdateDataGrid();
        }

        private void UseLastEnteredAsDefaultValueChanged(bool checkBoxState)
        {
            SelectedInfoField.UseLastEnteredAsDefaultValue = checkBoxState;
            UpdateDataGrid();
        }

        /// <summary>
        /// Unlike the checkbox handlers, this writes no value itself; it only refreshes the view
        /// and marks the selected field as changed.
        /// </summary>
        private void HistorySizeChanged(EventArgs eventArgs)
        {
            UpdateDataGrid();
        }

        private void UpdateDataGrid()
        {
            // Re-raising SelectedInfoField makes bindings re-read the edited field's values.
            RaisePropertyChanged(() => SelectedInfoField);
            AddSelectedToChangedInfoFields();
            IsChanged = true;
        }

        private void AddCustomInfoField()
        {
            // The duplicate check runs before the blank check and uses case-sensitive string
            // equality, so "Abc" and "abc" can coexist.
            if (CustomInfoFields.Any(p => p.ShortName == NewInfoFieldShortName))
            {
                Messenger.Default.Send(
                    new NotificationMessage("WorkParamConfigToolWPF.CustomInfoFieldExists"), "show_message_box");
            }
            else
            {
                if (string.IsNullOrWhiteSpace(NewInfoFieldShortName))
                {
                    NewInfoFieldShortName = null;
                    Messenger.Default.Send(
                        new NotificationMessage("WorkParamConfigToolWPF.CustomInfoFieldEmpty"), "show_message_box");
                    return;
                }

                // New fields take the history size configured in the application settings. They
                // exist only in the list until CommitChanges saves them.
                var infoField = new JobCustomInfoField
                {
                    ShortName = NewInfoFieldShortName,
                    HistorySize = DentalDB.Config.ApplicationSettings.JobCustomInfoFieldHistorySize
                };
                infoField.TranslatableDescription.Translate(DentalDB.DataAccess.Model.WorkParamsInfo.Default);

                CustomInfoFields.Add(infoField);
                SelectedInfoField = infoField;
                IsChanged = true;

                NewInfoFieldShortName = null;
            }
        }

        private void DeleteCustomInfoField()
        {
            if (_userInteractionService.ConfirmDangerousOperation())
            {
                // Removing the field from the tracking list prevents CommitChanges from saving it
                // again. Its database deletion comes from the ShortName diff.
                _changedInfoFields?.Remove(SelectedInfoField);
                CustomInfoFields.Remove(SelectedInfoField);
                IsChanged = true;
            }
        }

        /// <summary>
        /// Returns a translation key, not display text.
        /// </summary>
        public override string Headline => "WorkParamConfigToolWPF.CustomInfoFields.Title";
    }
}
