/*
 * Lets the user edit the list of material properties as an in-memory BindingList and writes that
 * list to the database only on commit. Show reloads the list from the DAO and clears the changed
 * flag, while adding and deleting only change the list and set IsChanged. Deletion is two-step:
 * DeleteProperty asks for confirmation under a token, and the confirmation message arriving on the
 * Messenger runs OnDeletePropertyConfirmed. CommitChanges then reconciles the database with the
 * list by ShortName and broadcasts a MaterialPropertyChangedMessage for each removed, changed or
 * added property.
 */
using System;
using System.Collections.Generic;
using WorkParamConfigToolWPF.Services;
using WorkParamConfigToolWPF.Utils;
using WorkParamConfigToolWPF.ViewModel;
using DentalGUIHelper;
using DentalDB.Base.WorkParameters.Model.Materials;
using System.ComponentModel;
using GalaSoft.MvvmLight;
using DentalDB.Base.WorkParameters.DAO;
using DentalDB.DentalObjects.Model.Treatment.Parameters;
using GalaSoft.MvvmLight.CommandWpf;
using System.Linq;
using GalaSoft.MvvmLight.Messaging;
using DentalDB.DataAccess.Model;
using DentalConfig;

namespace WorkParamConfigToolWPF.ViewModel
{
    public class MaterialPropertiesViewModel : MainContentViewModel, IShowableViewModel
    {
        private readonly INavigator _navigator;

        /// <summary>
        /// Every instance registers under this same constant token, so confirmations are told apart
        /// by the message Target (see OnDeletePropertyConfirmed).
        /// </summary>
        private const string DELETE_PROPERTY_CONFIRMED_TOKEN = "delete_material_property_confirmed";

        public MaterialPropertiesViewModel(INavigator navigator)
        {
            _navigator = navigator;

            Messenger.Default.Register<NotificationMessage>(this, DELETE_PROPERTY_CONFIRMED_TOKEN, msg => OnDeletePropertyConfirmed(msg));

            InitializeCommands();

            // Builds a list of anonymous {Value, Description} items, one per enum member, looking
            // each caption up by a key made from the member name, e.g. ColorSplitVertical gives
            // the key WorkParamConfigToolWPF.ParameterDisplayMode.ColorSplitVertical.
            ParameterDisplayModes = Enum.GetValues( typeof(ParameterDisplayMode) ).Cast<ParameterDisplayMode>()
                                        .Select( x => new { Value = x, Description = ConfigBase.Translation[ string.Format( "WorkParamConfigToolWPF.ParameterDisplayMode.{0}", x ) ] } )
                                        .Cast<object>().ToList();
        }

        public void Show()
        {
            IsChanged = false;
            Properties = new BindingList<MaterialProperty>( Helper.DAOFactory.MaterialPropertyDAO.GetItems() );
            SelectedProperty = null;
        }

        protected override bool CommitChanges()
        {
            using ( new HourGlassHolder() )
            {
                IMaterialPropertyDAO dao = Helper.DAOFactory.MaterialPropertyDAO;

                var existingProperties = dao.GetItems();

                // Stored properties whose ShortName is absent from the list are deleted first and
                // announced as Removed.
                foreach ( MaterialProperty property in existingProperties.Where( x => ! Properties.Any( y => x.ShortName == y.ShortName ) ) )
                {
                    dao.DeleteItem( property );

                    // отправляем сообщение
                    Messenger.Default.Send( new MaterialPropertyChangedMessage( property, MaterialPropertyChangedMessage.PropertyChangeKind.Removed ) );
                }

                foreach ( MaterialProperty property in Properties )
                {
                    dao.Save( property );

                    // отправляем сообщение
                    MaterialPropertyChangedMessage.PropertyChangeKind change = existingProperties.Any( x => x.ShortName == property.ShortName )
                                                                                       ? MaterialPropertyChangedMessage.PropertyChangeKind.Changed
                                                                                       : MaterialPropertyChangedMessage.PropertyChangeKind.Added;

                    Messenger.Default.Send( new MaterialPropertyChangedMessage( property, change ) );
                }
            }

            return true;
        }

        protected override void RevertChanges()
        {
        }

        public void SetIsChanged(bool isChanged)
        {
            IsChanged = isChanged;
        }

        private void OnDeletePropertyConfirmed(NotificationMessage notificationMessage)
        {
            // Ignores confirmations aimed at another recipient, or arriving when nothing is
            // selected or no DAO factory is available.
            if ( this != notificationMessage.Target || SelectedProperty == null || Helper.DAOFactory == null )
                return;

            // The DAO decides whether removal is allowed and supplies the warning text otherwise;
            // removal here only drops the item from the list, and the database delete waits for
            // CommitChanges.
            if ( Helper.DAOFactory.MaterialPropertyDAO.CanRemove( SelectedProperty, out string warningMessage ) )
            {
                Properties.Remove( SelectedProperty );
                IsChanged = true;
            }
            else
            {
                Messenger.Default.Send( new NotificationMessage( warningMessage ), "show_warning_message_box" );
            }
        }

        string _newPropertyShortName;

        public string NewPropertyShortName
        {
            get { return _newPropertyShortName; }
            set
            {
                _newPropertyShortName = value;
                RaisePropertyChanged( () => NewPropertyShortName );
            }
        }
        ParameterDisplayMode _newPropertyDisplayMode;
        public ParameterDisplayMode NewPropertyDisplayMode
        {
            get { return _newPropertyDisplayMode ; }
            set
            {
                Set( () => NewPropertyDisplayMode, ref _newPropertyDisplayMode, value );
            }
        }


        public ICollection< object > ParameterDisplayModes { get; private set; }


        BindingList< MaterialProperty > _properties;

        public BindingList< MaterialProperty > Properties
        {
            get { return _properties ; }
            set
            {
                _properties = value;
                RaisePropertyChanged( () => Properties );
            }
        }

        MaterialProperty _selectedProperty;
        public MaterialProperty SelectedProperty
        {
            get { return _selectedProperty; }
            set
            {
                _selectedProperty = value;
                RaisePropertyChanged( () => SelectedProperty );

                // Changing the selection clears the new-property inputs, which also disables
                // AddPropertyCommand via CanAddProperty; the display mode goes back to the enum
                // member with value 0.
                NewPropertyShortName = null;
                NewPropertyDisplayMode = 0;
            }
        }

        public RelayCommand AddPropertyCommand { get; private set; }
        public RelayCommand DeletePropertyCommand { get; private set; }
        public RelayCommand BackToPreviousPageCommand { get; private set; }

        private void InitializeCommands()
        {
            AddPropertyCommand = new RelayCommand(AddProperty, CanAddProperty);
            DeletePropertyCommand = new RelayCommand(DeleteProperty, CanDelete);
            BackToPreviousPageCommand = new RelayCommand( () => _navigator.TryNavigateToPreviousPage() );
        }

        private void AddProperty()
        {
            // Names are compared exactly, so the check is case-sensitive; a duplicate only shows a
            // warning and leaves the inputs as they are.
            if ( Properties.Any( p => p.ShortName == NewPropertyShortName ) )
            {
                string warningMessage = "Material property with this name already exists";
                Messenger.Default.Send( new NotificationMessage( warningMessage ), "show_warning_message_box" );
                return;
            }

            MaterialProperty property = new MaterialProperty
            {
                ShortName = NewPropertyShortName,
                ParameterDisplayMode = NewPropertyDisplayMode
            };
            property.TranslatableDescription.Translate(WorkParamsInfo.Default);

            Properties.Add( property );
            // Selecting the new item also clears the input fields through the SelectedProperty
            // setter.
            SelectedProperty = property;
            IsChanged = true;
        }

        private bool CanAddProperty()
        {
            return NewPropertyShortName != null && NewPropertyShortName.Length > 0;
        }

        private void DeleteProperty()
        {
            if ( SelectedProperty == null || Helper.DAOFactory == null )
                return;

            // The actual removal runs later in OnDeletePropertyConfirmed, when a confirmation
            // message is sent under DELETE_PROPERTY_CONFIRMED_TOKEN.
            ViewHelper.ConfirmDangerousOperation( this, DELETE_PROPERTY_CONFIRMED_TOKEN );
        }

        private bool CanDelete()
        {
            // Always enabled; DeleteProperty itself returns early when nothing is selected.
            return true;
        }

        public override string Headline { get { return "WorkParamConfigToolWPF.MaterialProperties.Title"; } }
    }
}
