/*
 * Builds and maintains the sidebar list of materials. It loads every material from the DAO into
 * view models and orders them by the persisted sort order, or alphabetically when none is stored.
 * The list is shown through a WPF collection view that filters by the selected category and a
 * free-text search. Any change to the collection's order, including drag-and-drop moves, is
 * written back as the new sort order. Messenger events for added, changed and deleted materials,
 * work-parameter info changes and loaded translations trigger a reload or refresh. Commands
 * navigate to the material editor, the add page, or the property and layout pages.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using DentalConfig;
using DentalDB.Base.WorkParameters.Model.Materials;
using DentalDB.DataAccess.Model;
using DentalDB.DentalObjects;
using DentalDB.DentalObjects.Utils;
using DentalDB.Model.Extensions;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using WorkParamConfigToolWPF.Services;
using static WorkParamConfigToolWPF.Utils.Helper;

namespace WorkParamConfigToolWPF.ViewModel;

public class MaterialSidebarViewModel : SidebarViewModelBase<MaterialViewModel>
{
    private readonly INavigator _navigator;
    private readonly IMaterialActions _materialActions;
    private readonly Func<AddMaterialViewModel> _addMaterialViewModelFactory;
    /// <summary>
    /// The whole collection is replaced on each LoadMaterials, and the setter moves the
    /// CollectionChanged subscription to the new instance.
    /// </summary>
    private ObservableCollection<MaterialViewModel> _materialViewModels;
    private IList<MaterialFilterCategory> _filterCategories;
    /// <summary>
    /// The filter definition is read in RefreshCategories; while it is null, the filter predicate
    /// shows every material.
    /// </summary>
    private MaterialFilterDefinition _filter;
    private string _materialFilter = "";
    /// <summary>
    /// Default view over MaterialViewModels, recreated on each load; it stays null until the first
    /// LoadMaterials has run.
    /// </summary>
    private ICollectionView MaterialCollectionView;
    private int _selectedMaterialIndex;
    private MaterialFilterCategory _selectedCategory;

    /// <summary>
    /// Initializes a new instance of the MaterialSidebarViewModel class.
    /// </summary>
    public MaterialSidebarViewModel(INavigator navigator, IMaterialActions materialActions,
        Func<Material, MaterialTabsViewModel.MaterialTab, MainContentViewModel> materialTabsViewModelFactory, Func<AddMaterialViewModel> addMaterialViewModelFactory)
        : base(item => navigator.TryNavigateTo(() => materialTabsViewModelFactory(item.Material, MaterialTabsViewModel.MaterialTab.Parameters)),
               navigator.TryNavigateToEmptyPage)
    {
        _navigator = navigator;
        _materialActions = materialActions;
        _addMaterialViewModelFactory = addMaterialViewModelFactory;

        AddMaterialCommand = new RelayCommand(AddMaterial);
        // Moving an item within the ObservableCollection raises CollectionChanged, which persists
        // the new order through SaveMaterialOrder.
        DropMaterialCommand = new RelayCommand<WorkParamConfigToolWPF.Utils.DragDropHelper.DropCommandParams>(p => MaterialViewModels.Move(MaterialViewModels.IndexOf((MaterialViewModel)p.Item), p.NewIndex));
        EditMaterialPropertiesCommand = new RelayCommand(() => _navigator.TryNavigateTo<MaterialPropertiesViewModel>());
        EditMaterialListLayoutCommand = new RelayCommand(() => _navigator.TryNavigateTo<MaterialListLayoutViewModel>());
        Messenger.Default.Register<MaterialChangedEvent>(this, OnMaterialChanged);
        Messenger.Default.Register<MaterialDeletedEvent>(this, OnMaterialDeleted);
        Messenger.Default.Register<WorkParametersInfoChangedMessage>(this, msg => LoadMaterials());
        Messenger.Default.Register<MaterialAddedEvent>(this, OnMaterialAdded);
        Messenger.Default.Register<TranslationsLoadedMessage>(this, msg => LoadMaterials());

        // Builds the collection and its filtered view; the MaterialFilter setter relies on the
        // view existing after this call.
        LoadMaterials();

        // Opens the material on its Parameters tab. The command is disabled for a null item, and
        // the true flag keeps the closure alive, because MvvmLight's RelayCommand otherwise holds
        // it only through a weak reference.
        ItemActionCommand = new RelayCommand<MaterialViewModel>(item => _navigator.TryNavigateTo(() => materialTabsViewModelFactory(item.Material, MaterialTabsViewModel.MaterialTab.Parameters)), item => item != null, true);
    }

    public IList<MaterialFilterCategory> FilterCategories
    {
        get { return _filterCategories; }
        set { Set(() => FilterCategories, ref _filterCategories, value); }
    }

    public MaterialFilterCategory SelectedCategory
    {
        get { return _selectedCategory; }
        set
        {
            Set(() => SelectedCategory, ref _selectedCategory, value);
            // The null check is needed because RefreshCategories sets this property during the
            // first LoadMaterials, before the collection view is created.
            MaterialCollectionView?.Refresh();
        }
    }

    private void OnMaterialChanged(MaterialChangedEvent ev)
    {
        // Matches by short name; Single throws unless exactly one loaded view model has that name.
        MaterialViewModels.Single(mvm => mvm.Material.ShortName == ev.Material.ShortName).Refresh();
    }

    private void OnMaterialDeleted(MaterialDeletedEvent msg)
    {
        // Evaluated before the reload, because LoadMaterials replaces every view model and the
        // deleted material can no longer be found afterwards.
        bool resetSelectedItem = SelectedItem is {Material: not null} && 
                                 SelectedItem.Material.ShortName == msg.Material.ShortName;

        LoadMaterials();

        if (resetSelectedItem)
        {
            SelectedItem = null;
        }
    }

    private void OnMaterialAdded(MaterialAddedEvent msg)
    {
        LoadMaterials();

        // Selects the new instance created by the reload; First throws if no material has the
        // added short name.
        SelectedItem = MaterialViewModels.First(m => m.Material.ShortName == msg.Material.ShortName);
    }

    public RelayCommand AddMaterialCommand { get; private set; }

    public RelayCommand<MaterialViewModel> ItemActionCommand { get; private set; }

    public RelayCommand<WorkParamConfigToolWPF.Utils.DragDropHelper.DropCommandParams> DropMaterialCommand { get; private set; }

    public RelayCommand EditMaterialPropertiesCommand { get; private set; }

    public RelayCommand EditMaterialListLayoutCommand { get; private set; }

    public ObservableCollection<MaterialViewModel> MaterialViewModels
    {
        get
        {
            return _materialViewModels;
        }
        private set
        {
            // Unsubscribes the old collection so a replaced list no longer writes the sort order;
            // value must be non-null for the subscription below.
            if (_materialViewModels != null) _materialViewModels.CollectionChanged -= OnMaterialCollectionChanged;
            _materialViewModels = value;
            _materialViewModels.CollectionChanged += OnMaterialCollectionChanged;
            RaisePropertyChanged(() => MaterialViewModels);
        }
    }

    private void OnMaterialCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        SaveMaterialOrder();
    }

    public void LoadMaterials()
    {
        // Categories and _filter are refreshed first, so the predicate attached below sees the
        // current filter definition.
        RefreshCategories();
        // Used as the sort key for materials missing from the stored order, which places them near
        // the current selection position.
        int previouslySelectedIndex = SelectedMaterialIndex;
        var materialViewModelsUnsorted =
            DAOFactory.MaterialDAO.GetItems().Select(
                m => new MaterialViewModel(m, _materialActions,
                                            SetSelectedItemWithoutNavigation));
        var materialSortOrder = WorkParamsInfo.Default.GetMaterialSortOrder();
        // A missing or empty stored order falls back to alphabetical order by short name.
        if (materialSortOrder is not {Count: > 0})
        {
            MaterialViewModels =
                new ObservableCollection<MaterialViewModel>(
                    materialViewModelsUnsorted.OrderBy(matVM => matVM.Material.ShortName).ToList());
        }
        else
        {
            MaterialViewModels =
                new ObservableCollection<MaterialViewModel>(
                    materialViewModelsUnsorted.OrderBy(
                        matVM =>
                        {
                            // OrderBy is stable, so a material without a stored position shares
                            // the key of the stored material at that index and keeps its DAO order
                            // relative to it. Example: stored order [A, B, C], selected index 1,
                            // new material X: the keys are A=0, B=1, X=1, C=2, giving A, B, X, C
                            // when the DAO yields B before X.
                            int index = materialSortOrder.IndexOf(matVM.Material.ShortName);
                            if (index == -1) return previouslySelectedIndex;  // material not (yet) in material order (perhaps was added in an external program) => add at current list position
                            return index;
                        }).ToList());
        }

        // The default view belongs to one collection, so a new view and filter are attached after
        // each replacement.
        MaterialCollectionView = CollectionViewSource.GetDefaultView(MaterialViewModels);
        MaterialCollectionView.Filter = MaterialFilterPredicate;
        // Persists the merged order at once, so newly found materials keep their position in later
        // loads.
        SaveMaterialOrder();
        RaisePropertyChanged(() => MaterialViewModels);
    }

    private void RefreshCategories()
    {
        OpResult<MaterialFilterDefinition> filterResult = DentalDB.DentalObjects.Utils.Utils.GetMaterialFilter(WorkParamsInfo.Default);

        // On failure the first error is thrown; if that call returns, the previous categories and
        // filter stay in place.
        if (!filterResult.Success)
        {
            filterResult.ThrowFirstError();
            return;
        }

        var filter = filterResult.Result;
        _filter = filter;
        // Each category tests a material name against its entry's regular expression, which is
        // evaluated on every call.
        FilterCategories =

            ( from item in filter.MaterialFilterList
              select new MaterialFilterCategory(item.Description,
                                                materialName => System.Text.RegularExpressions.Regex.IsMatch(materialName, item.Regexp),
                                                item.IsDefault)).ToList();

        // Null when no entry is marked as default, which lets the predicate accept every category.
        SelectedCategory = FilterCategories.FirstOrDefault(c => c.IsDefault);
    }

    public string MaterialFilter
    {
        get
        {
            return _materialFilter;
        }
        set
        {
            Set(() => MaterialFilter, ref _materialFilter, value);
            // Re-runs the predicate over every material; this requires LoadMaterials to have set
            // the view.
            MaterialCollectionView.Refresh();
        }
    }
    bool MaterialFilterPredicate(object arg)
    {
        if (_filter is null)
            return true;
        MaterialViewModel vm = (MaterialViewModel)arg;
        // A material belongs to a category only if that category is the first whose pattern
        // matches its short name. Example: categories X (pattern ^Z) then Y (pattern .*); with Y
        // selected, a material named ZR1 is hidden because X matches first, unless it is marked
        // always-show.
        bool matchesCategoryFilter = _filter.IsAlwaysShowMaterial(vm.Material.ShortName) ||
                                     SelectedCategory == null ||
                                     FilterCategories.FirstOrDefault(f =>
                                                                         f.MaterialNameBelongsToCategory(vm.Material
                                                                                                             .ShortName)) ==
                                     SelectedCategory;

        // Case-insensitive substring search on the full or short name; the empty default string
        // matches every material.
        bool matchesStringFilter = vm.Material.FullName.IndexOf(_materialFilter, StringComparison.InvariantCultureIgnoreCase) > -1 ||
                                   vm.Material.ShortName.IndexOf(_materialFilter, StringComparison.InvariantCultureIgnoreCase) > -1;
        // A material is shown only if both the category check and the text search pass.
        return matchesCategoryFilter && matchesStringFilter;
    }

    public int SelectedMaterialIndex
    {
        get { return _selectedMaterialIndex; }
        set
        {
            _selectedMaterialIndex = value;
            RaisePropertyChanged(() => SelectedMaterialIndex);
        }
    }

    public void SaveMaterialOrder()
    {
        // Walks the whole collection, not the filtered view, so hidden materials keep their
        // positions.
        List<String> materialSortOrder = [];
        foreach (MaterialViewModel materialViewModel in MaterialViewModels)
        {
            materialSortOrder.Add(materialViewModel.Material.ShortName);
        }
        WorkParamsInfo.Default.SetMaterialSortOrder(materialSortOrder);
    }

    private void AddMaterial()
    {
        // Clears the selection without navigating before opening the add page.
        SetSelectedItemWithoutNavigation(null);
        _navigator.TryNavigateTo(_addMaterialViewModelFactory);
    }

    /// <summary>
    /// Pairs a display description with a name predicate and marks whether it is the category
    /// selected after each refresh.
    /// </summary>
    public class MaterialFilterCategory
    {
        public MaterialFilterCategory(string itemDescription, Func<string, bool> materialNameBelongsToCategory, bool isDefault)
        {
            ItemDescription = itemDescription;
            MaterialNameBelongsToCategory = materialNameBelongsToCategory;
            IsDefault = isDefault;
        }

        public string ItemDescription { get; private set; }
        public Func<string, bool> MaterialNameBelongsToCategory { get; private set; }
        public bool IsDefault { get; private set; }
    }
}
