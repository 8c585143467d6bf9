/*
 * Edits one Material in memory and writes it back only when changes are committed. The constructor
 * fills the backing fields and several working structures from the Material and the DAOs: an image
 * list, a work type selection, a per-property working copy of parameter values and categories, the
 * compatible-material links, and the split of properties into enabled and disabled. User edits
 * change only these copies and set IsChanged. CommitChanges validates them, copies them onto the
 * Material, syncs its parameters, updates the affected work types and saves through
 * BusinessObjectService. Messenger registrations keep the images, the work type header and
 * property display modes current while the editor is open.
 */
using DentalConfig;
using DentalDB.Base.WorkParameters.Model;
using DentalDB.Base.WorkParameters.Model.Materials;
using DentalDB.Base.WorkParameters.Model.Treatment.Parameters;
using WorkParamConfigToolWPF.Services;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using WorkParamConfigToolWPF.Utils;
using WorkParamConfigToolWPF.Views;
using System.Windows;

namespace WorkParamConfigToolWPF.ViewModel
{
    /// <summary>
    /// Also serves as the IDataErrorInfo source for the view; the indexer validates only
    /// MaterialInfoPageUrl.
    /// </summary>
    public abstract class MaterialEditorViewModel : MainContentViewModel, IDataErrorInfo
    {
        #region BACKING FIELDS

        private readonly INavigator _navigator;
        private readonly BusinessObjectService _businessObjectService;
        private readonly IUserInteractionService _userInteractionService;
        /// <summary>
        /// Last list of all material properties read from the DAO; it is rebuilt on each
        /// availability refresh.
        /// </summary>
        private IList<MaterialProperty> _materialPropertiesList;
        /// <summary>
        /// Starts as an empty string so MaterialShortName.Trim() in CanSave has a value before the
        /// constructor copies in the Material's short name.
        /// </summary>
        private string _materialShortName = "";
        private string _materialDisplayName;
        private string _materialInfoPageUrl;
        private bool _noBridgeConnectors;
        /// <summary>
        /// Sorted by Text in SetupMaterialImages; the dummy image is added if it is missing.
        /// </summary>
        private List<MaterialImage> _materialImages;
        private MaterialImage _selectedMaterialImage;
        private MaterialProperty _selectedEnabledMaterialProperty;
        private System.Collections.ObjectModel.ObservableCollection<MaterialProperty> _disabledMaterialProperties;
        private System.Collections.ObjectModel.ObservableCollection<MaterialProperty> _enabledMaterialProperties;
        private BindingList<MaterialCompatibleLink> _materialCompatibleLinks;
        private TextualMaterialParameterValue _selectedParameterValue;
        private Category _selectedCategory;
        private string _newCategoryShortName;
        /// <summary>
        /// All work types from the DAO; SetAllParametersToMaterialDefault later picks the relevant
        /// ones for a parameter from this list.
        /// </summary>
        private IList<WorkType> _allWorkTypes;
        private bool _isImageExpanded;
        private bool _isWorkTypesExpanded;
        private bool _isCompatibleMaterialsExpanded;
        private bool _isMaterialPropertiesExpanded;

        #endregion

        #region PUBLIC PROPERTIES

        /// <summary>
        /// The edited model; it changes only inside CommitChanges, so the properties below hold
        /// unsaved edits.
        /// </summary>
        public Material Material { get; private set; }

        /// <summary>
        /// Setting also refreshes DisplayNameHint, because the hint text includes the short name.
        /// </summary>
        public string MaterialShortName
        {
            get { return _materialShortName; }
            set
            {
                _materialShortName = value;
                RaisePropertyChanged(() => MaterialShortName);
                RaisePropertyChanged(() => DisplayNameHint);
                IsChanged = true;
            }
        }

        public string MaterialDisplayName
        {
            get { return _materialDisplayName; }
            set
            {
                _materialDisplayName = value;
                RaisePropertyChanged(() => MaterialDisplayName);
                IsChanged = true;
            }
        }

        public string MaterialInfoPageUrl
        {
            get { return _materialInfoPageUrl; }
            set
            {
                _materialInfoPageUrl = value;
                RaisePropertyChanged(() => MaterialInfoPageUrl);
                IsChanged = true;
            }
        }

        /// <summary>
        /// With an empty short name it shows the plain label. Otherwise the short name is put into
        /// the translated description, so short name "Zr" gives that description with "Zr" filled
        /// in.
        /// </summary>
        public string DisplayNameHint
        {
            get
            {
                return string.IsNullOrEmpty(MaterialShortName)
                    ? ConfigBase.Translation["WorkParamConfigToolWPF.MaterialEditor.DisplayNameLabel"]
                    : string.Format(ConfigBase.Translation["WorkParamConfigToolWPF.MaterialEditor.DisplayNameDescription"],
                    MaterialShortName);
            }
        }

        public bool NoBridgeConnectors
        {
            get { return _noBridgeConnectors; }
            set
            {
                _noBridgeConnectors = value;
                RaisePropertyChanged(() => NoBridgeConnectors);
                IsChanged = true;
            }
        }

        /// <summary>
        /// Setting does not mark the editor changed, because the list is reloaded from the DAO and
        /// is not a user edit.
        /// </summary>
        public List<MaterialImage> MaterialImages
        {
            get { return _materialImages; }
            set
            {
                _materialImages = value;
                RaisePropertyChanged(() => MaterialImages);
            }
        }

        /// <summary>
        /// Raises the header text and header image visibility too; both treat the dummy image as no
        /// selection.
        /// </summary>
        public MaterialImage SelectedMaterialImage
        {
            get { return _selectedMaterialImage; }
            set
            {
                _selectedMaterialImage = value;
                RaisePropertyChanged(() => SelectedMaterialImage);
                RaisePropertyChanged(() => SelectedImageHeader);
                RaisePropertyChanged(() => IsHeaderImageVisible);
                IsChanged = true;
            }
        }

        /// <summary>
        /// Selecting a property that is neither set on the Material nor already in the working
        /// dictionary creates a draft parameter and working copy. The draft holds one category with
        /// an empty short name, so CanAddValue becomes true at once. The draft stays in the
        /// dictionary, and SaveMaterialPropertyAvailability later adds its parameter to the
        /// Material if the property is still enabled. ParameterValues and Categories are raised
        /// because both are read through the selected property.
        /// </summary>
        public MaterialProperty SelectedEnabledMaterialProperty
        {
            get { return _selectedEnabledMaterialProperty; }
            set
            {
                _selectedEnabledMaterialProperty = value;
                // Checking the dictionary as well as the Material stops a second draft from
                // replacing unsaved values when the same property is selected again.
                if (_selectedEnabledMaterialProperty != null && !Material.IsMaterialPropertySet(_selectedEnabledMaterialProperty) &&
                    !MaterialParameterPropertiesDictionary.ContainsKey(_selectedEnabledMaterialProperty))
                {
                    var param = new MaterialParameter
                    {
                        MaterialProperty = _selectedEnabledMaterialProperty,
                        Material = Material,
                        Values = new List<TextualMaterialParameterValue>()
                    };
                    var prop = new MaterialParameterProperties
                    {
                        MaterialParameter = param,
                        MaterialProperty = _selectedEnabledMaterialProperty,
                        Values = new BindingList<TextualMaterialParameterValue>(),
                        Categories = new BindingList<Category>
                        {
                            new Category
                            {
                                ShortName = "",
                                Parameter = param
                            }
                        },
                        DefaultValue = null
                    };

                    MaterialParameterPropertiesDictionary.Add(_selectedEnabledMaterialProperty, prop);
                }
                RaisePropertyChanged(() => SelectedEnabledMaterialProperty);
                RaisePropertyChanged(() => ParameterValues);
                RaisePropertyChanged(() => Categories);
            }
        }

        /// <summary>
        /// Setting either list refreshes MaterialPropertiesHeader, which is built from both of
        /// them.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<MaterialProperty> DisabledMaterialProperties
        {
            get { return _disabledMaterialProperties; }
            set
            {
                _disabledMaterialProperties = value;
                RaisePropertyChanged(() => DisabledMaterialProperties);
                RaisePropertyChanged(() => MaterialPropertiesHeader);
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<MaterialProperty> EnabledMaterialProperties
        {
            get { return _enabledMaterialProperties; }
            set
            {
                _enabledMaterialProperties = value;
                RaisePropertyChanged(() => EnabledMaterialProperties);
                RaisePropertyChanged(() => MaterialPropertiesHeader);
            }
        }

        public WorkTypeSelectionViewModel WorkTypeSelectionViewModel { get; private set; }

        public string SelectedImageHeader
        {
            get
            {
                if (SelectedMaterialImage != null && !MaterialImage.IsDummyMaterialImage(SelectedMaterialImage.Text))
                    return SelectedMaterialImage.Text;
                return ConfigBase.Translation["WorkParamConfigToolWPF.UI.NothingSelected"];
            }
        }

        public bool IsHeaderImageVisible => SelectedMaterialImage != null && !MaterialImage.IsDummyMaterialImage(SelectedMaterialImage.Text);

        /// <summary>
        /// Summary text for the collapsed work type section. With no selection it shows the
        /// nothing-selected text, and up to four selections are joined in full. With more than
        /// four, the first three names are shown with a count of Count - 3: six selections give
        /// three names and the number 3.
        /// </summary>
        public string AvailableWorkTypesHeader
        {
            get
            {
                var workTypeSelectedItems = WorkTypeSelectionViewModel.WorkTypeGroups.SelectMany(wtg => wtg.AvailableRestorations).Where(wt => wt.IsSelected).ToList();
                if (workTypeSelectedItems.Count == 0)
                    return ConfigBase.Translation["WorkParamConfigToolWPF.UI.NothingSelected"];
                if (workTypeSelectedItems.Count > 4)
                    return string.Format(
                        ConfigBase.Translation["WorkParamConfigToolWPF.SelectedRestorations"],
                        string.Join(", ", workTypeSelectedItems.Take(3).Select(wt => wt.WorkType.GetOneLineDisplayName())),
                        workTypeSelectedItems.Count - 4 + 1);
                return string.Join(", ",
                    workTypeSelectedItems.Select(wt => wt.WorkType.GetOneLineDisplayName()));
            }
        }

        /// <summary>
        /// No enabled and no disabled properties shows the no-items text, and no enabled properties
        /// shows the nothing-selected text. Otherwise the non-null descriptions of the enabled
        /// properties are joined. If every enabled property has a null description, the result also
        /// falls back to nothing-selected.
        /// </summary>
        public string MaterialPropertiesHeader
        {
            get
            {
                if (EnabledMaterialProperties.Count == 0)
                    return DisabledMaterialProperties.Count == 0
                        ? ViewHelper.GetTranslation("WorkParamConfigToolWPF.UI.NoItemsAvailable")
                        : ViewHelper.GetTranslation("WorkParamConfigToolWPF.UI.NothingSelected");
                var mpList = EnabledMaterialProperties.Where(mp => mp.Description != null).Select(mp => mp.Description).ToList();
                return mpList.Count == 0
                    ? ViewHelper.GetTranslation("WorkParamConfigToolWPF.UI.NothingSelected")
                    : string.Join(", ", mpList);
            }
        }

        public BindingList<MaterialCompatibleLink> MaterialCompatibleLinks
        {
            get
            {
                return _materialCompatibleLinks;
            }
            set
            {
                _materialCompatibleLinks = value;
                RaisePropertyChanged(() => MaterialCompatibleLinks);
                RaisePropertyChanged(() => MaterialCompatibleLinksHeader);
            }
        }

        /// <summary>
        /// An empty link list shows the no-items text. Otherwise the descriptions of the prototypes
        /// marked compatible are joined, or the nothing-selected text appears when none is marked.
        /// </summary>
        public string MaterialCompatibleLinksHeader
        {
            get
            {
                if (MaterialCompatibleLinks.Count == 0)
                {
                    return ViewHelper.GetTranslation("WorkParamConfigToolWPF.UI.NoItemsAvailable");
                }
                var mlList = MaterialCompatibleLinks.Where(ml => ml.IsMaterialCompatible).Select(ml => ml.MaterialPrototype.Description).ToList();
                return mlList.Count == 0
                    ? ViewHelper.GetTranslation("WorkParamConfigToolWPF.UI.NothingSelected")
                    : string.Join(", ", mlList);
            }
        }

        /// <summary>
        /// Working copy of each parameter's values, categories and default, keyed by property. It
        /// holds entries for parameters already on the Material and for drafts made when a property
        /// is selected. Entries are not removed when a property is disabled, so enabling it again
        /// brings back its unsaved values.
        /// </summary>
        private Dictionary<MaterialProperty, MaterialParameterProperties> MaterialParameterPropertiesDictionary { get; set; }

        /// <summary>
        /// Returns null when no property is selected or the selected one has no working copy;
        /// AddValue, CanAddValue and the delete methods check for that null.
        /// </summary>
        public BindingList<TextualMaterialParameterValue> ParameterValues
        {
            get
            {
                var matParTempProp = TryGetCurrentParameterProperties();
                return matParTempProp == null ? null : matParTempProp.Values;
            }
        }

        /// <summary>
        /// Central lookup for the working copy of the selected property; ParameterValues,
        /// Categories and ParameterDefaultValue all read through it.
        /// </summary>
        private MaterialParameterProperties TryGetCurrentParameterProperties()
        {
            MaterialParameterProperties matParTempProp = null;
            if (SelectedEnabledMaterialProperty != null)
                MaterialParameterPropertiesDictionary.TryGetValue(SelectedEnabledMaterialProperty, out matParTempProp);
            return matParTempProp;
        }

        /// <summary>
        /// Selecting a value also selects its category, or clears the category selection when the
        /// value is null.
        /// </summary>
        public TextualMaterialParameterValue SelectedParameterValue
        {
            get { return _selectedParameterValue; }
            set
            {
                _selectedParameterValue = value;
                SelectedCategory = _selectedParameterValue == null ? null : _selectedParameterValue.Category;
                RaisePropertyChanged(() => SelectedParameterValue);
            }
        }

        public BindingList<Category> Categories
        {
            get
            {
                var matParTempProp = TryGetCurrentParameterProperties();
                return matParTempProp == null ? null : matParTempProp.Categories;
            }
        }

        public Category SelectedCategory
        {
            get { return _selectedCategory; }
            set
            {
                _selectedCategory = value; RaisePropertyChanged(() => SelectedCategory);
            }
        }

        /// <summary>
        /// The setter writes to the working copy, not to the MaterialParameter; the parameter's
        /// DefaultValue is set during commit in UpdateParameterValuesAndCategories.
        /// </summary>
        public TextualMaterialParameterValue ParameterDefaultValue
        {
            get
            {
                var matParTempProp = TryGetCurrentParameterProperties();
                return matParTempProp == null ? null : matParTempProp.DefaultValue;
            }
            set
            {
                MaterialParameterPropertiesDictionary[SelectedEnabledMaterialProperty].DefaultValue = value;
                RaisePropertyChanged(() => ParameterDefaultValue);
                IsChanged = true;
            }
        }

        public string NewCategoryShortName
        {
            get
            {
                return _newCategoryShortName;
            }
            set
            {
                _newCategoryShortName = value;
                RaisePropertyChanged(() => NewCategoryShortName);
            }
        }

        /// <summary>
        /// MvvmLight's Set raises PropertyChanged only when the value differs, but the hint message
        /// is sent on every assignment.
        /// </summary>
        public bool IsImageExpanded
        {
            get
            {
                return _isImageExpanded;
            }
            set
            {
                Set(() => IsImageExpanded, ref _isImageExpanded, value);
                Messenger.Default.Send(new Hint { Text = "WorkParamConfigToolWPF.MaterialEditor.ChooseImageHintText" });
            }
        }

        public bool IsWorkTypesExpanded
        {
            get
            {
                return _isWorkTypesExpanded;
            }
            set
            {
                Set(() => IsWorkTypesExpanded, ref _isWorkTypesExpanded, value);
                Messenger.Default.Send(new Hint { Text = "WorkParamConfigToolWPF.MaterialEditor.ChooseAvailableWorkTypes" });
            }
        }

        /// <summary>
        /// The compatible-links header is refreshed here because ticking a link runs
        /// CompatibleMaterialCheckedChangedCommand, which only sets IsChanged.
        /// </summary>
        public bool IsCompatibleMaterialsExpanded
        {
            get
            {
                return _isCompatibleMaterialsExpanded;
            }
            set
            {
                Set(() => IsCompatibleMaterialsExpanded, ref _isCompatibleMaterialsExpanded, value);
                Messenger.Default.Send(new Hint { Text = "WorkParamConfigToolWPF.MaterialEditor.ChooseCompatibleMaterialsHintText" });
                RaisePropertyChanged(() => MaterialCompatibleLinksHeader);
            }
        }

        public bool IsMaterialPropertiesExpanded
        {
            get
            {
                return _isMaterialPropertiesExpanded;
            }
            set
            {
                Set(() => IsMaterialPropertiesExpanded, ref _isMaterialPropertiesExpanded, value);
                Messenger.Default.Send(new Hint { Text = "WorkParamConfigToolWPF.MaterialEditor.EditAvailableMaterialPropertiesHintText" });
            }
        }

        #endregion

        #region COMMANDS

        public RelayCommand<MaterialProperty> EnablePropertyCommand { get; private set; }
        public RelayCommand<MaterialProperty> DisablePropertyCommand { get; private set; }
        public RelayCommand AddValueCommand { get; set; }
        public RelayCommand<TextualMaterialParameterValue> EditValueCommand { get; set; }
        public RelayCommand<TextualMaterialParameterValue> DeleteValueCommand { get; set; }
        public RelayCommand AddCategoryCommand { get; set; }
        public RelayCommand<Category> DeleteCategoryCommand { get; set; }
        public RelayCommand CompatibleMaterialCheckedChangedCommand { get; private set; }
        public RelayCommand<TextualMaterialParameterValue> ChangeDefaultValueCommand { get; private set; }
        public RelayCommand ManageOptionsCommand { get; private set; }
        public RelayCommand AddRemoveMaterialImagesCommand { get; private set; }

        /// <summary>
        /// Called in the constructor before any bindable state is built, so the command properties
        /// exist when the view binds. The two commands built with a true second argument use
        /// MvvmLight's keepTargetAlive option for their lambdas.
        /// </summary>
        private void InitializeCommands()
        {
            EnablePropertyCommand = new RelayCommand<MaterialProperty>(EnableSelectedProperty);
            DisablePropertyCommand = new RelayCommand<MaterialProperty>(DisableSelectedProperty);
            // Enabled only while the selected property has at least one category, because AddValue
            // gives a new value the first category.
            AddValueCommand = new RelayCommand(AddValue, CanAddValue);
            EditValueCommand = new RelayCommand<TextualMaterialParameterValue>(EditValue);
            DeleteValueCommand = new RelayCommand<TextualMaterialParameterValue>(DeleteValue);
            AddCategoryCommand = new RelayCommand(AddCategory, CanAddCategory);
            DeleteCategoryCommand = new RelayCommand<Category>(DeleteCategory);
            CompatibleMaterialCheckedChangedCommand = new RelayCommand(() => { IsChanged = true; }, true);
            ChangeDefaultValueCommand = new RelayCommand<TextualMaterialParameterValue>(ChangeDefaultValue);
            ManageOptionsCommand = new RelayCommand(() => { _navigator.TryNavigateTo<MaterialPropertiesViewModel>(); }, true);
            AddRemoveMaterialImagesCommand = new RelayCommand(AddRemoveMaterialImages);
        }

        #endregion

        #region CONSTRUCTOR

        /// <summary>
        /// The order of calls matters. Images are loaded before InitializePropertiesFromMaterial,
        /// which picks the selected image from MaterialImages. The Material is set before work
        /// types and links are built, because their predicates read it. The parameter dictionary is
        /// loaded before SetupMaterialPropertyAvailability, whose selection of the first enabled
        /// property goes through the SelectedEnabledMaterialProperty setter that reads the
        /// dictionary.
        /// </summary>
        protected MaterialEditorViewModel(
            Material material,
            string initialHint,
            INavigator navigator,
            Func<Material, MaterialWorkTypeParametersViewModel> materialWorkTypeParametersViewModelFactory,
            BusinessObjectService businessObjectService,
            IUserInteractionService userInteractionService)
        {
            _navigator = navigator;
            _businessObjectService = businessObjectService;
            _userInteractionService = userInteractionService;

            Messenger.Default.Register<MaterialImagesChanged>(this, SetupMaterialImages);
            // Only notifications sent with the "work_param_db_changed" token reach
            // OnDatabaseChange; it reloads the image list.
            Messenger.Default.Register<NotificationMessage>(this, "work_param_db_changed", OnDatabaseChange);

            Messenger.Default.Register<PropertyChangedMessage<bool>>(this, OnPropertyChange);
            Messenger.Default.Register<MaterialPropertyChangedMessage>(this, OnMaterialPropertyChangedMessageReceived);

            // A null message is passed because SetupMaterialImages ignores its argument.
            SetupMaterialImages(null);
            InitializeCommands();
            InitializePropertiesFromMaterial(material);
            SetupAvailableWorkTypes();
            LoadParameterValuesAndCategories();
            SetupMaterialCompatibleLinks();
            SetupMaterialPropertyAvailability();

            Messenger.Default.Send(new Hint { Text = initialHint });
        }

        /// <summary>
        /// Writes the backing fields directly, so the initial load raises no change notifications
        /// and leaves IsChanged untouched. A null InfoPageUrl becomes an empty string, which
        /// IsMaterialPageUrlValid accepts.
        /// </summary>
        private void InitializePropertiesFromMaterial(Material material)
        {
            Material = material;

            _materialShortName = Material.ShortName;
            _materialDisplayName = Material.DisplayName;
            _noBridgeConnectors = Material.NoBridgeConnectors;
            _materialInfoPageUrl = Material.InfoPageUrl != null ? Material.InfoPageUrl.ToString() : "";

            // SingleOrDefault throws if two images share the Material's image name. With no match,
            // the first image in the Text-sorted list is selected.
            var mi = MaterialImages.SingleOrDefault(img => img.Name == material.ImageName);
            _selectedMaterialImage = mi ?? MaterialImages[0];
        }

        /// <summary>
        /// The predicate marks as initially selected each work type whose UsedMaterials has a
        /// material with this editor's short name. CommitChanges passes the same kind of test to
        /// detect selection changes.
        /// </summary>
        private void SetupAvailableWorkTypes()
        {
            _allWorkTypes = Helper.DAOFactory.WorkTypeDAO.GetItems();
            WorkTypeSelectionViewModel = new WorkTypeSelectionViewModel(
                _allWorkTypes,
                workType => workType.UsedMaterials.Any(m => m.Material.ShortName == Material.ShortName),
                _businessObjectService);
            RaisePropertyChanged(() => AvailableWorkTypesHeader);
        }

        private void OnPropertyChange(PropertyChangedMessage<bool> msg)
        {
            // Only this editor's own restorations count: other selections broadcast the same message.
            if (msg.Sender is WorkTypeSelectorItemViewModel item && WorkTypeSelectionViewModel.WorkTypeGroups.Any(g => g.AvailableRestorations.Contains(item)))
            {
                IsChanged = true;
                RaisePropertyChanged(() => AvailableWorkTypesHeader);
            }
        }

        /// <summary>
        /// Only the image list is reloaded; the parameter and property structures are not rebuilt
        /// here.
        /// </summary>
        private void OnDatabaseChange(NotificationMessage msg)
        {
            SetupMaterialImages(null);
        }

        /// <summary>
        /// Finds the Material's own property object by short name, since the message carries a
        /// different instance, and copies its display mode. SingleOrDefault throws if two
        /// parameters share that short name.
        /// </summary>
        private void OnMaterialPropertyChangedMessageReceived(MaterialPropertyChangedMessage message)
        {
            var materialProperty =
                Material.MaterialParameters.Select(x => x.MaterialProperty)
                    .SingleOrDefault(x => x.ShortName == message.Subject.ShortName);
            if (materialProperty != null)
                materialProperty.ParameterDisplayMode = message.Subject.ParameterDisplayMode;

            // Availability is rebuilt from the DAO, keeping what is enabled on screen, and the first
            // enabled property is selected again.
            SetupMaterialPropertyAvailability();
        }

        /// <summary>
        /// Builds one link per known prototype. A link is marked compatible when the Material's
        /// CompatibleMaterialIds contains the prototype's Id, and a null Material or null id set
        /// leaves every link unmarked.
        /// </summary>
        private void SetupMaterialCompatibleLinks()
        {
            var linkList = new BindingList<MaterialCompatibleLink>();
            foreach (var materialPrototype in MaterialPrototypeHelper.MaterialPrototypes)
            {
                var isMaterialCompatible = Material != null && Material.CompatibleMaterialIds != null &&
                                           Material.CompatibleMaterialIds.Contains(materialPrototype.Id);
                linkList.Add(new MaterialCompatibleLink
                {
                    MaterialPrototype = materialPrototype,
                    IsMaterialCompatible = isMaterialCompatible
                });
            }
            MaterialCompatibleLinks = linkList;
        }

        /// <summary>
        /// On the first call EnabledMaterialProperties is null, so the split follows the Material's
        /// SettedProperties. On later calls the current on-screen list decides, so unsaved enables
        /// and disables survive a refresh. A property that is not enabled goes to the disabled
        /// list.
        /// </summary>
        private void SetupMaterialPropertyAvailability()
        {
            _materialPropertiesList = Helper.DAOFactory.MaterialPropertyDAO.GetItems();

            var enabledMPList = new List<MaterialProperty>();
            var disabledMPList = new List<MaterialProperty>();
            foreach (var mp in _materialPropertiesList)
            {
                // Once the lists exist, they hold the unsaved enables and disables.
                if (Material != null && (EnabledMaterialProperties?.Contains(mp) ?? Material.SettedProperties.Contains(mp)))
                {
                    enabledMPList.Add(mp);
                }
                else
                {
                    disabledMPList.Add(mp);
                }
            }
            // Both lists are replaced rather than edited, so their setters refresh
            // MaterialPropertiesHeader.
            EnabledMaterialProperties = new System.Collections.ObjectModel.ObservableCollection<MaterialProperty>(enabledMPList);
            DisabledMaterialProperties = new System.Collections.ObjectModel.ObservableCollection<MaterialProperty>(disabledMPList);

            // Selecting the first enabled property may create a draft working copy for it through
            // the setter.
            if (EnabledMaterialProperties.Count > 0)
            {
                SelectedEnabledMaterialProperty = EnabledMaterialProperties[0];
            }
        }

        /// <summary>
        /// Combines DAO images with the generic images and adds the dummy entry when the list does
        /// not already contain one. The final OrderBy on Text decides the order, so inserting the
        /// dummy at index 0 does not keep it first.
        /// </summary>
        private void SetupMaterialImages(MaterialImagesChanged msg)
        {
            var matImageList = new List<MaterialImage>(Helper.DAOFactory.MaterialImageDAO.GetItems());
            var genericMatImage = GenericMaterialImages.GetAllGenericImages();
            foreach (var genericItem in genericMatImage)
            {
                matImageList.Add(genericItem);
            }
            if (!matImageList.Contains(MaterialImage.DummyMaterialImage()))
            {
                matImageList.Insert(0, MaterialImage.DummyMaterialImage());
            }
            MaterialImages = matImageList.OrderBy(x => x.Text).ToList();
        }

        /// <summary>
        /// Each working copy gets new BindingLists over the parameter's current values and
        /// categories, so adding or removing entries in the editor does not change the parameter's
        /// own lists. The value and category objects themselves are shared. ToDictionary throws if
        /// two parameters have the same MaterialProperty.
        /// </summary>
        private void LoadParameterValuesAndCategories()
        {
            MaterialParameterPropertiesDictionary = Material.MaterialParameters.ToDictionary(
                param => param.MaterialProperty, param => new MaterialParameterProperties
                {
                    MaterialParameter = param,
                    MaterialProperty = param.MaterialProperty,
                    Values = new BindingList<TextualMaterialParameterValue>(param.Values.ToList()),
                    Categories = new BindingList<Category>(param.CategoryList.ToList()),
                    DefaultValue = param.DefaultValue
                });

            SelectedParameterValue = null;
            SelectedCategory = null;
        }

        /// <summary>
        /// Two values match when their short names are equal and their categories match by short
        /// name. A value with no category matches only another value with no category.
        /// </summary>
        private bool AreMatching(TextualMaterialParameterValue valueA, TextualMaterialParameterValue valueB)
        {
            return valueA.ShortName == valueB.ShortName && AreMatching(valueA.Category, valueB.Category);
        }

        private bool AreMatching(Category categoryA, Category categoryB)
        {
            return (categoryA == null && categoryB == null) || (categoryA != null && categoryB != null && categoryA.ShortName == categoryB.ShortName);
        }

        /// <summary>
        /// Runs before UpdateParameterValuesAndCategories in the commit. It removes the Material's
        /// parameters for disabled properties, then adds a parameter for each enabled property not
        /// yet set. The draft parameter from the working copy is reused when there is one, so the
        /// next step fills in its values and categories. Without a working copy, an empty parameter
        /// is created.
        /// </summary>
        private void SaveMaterialPropertyAvailability()
        {
            if (Material == null) return;
            if (DisabledMaterialProperties != null)
                foreach (var materialProperty in DisabledMaterialProperties)
                {
                    if (Material.IsMaterialPropertySet(materialProperty))
                        Material.MaterialParameters.Remove(Material.GetMaterialParameterForProperty(materialProperty));
                }
            if (MaterialParameterPropertiesDictionary == null || EnabledMaterialProperties == null) return;
            foreach (var materialProperty in EnabledMaterialProperties)
            {
                if (Material.IsMaterialPropertySet(materialProperty)) continue;
                MaterialParameterProperties prop;
                MaterialParameterPropertiesDictionary.TryGetValue(materialProperty, out prop);
                var newParameter = prop == null
                    ? new MaterialParameter
                    {
                        MaterialProperty = materialProperty,
                        Material = Material,
                        Values = new List<TextualMaterialParameterValue>()
                    }
                    : prop.MaterialParameter;
                Material.MaterialParameters.Add(newParameter);
            }
        }

        /// <summary>
        /// Makes each Material parameter's values and categories equal to its working copy, with
        /// items compared by short name rather than by reference. Parameters without a working copy
        /// are left as they are. New working items are added first and parameter items missing from
        /// the working copy are removed after, so an edited value with a changed short name counts
        /// as a new value.
        /// </summary>
        private void UpdateParameterValuesAndCategories()
        {
            if (Material == null) return;
            foreach (var param in Material.MaterialParameters)
            {
                MaterialParameterProperties prop;
                MaterialParameterPropertiesDictionary.TryGetValue(param.MaterialProperty, out prop);
                if (prop == null) continue;
                var newValueList = prop.Values;
                #region update values
                /*
                 * Update Values - add new Values (from new collection)
                 */
                foreach (var value in newValueList)
                {
                    var val = value;
                    // SingleOrDefault throws if the parameter already holds two values that match
                    // the same working value.
                    var v = param.Values.SingleOrDefault(sValue => AreMatching(sValue, val));

                    if (v == null)
                    {
                        param.Values.Add(value);
                    }
                }
                
                /*
                 * Update Values - remove all Values missing in new collection
                 */
                var valueList = new List<TextualMaterialParameterValue>();
                foreach (var value in param.Values)
                {
                    var val = value;
                    var v = newValueList.SingleOrDefault(sValue => AreMatching(sValue, val));
                    if (v == null)
                    {
                        valueList.Add(value);
                    }
                }
                foreach (var value in valueList)
                    param.Values.Remove(value);

                #endregion

                #region update defaultValue
                /*
                * Update DefaultValues
                */
                var oldDefaultValue = prop.DefaultValue;

                // A missing default, or one no longer among the values, is replaced by the first
                // remaining value. With values A and B and a default that was just deleted, A
                // becomes the default. With no values left, the old default is kept.
                if (oldDefaultValue == null || param.Values != null && !param.Values.Contains(oldDefaultValue))
                {
                    if (param.Values.Count > 0)
                    {
                        oldDefaultValue = param.Values[0];
                    }
                }
                param.DefaultValue = oldDefaultValue;
                #endregion

                var newCategoryList = prop.Categories;
                #region update categories
                /*
                 * Update Categories - add new Categories (from new collection)
                 */
                foreach (var category in newCategoryList)
                {
                    // Categories match by short name only. A newly added category is pointed at
                    // this parameter, because a category created for a draft may still reference
                    // the draft object.
                    if (param.CategoryList.SingleOrDefault(sValue => sValue.ShortName == category.ShortName) != null) continue;
                    category.Parameter = param;
                    param.CategoryList.Add(category);
                }

                /*
                 * Update Categories - remove all Categories that are missing in new collection
                 */
                var categoryList = new List<Category>();
                foreach (var category in param.CategoryList)
                {
                    if(newCategoryList.SingleOrDefault(sValue => sValue.ShortName == category.ShortName) == null)
                    {
                        categoryList.Add(category);
                    }
                }
                foreach (var category in categoryList)
                    param.CategoryList.Remove(category);
                #endregion
            }
        }

        #endregion

        /// <summary>
        /// Checks in order and stops at the first failure: every enabled property needs at least
        /// one value, removing work types needs confirmation, an empty work type selection needs
        /// confirmation, and the info page URL must be valid. A false result leaves both the
        /// Material and IsChanged unchanged.
        /// </summary>
        protected override bool CommitChanges()
        {
            // Disabled properties are matched by short name. Their working copies stay in the
            // dictionary, and without this exclusion an empty disabled draft would block saving.
            // An enabled property with no values always blocks the save.
            if (MaterialParameterPropertiesDictionary.Any(kvp => kvp.Value.Values.Count <= 0 &&
                                                               !DisabledMaterialProperties.Any(dmp => dmp.ShortName == kvp.Value.MaterialProperty.ShortName))
                                                               )
            {
                Messenger.Default.Send<NotificationMessage>(
                    new NotificationMessage("WorkParamConfigToolWPF.SomeMaterialParametersEmpty"),
                    "show_warning_message_box");
                return false;
            }

            // Selection changes are computed before any Material field is overwritten, using the
            // same short-name test as the initial selection.
            var changedWorkTypes = WorkTypeSelectionViewModel.GetWorkTypeSelectionChanges(
                workType => workType.UsedMaterials.FirstOrDefault(m => m.Material.ShortName == Material.ShortName) != null);
            if (changedWorkTypes.Any(c => c.Type == WorkTypeSelectionViewModel.SelectionChangeItem.ChangeType.Remove)
                && !_userInteractionService.Confirm("WorkParamConfigToolWPF.ConfirmRemoveWorkTypeFromMaterial"))
                return false;

            if (!WorkTypeSelectionViewModel.WorkTypeGroups.SelectMany(wtg => wtg.AvailableRestorations).Any(wt => wt.IsSelected)
                && !_userInteractionService.Confirm("WorkParamConfigToolWPF.MaterialEditor.NoWorkTypesSelectedWarning"))
                return false;

            if (!IsMaterialPageUrlValid)
            {
                Messenger.Default.Send<NotificationMessage>(
                    new NotificationMessage("WorkParamConfigToolWPF.InvalidMaterialInfoPageUrl"),
                    "show_warning_message_box");
                return false;
            }

            using (new DentalGUIHelper.HourGlassHolder())
            {
                // The trimming setters set IsChanged to true, so IsChanged is cleared only after
                // they run.
                MaterialShortName = MaterialShortName.Trim();
                MaterialDisplayName = MaterialDisplayName?.Trim();
                IsChanged = false;

                Material.ShortName = MaterialShortName;
                Material.DisplayName = MaterialDisplayName;
                Material.NoBridgeConnectors = NoBridgeConnectors;
                // The URL was validated above, so the Uri constructor here gets an absolute http
                // or https address or is skipped for an empty string.
                Material.InfoPageUrl = !string.IsNullOrEmpty(MaterialInfoPageUrl) ? new Uri(MaterialInfoPageUrl) : null;
                // The dummy image is stored as no image name.
                Material.ImageName = SelectedMaterialImage != null && !MaterialImage.IsDummyMaterialImage(SelectedMaterialImage.Name)
                    ? SelectedMaterialImage.Name
                    : null;
                Material.CompatibleMaterialIds =
                    new SortedSet<string>(MaterialCompatibleLinks.Where(mcl => mcl.IsMaterialCompatible).Select(mcl => mcl.MaterialPrototype.Id));

                // Parameters must exist on the Material before their values and categories can be
                // synced, so these two calls stay in this order.
                SaveMaterialPropertyAvailability();
                UpdateParameterValuesAndCategories();

                // Work types are updated and saved before the Material itself is saved.
                ApplyWorkTypeSelectionChanges(changedWorkTypes);
                _businessObjectService.SaveMaterial(Material);
            }
            return true;
        }

        /// <summary>
        /// The HashSet makes each work type get saved once, even if several changes touch it.
        /// </summary>
        private void ApplyWorkTypeSelectionChanges(IEnumerable<WorkTypeSelectionViewModel.SelectionChangeItem> workTypeSelectionChanges)
        {
            var changedWorkTypes = new HashSet<WorkType>();
            foreach (var change in workTypeSelectionChanges)
            {
                WorkType wt = change.AffectedWorkType;
                if (change.Type == WorkTypeSelectionViewModel.SelectionChangeItem.ChangeType.Remove)
                {
                    // Removes the first definition whose material has this editor's short name.
                    wt.UsedMaterials.Remove(wt.UsedMaterials.FirstOrDefault(m => m.Material.ShortName == Material.ShortName));
                }
                else
                {
                    // A new definition is filled with material defaults before it is added, so the
                    // work type never holds a definition without values.
                    var newDefinition = new WorkDefinition { Material = Material, WorkType = wt };
                    SetAllParametersToMaterialDefault(newDefinition);
                    wt.UsedMaterials.Add(newDefinition);
                }
                changedWorkTypes.Add(wt);
            }

            _businessObjectService.SaveWorkTypes(changedWorkTypes.ToList());
        }

        /// <summary>
        /// Sets each numeric, enumerative and textual parameter of a new definition to the default
        /// that BusinessObjectService works out for this Material across the applicable work types.
        /// Numeric parameters take a value with min and max. Enumerative ones pick the option whose
        /// value equals the default, and Single throws if none or several match. Textual ones look
        /// up the value by its id.
        /// </summary>
        private void SetAllParametersToMaterialDefault(WorkDefinition workDefinition)
        {
            foreach (NumericWorkTypeParameter numericParam in workDefinition.GetNumericParams(false))
            {
                IList<WorkType> relevantWorkTypes =
                    _businessObjectService.GetApplicableWorkTypes<NumericParameterRanged>(_allWorkTypes, Material, numericParam.Parameter).ToList();

                var range = _businessObjectService.GetNumericMaterialParameterDefault(Material, relevantWorkTypes, numericParam.Parameter);

                var initializeMaterialParameterValue = workDefinition.GetNumericParameter(numericParam.Parameter);
                initializeMaterialParameterValue.Value = range.Value;
                initializeMaterialParameterValue.MinValue = range.Min;
                initializeMaterialParameterValue.MaxValue = range.Max;
            }
            foreach (NumericEnumWorkTypeParameter numericParam in workDefinition.GetNumericEnumParams(false))
            {
                IList<WorkType> relevantWorkTypes =
                    _businessObjectService.GetApplicableWorkTypes<NumericParameterEnumerative>(_allWorkTypes, Material, numericParam.Parameter).ToList();

                double defaultValue = _businessObjectService.GetEnumerativeMaterialParameterDefault(Material, relevantWorkTypes, numericParam.Parameter);

                var initializeMaterialParameterValue = workDefinition.GetNumericEnumParameter(numericParam.Parameter);
                initializeMaterialParameterValue.Value = initializeMaterialParameterValue.Values.Single(v => v.Value == defaultValue);
            }

            foreach (TextualWorkTypeParameter textParam in workDefinition.GetTextualParams(false))
            {
                IList<WorkType> relevantWorkTypes =
                    _businessObjectService.GetApplicableWorkTypes<TextualParameter>(_allWorkTypes, Material, textParam.Parameter).ToList();

                string paramTextValueId = _businessObjectService.GetTextualMaterialParameterDefault(Material, relevantWorkTypes, textParam.Parameter);

                var initializeMaterialParameterValue = workDefinition.GetTextualParameter(textParam.Parameter);
                initializeMaterialParameterValue.Value = initializeMaterialParameterValue.FindValueById(paramTextValueId);
            }
        }

        protected override void RevertChanges()
        {
        }

        /// <summary>
        /// Saving also needs a short name that is not blank after trimming, so "  " cannot be
        /// saved.
        /// </summary>
        protected override bool CanSave()
        {
            return base.CanSave() && MaterialShortName.Trim().Length > 0;
        }

        /// <summary>
        /// Moves the property to the enabled list and selects it, which may create its draft
        /// working copy.
        /// </summary>
        private void EnableSelectedProperty(MaterialProperty matProperty)
        {
            EnabledMaterialProperties.Add(matProperty);
            DisabledMaterialProperties.Remove(matProperty);

            SelectedEnabledMaterialProperty = matProperty;

            Messenger.Default.Send(new NavigationHelper());

            IsChanged = true;
            Messenger.Default.Send(new Hint { Text = "WorkParamConfigToolWPF.MaterialEditor.AddMaterialPropertyCategoryHintText" });
        }

        private void AddRemoveMaterialImages()
        {
            var viewModel = new MaterialImagesManagerViewModel(_userInteractionService);
            var userInteractionService = new UserInteractionService();
            userInteractionService.ShowMaterialDesignDialog(viewModel);
            viewModel.Cleanup();
        }

        /// <summary>
        /// Asks for confirmation when the working copy has any category or value. A draft still has
        /// its blank category, so disabling a property enabled moments ago also asks. The working
        /// copy is kept, so enabling the property again restores its data.
        /// </summary>
        private void DisableSelectedProperty(MaterialProperty matProperty)
        {
            MaterialParameterProperties mpp;
            MaterialParameterPropertiesDictionary.TryGetValue(matProperty, out mpp);
            var anyCategory = mpp.Categories != null && mpp.Categories.Count > 0;
            var anyValue = mpp.Values != null && mpp.Values.Count > 0;
            if (anyCategory || anyValue)
            {
                if (!_userInteractionService.ConfirmDangerousOperation()) return;
            }

            DisabledMaterialProperties.Add(matProperty);
            EnabledMaterialProperties.Remove(matProperty);
            IsChanged = true;
            Messenger.Default.Send(new Hint { Text = "WorkParamConfigToolWPF.MaterialEditor.EditAvailableMaterialPropertiesHintText" });
        }

        /// <summary>
        /// The new value is given the first category of the selected property, and the editor
        /// dialog gets the current values and categories. After OK, the value goes into its
        /// category's list and the parameter value list. When it is the only value, it becomes the
        /// default; a first value added to an empty list is the default from the start.
        /// </summary>
        private void AddValue()
        {
            if (SelectedEnabledMaterialProperty != null &&
                MaterialParameterPropertiesDictionary != null &&
                ParameterValues != null)
            {
                MaterialParameterProperties mpp;
                MaterialParameterPropertiesDictionary.TryGetValue(SelectedEnabledMaterialProperty, out mpp);
                var editor = new MaterialParameterValueEditorViewModel("WorkParamConfigToolWPF.MaterialEditor.NewParameterValue",
                    new TextualMaterialParameterValue
                    {
                        Parameter = mpp.MaterialParameter,
                        Category = Categories.First()
                    }, ParameterValues, Categories);

                if (_userInteractionService.ShowDialog(editor))
                {
                    var newParameterValue = editor.UpdateModel();

                    newParameterValue.Category.Values.Add(newParameterValue);
                    ParameterValues.Add(newParameterValue);
                    if (ParameterValues.Count == 1)
                    {
                        ParameterDefaultValue = newParameterValue;
                    }
                    SelectedParameterValue = newParameterValue;

                    IsChanged = true;
                    RaisePropertyChanged(() => ParameterValues);
                }
            }
        }

        /// <summary>
        /// A draft always has its blank category, so this is false only without a selected working
        /// copy or after all categories are deleted.
        /// </summary>
        private bool CanAddValue()
        {
            return Categories != null && Categories.Count > 0;
        }

        /// <summary>
        /// The editor changes the value in place, so ResetItem is needed to make bound lists redraw
        /// that row.
        /// </summary>
        private void EditValue(TextualMaterialParameterValue parameterValue)
        {
            var editor = new MaterialParameterValueEditorViewModel("WorkParamConfigToolWPF.MaterialEditor.EditParameterValue",
                parameterValue, ParameterValues, Categories);

            if (_userInteractionService.ShowDialog(editor))
            {
                editor.UpdateModel();

                ParameterValues.ResetItem(ParameterValues.IndexOf(parameterValue));

                IsChanged = true;
            }
        }

        /// <summary>
        /// The name is trimmed before the duplicate check, and string.Equals compares
        /// case-sensitively, so "Soft" and "soft" can both exist. After adding, the new category is
        /// selected and the input box is cleared.
        /// </summary>
        private void AddCategory()
        {
            if (NewCategoryShortName == null)
            {
                Messenger.Default.Send<NotificationMessage>(
                    new NotificationMessage("WorkParamConfigToolWPF.CategoryNameCannotBeNull"),
                    "show_warning_message_box");
                return;
            }
            NewCategoryShortName = NewCategoryShortName.Trim();
            if (Categories.Any(c => c.ShortName.Equals(NewCategoryShortName)))
            {
                Messenger.Default.Send<NotificationMessage>(
                    new NotificationMessage("WorkParamConfigToolWPF.CategoryExists"),
                    "show_warning_message_box");
                return;
            }
            MaterialParameterProperties mpp;
            MaterialParameterPropertiesDictionary.TryGetValue(SelectedEnabledMaterialProperty, out mpp);
            var newCat = new Category()
            {
                ShortName = NewCategoryShortName,
                Parameter = mpp.MaterialParameter,
                Values = new List<TextualMaterialParameterValue>()
            };
            Categories.Add(newCat);
            SelectedCategory = newCat;
            NewCategoryShortName = "";

            IsChanged = true;
            Messenger.Default.Send(new Hint { Text = "WorkParamConfigToolWPF.MaterialEditor.AddValuesForMaterialPropertyCategoryHintText" });
            RaisePropertyChanged(()=> Categories);
        }

        private bool CanAddCategory()
        {
            return SelectedEnabledMaterialProperty != null && MaterialParameterPropertiesDictionary != null && Categories != null;
        }

        /// <summary>
        /// Confirmation is asked before the default check, so deleting the default value shows the
        /// warning only after the user has confirmed. The default value is never removed here;
        /// another value must be made the default first.
        /// </summary>
        private void DeleteValue(TextualMaterialParameterValue selectedValue)
        {
            if (selectedValue == null || ParameterValues == null) return;
            if (_userInteractionService.ConfirmDangerousOperation())
            {
                if (selectedValue == ParameterDefaultValue)
                {
                    Messenger.Default.Send<NotificationMessage>(
                    new NotificationMessage("WorkParamConfigToolWPF.CantDeleteDefaultValue"),
                    "show_warning_message_box");
                    return;
                }
                ParameterValues.Remove(selectedValue);
                IsChanged = true;
                RaisePropertyChanged(() => ParameterValues);
            }
        }

        /// <summary>
        /// Removes the category's values from the parameter value list first, so no listed value
        /// refers to a category that is gone.
        /// </summary>
        private void DeleteCategory(Category selectedCategory)
        {
            if (Categories == null || selectedCategory == null) return;
            if (_userInteractionService.ConfirmDangerousOperation())
            {
                if (ParameterValues != null)
                {
                    foreach (var val in selectedCategory.Values)
                    {
                        ParameterValues.Remove(val);
                    }
                }
                Categories.Remove(selectedCategory);
                IsChanged = true;
                RaisePropertyChanged(() => Categories);
                RaisePropertyChanged(() => ParameterValues);
            }
        }

        /// <summary>
        /// Null is ignored, so a default that has been set cannot be cleared through this command.
        /// </summary>
        public void ChangeDefaultValue(TextualMaterialParameterValue selectedValue)
        {
            if (selectedValue != null)
            {
                ParameterDefaultValue = selectedValue;
            }
        }

        #region IDataErrorInfo

        public string Error => null;

        /// <summary>
        /// Returns a message only for MaterialInfoPageUrl. When no translation exists, the
        /// translation key itself is shown.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (columnName == nameof(MaterialInfoPageUrl))
                {
                    if (!IsMaterialPageUrlValid)
                    {
                        string result = null;
                        if (!ConfigBase.Translation.TryTranslate("WorkParamConfigToolWPF.InvalidMaterialInfoPageUrl", ref result))
                        {
                            result = "WorkParamConfigToolWPF.InvalidMaterialInfoPageUrl";
                        }
                        return result;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// An empty URL is valid. Otherwise it must parse as an absolute URI with the http or https
        /// scheme, so an address without a scheme or with the ftp scheme fails.
        /// </summary>
        private bool IsMaterialPageUrlValid => string.IsNullOrEmpty(MaterialInfoPageUrl)
                                               || Uri.TryCreate(MaterialInfoPageUrl, UriKind.Absolute, out var uri)
                                               && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        #endregion

        #region Helper Classes

        /// <summary>
        /// One row of the compatible-materials list; IsMaterialCompatible is bound to the view and
        /// read back in CommitChanges.
        /// </summary>
        public class MaterialCompatibleLink 
        {
            public MaterialPrototype MaterialPrototype { get; set; }

            public bool IsMaterialCompatible { get; set; }
        }

        /// <summary>
        /// Unsaved working state for one material property. MaterialParameter is either the
        /// Material's existing parameter or a draft, and the other members are copied into it
        /// during commit.
        /// </summary>
        public class MaterialParameterProperties
        {
            public MaterialParameter MaterialParameter { get; set; }
            public MaterialProperty MaterialProperty { get; set; }
            public BindingList<TextualMaterialParameterValue> Values { get; set; }
            public TextualMaterialParameterValue DefaultValue { get; set; }
            public BindingList<Category> Categories { get; set; }
        }

        #endregion
    }
}
