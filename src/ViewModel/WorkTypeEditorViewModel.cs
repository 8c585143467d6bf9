/*
 * Lets the user create a work type or edit an existing one. ShowAdd and ShowEdit set the mode and
 * SelectedWorkType and send a hint. OnShow then copies the work type's name and flags into this
 * view model's own fields, and every setter marks IsChanged. CommitChanges writes those fields
 * into a work type and saves it through the business object service. In add mode it writes into
 * the new object after a duplicate-name check; in edit mode it writes into a copy fetched again
 * from the database.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows;
using DentalConfig;
using DentalDB.Base.WorkParameters.DAO;
using DentalDB.Base.WorkParameters.Model;
using DentalGUIHelper;
using GalaSoft.MvvmLight.Messaging;
using WorkParamConfigToolWPF.Services;
using WorkParamConfigToolWPF.Utils;

namespace WorkParamConfigToolWPF.ViewModel
{
    public class WorkTypeEditorViewModel : CreateAndEditDataViewModel<WorkType>
    {
        private readonly BusinessObjectService _businessObjectService;
        private readonly INavigator _navigator;

        /// <summary>
        /// The work type being shown. In edit mode CommitChanges replaces it with the copy fetched
        /// again, and that copy is the object saved.
        /// </summary>
        private WorkType _selectedWorkType;
        /// <summary>
        /// Editable copies of the work type's values. They reach the model only in CommitChanges.
        /// </summary>
        private string _shortName;
        private string _workName;

        private bool _connectorPossible;
        private bool _autoConnector;
        private bool _connectorCanConnectThrough;
        private bool _separateGingivaScanPossible;
        private bool _excludeInMultiDieMode;
        private bool _requiresAdvancedModule;

        public override string Headline
        {
            get
            {
                // Add mode returns the translation key unchanged. Edit mode fills the translated
                // template with the work type's name.
                if (!this.IsInEditMode)
                {
                    return "WorkParamConfigToolWPF.AddWorkType.Headline";
                }
                else
                {
                    return string.Format(ConfigBase.Translation["WorkParamConfigToolWPF.EditWorkType.Headline"], SelectedWorkType.WorkName);
                }
            }
        }

        public WorkTypeEditorViewModel(BusinessObjectService businessObjectService, INavigator navigator)
        {
            this._businessObjectService = businessObjectService;
            this._navigator = navigator;
        }

        public override void ShowEdit(WorkType workType)
        {
            //Anzeige für das Editieren eines Arbeitstyps
            this.IsInEditMode = true;
            this.SelectedWorkType = workType;
            Messenger.Default.Send(new Hint { Text = "WorkParamConfigToolWPF.WorkParameterEditor.EditParameterHintText" });
            // OnShow comes last so it reads the work type just set.
            OnShow();
        }

        public override void ShowAdd()
        {
            //Anzeige für das Anlegen eines Arbeitstyps
            this.IsInEditMode = false;
            // A new work type starts with an empty short name. OnShow therefore puts "" into
            // ShortName, and CanSave stays false until a name is typed.
            this.SelectedWorkType = new WorkType { ShortName = "" };
            Messenger.Default.Send(new Hint { Text = "WorkParamConfigToolWPF.WorkParameterEditor.AddNewParameterHintText" });
            OnShow();
        }

        public override WorkType Model
        {
            get { return this.SelectedWorkType; }
        }

        public WorkType SelectedWorkType
        {
            get { return _selectedWorkType; }
            set
            {
                _selectedWorkType = value;
                RaisePropertyChanged(() => SelectedWorkType);
            }
        }

        public string ShortName
        {
            get { return _shortName; }
            set
            {
                _shortName = value;
                // In add mode the first non-blank name switches the hint to the edit text. The
                // empty name written by OnShow sends no hint.
                if (!this.IsInEditMode && !string.IsNullOrWhiteSpace(_shortName))
                {
                    Messenger.Default.Send(new Hint { Text = "WorkParamConfigToolWPF.WorkParameterEditor.EditParameterHintText" });
                }
                RaisePropertyChanged(() => ShortName);
                // Every editable setter marks the editor as changed, including the writes OnShow
                // makes, which is why OnShow clears the flag afterwards.
                IsChanged = true;
            }
        }

        public string WorkName
        {
            get { return _workName; }
            set
            {
                _workName = value;
                RaisePropertyChanged(() => WorkName);
                IsChanged = true;
            }
        }

        public bool ConnectorPossible
        {
            get { return _connectorPossible; }
            set
            {
                _connectorPossible = value;
                RaisePropertyChanged(() => ConnectorPossible);
                IsChanged = true;
            }
        }

        public bool AutoConnector
        {
            get { return _autoConnector; }
            set
            {
                _autoConnector = value;
                RaisePropertyChanged(() => AutoConnector);
                IsChanged = true;
            }
        }

        public bool ConnectorCanConnectThrough
        {
            get { return _connectorCanConnectThrough; }
            set
            {
                _connectorCanConnectThrough = value;
                RaisePropertyChanged(() => ConnectorCanConnectThrough);
                IsChanged = true;
            }
        }

        public bool SeparateGingivaScanPossible
        {
            get { return _separateGingivaScanPossible; }
            set
            {
                _separateGingivaScanPossible = value;
                RaisePropertyChanged(() => SeparateGingivaScanPossible);
                IsChanged = true;
            }
        }

        public bool ExcludeInMultiDieMode
        {
            get { return _excludeInMultiDieMode; }
            set
            {
                _excludeInMultiDieMode = value;
                RaisePropertyChanged(() => ExcludeInMultiDieMode);
                IsChanged = true;
            }
        }

        public bool RequiresAdvancedModule
        {
            get { return _requiresAdvancedModule; }
            set
            {
                _requiresAdvancedModule = value;
                RaisePropertyChanged(() => RequiresAdvancedModule);
                IsChanged = true;
            }
        }

        protected override bool CanSave()
        {
            // Saving needs a non-empty short name on top of what the base class checks.
            return base.CanSave() &&
                ShortName.Length > 0;
        }

        private void OnShow()
        {
            // Each of these setters sets IsChanged, so the flag is reset only after the last one.
            // Without that reset, merely opening the editor would count as an unsaved change.
            this.SetupConnectorPropertiesAndAdvancedOptions();
            this.ShortName = this.SelectedWorkType == null ? "" : SelectedWorkType.ShortName;
            this.WorkName = this.SelectedWorkType == null ? "" : SelectedWorkType.WorkName;
            this.IsChanged = false;
        }

        private void SetupConnectorPropertiesAndAdvancedOptions()
        {
            if (this.SelectedWorkType != null)
            {
                this.ConnectorPossible = this.SelectedWorkType.ConnectorPossible;
                this.AutoConnector = this.SelectedWorkType.AutoConnector;
                this.ConnectorCanConnectThrough = this.SelectedWorkType.ConnectorCanConnectThrough;
                this.SeparateGingivaScanPossible = this.SelectedWorkType.SeparateGingivaScanPossible;
                this.ExcludeInMultiDieMode = this.SelectedWorkType.ExcludeInMultiDieMode;
                this.RequiresAdvancedModule = this.SelectedWorkType.RequiresAdvancedModule;
            }
            else
            {
                this.ConnectorPossible = false;
                this.AutoConnector = false;
                this.ConnectorCanConnectThrough = false;
                this.SeparateGingivaScanPossible = false;
                this.ExcludeInMultiDieMode = false;
                this.RequiresAdvancedModule = false;
            }
        }

        protected override bool CommitChanges()
        {
            // The whole save runs inside the HourGlassHolder's using scope, which is disposed on
            // leaving it, the early return for a duplicate name included.
            using (new HourGlassHolder())
            {
                // Without a work type or a non-empty name nothing is written and true is returned.
                // Only a duplicate name returns false.
                if (SelectedWorkType != null && ShortName != null && ShortName.Length > 0)
                {
                    // The duplicate check compares with ==, which is case-sensitive: with "Crown"
                    // stored, "crown" passes. Only add mode copies the typed short name into the
                    // model. In edit mode the refetched copy keeps its stored name.
                    if (!this.IsInEditMode)
                    {
                        // Eine Restauration mit diesem Namen existiert schon.
                        if (Helper.DAOFactory.WorkTypeDAO.GetItems().ToList().Any(wt => wt.ShortName == ShortName))
                        {
                            // The warning goes out with the "show_warning_message_box" token, so
                            // only recipients registered for that token get it. Nothing is saved.
                            Messenger.Default.Send(new NotificationMessage("WorkParamConfigToolWPF.WorkTypeExists"), "show_warning_message_box");
                            return false;
                        }

                        //gui -> memory
                        SelectedWorkType.ShortName = ShortName;
                    }
                    else
                    {
                        // The sidebar's copy dates from the configuration's load: the work type is
                        // fetched again, so its materials and parameters as saved since stay.
                        SelectedWorkType = Helper.DAOFactory.WorkTypeDAO.GetItem(SelectedWorkType.ShortName);
                    }

                    // From here both modes write the same fields. SaveWorkType gets true as its
                    // second argument only in add mode.
                    SelectedWorkType.WorkName = WorkName;
                    SelectedWorkType.ConnectorPossible = ConnectorPossible;
                    SelectedWorkType.AutoConnector = AutoConnector;
                    SelectedWorkType.ConnectorCanConnectThrough = ConnectorCanConnectThrough;
                    SelectedWorkType.SeparateGingivaScanPossible = SeparateGingivaScanPossible;
                    SelectedWorkType.ExcludeInMultiDieMode = ExcludeInMultiDieMode;
                    SelectedWorkType.RequiresAdvancedModule = this.RequiresAdvancedModule;

                    //memory -> database
                    _businessObjectService.SaveWorkType(SelectedWorkType, !this.IsInEditMode);
                }
            }

            return true;
        }

        /// <summary>
        /// The model is written only inside CommitChanges, so there is no model state to restore
        /// here.
        /// </summary>
        protected override void RevertChanges()
        {
        }
    }
}
