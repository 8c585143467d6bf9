/*
 * Sidebar that lists all work parameters sorted by description and filtered by ParameterFilter.
 * The list is reloaded from the parameter DAO on load and whenever a parameter added, changed or
 * deleted message arrives. Deleting from the list removes the parameter through the business
 * object service and clears display entries for it or its dependent parameters. Every reload
 * creates a new sorted list, so the default collection view and its filter are set up again for
 * that list.
 */
using DentalConfig;
using DentalDB.Base.WorkParameters.Model.Treatment.Parameters;
using DentalDB.DentalObjects.Model.Treatment.Parameters.Dependent;
using DentalGUIHelper;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using WorkParamConfigToolWPF.Services;
using WorkParamConfigToolWPF.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;

namespace WorkParamConfigToolWPF.ViewModel
{
    public class ParameterSidebarViewModel : SidebarViewModelBase<AParameter>
    {
        private readonly Func<AddWorkParameterViewModel> _addWorkParameterViewModelFactory;
        private readonly INavigator _navigator;
        private readonly IUserInteractionService _userInteractionService;
        private readonly BusinessObjectService _businessObjectService;
        private readonly IParameterDisplayManager _parameterDisplayManager;

        /// <summary>
        /// The base receives a callback that builds an edit view model for a given parameter and
        /// navigates to it, together with the empty-page navigation.
        /// </summary>
        public ParameterSidebarViewModel(Func<AddWorkParameterViewModel> addWorkParameterViewModelFactory,
                                         Func<AParameter, EditWorkParameterViewModel> editWorkParameterViewModelFactory,
                                         INavigator navigator, IUserInteractionService userInteractionService, BusinessObjectService businessObjectService, IParameterDisplayManager parameterDisplayManager)
            :  base(p => navigator.TryNavigateTo(() => editWorkParameterViewModelFactory(p)),
                    navigator.TryNavigateToEmptyPage)
        {
            _addWorkParameterViewModelFactory = addWorkParameterViewModelFactory;
            _navigator = navigator;
            _userInteractionService = userInteractionService;
            _businessObjectService = businessObjectService;
            _parameterDisplayManager = parameterDisplayManager;
            AddParameterCommand = new RelayCommand(AddParameter, false);
            DeleteParameterFromListCommand = new RelayCommand<object>(DeleteParameterFromList);

            // Each of these messages triggers a reload from the DAO.
            Messenger.Default.Register<ParameterAddedEvent>(this, OnParameterAdded);
            Messenger.Default.Register<ParameterChangedEvent>(this, OnParameterChanged);
            Messenger.Default.Register<ParameterDeletedEvent>(this, OnParameterDeleted);
        }


        public void LoadParameters()
        {
            LoadParametersCore();

            // calls PropertyChanged event, so effeictively navigates to blank page
            SelectedItem = null;
        }

        /// <summary>
        /// Clearing the filter refreshes the view so the newly added parameter is not hidden by an
        /// old search text.
        /// </summary>
        private void OnParameterAdded(ParameterAddedEvent ev)
        {
            LoadParametersCore();
            ParameterFilter = "";
        }

        private void OnParameterChanged(ParameterChangedEvent ev)
        {
            LoadParametersCore();
        }

        /// <summary>
        /// The reload creates new parameter objects, so the selection is carried across by short
        /// name. If the deleted parameter was the selected one, the selection is cleared instead.
        /// Either way the main content is then reset through the base class.
        /// </summary>
        private void OnParameterDeleted(ParameterDeletedEvent ev)
        {
            string selectedParameter = null;
            if (SelectedItem != null)
            {
                if (ev.Parameter.Equals(SelectedItem))
                {
                    SelectedItem = null;
                }
                else
                {
                    selectedParameter = SelectedItem.ShortName;
                }
            }
            LoadParametersCore();

            if (selectedParameter != null)
            {
                SelectedItem = Parameters.SingleOrDefault(x => x.ShortName == selectedParameter);
            }
            NavigateToDefaultMainContent();
        }

        public RelayCommand AddParameterCommand { get; private set; }
        public RelayCommand<object> DeleteParameterFromListCommand { get; private set; }

        /// <summary>
        /// The selection is cleared without the navigation a selection change would cause, and then
        /// the add page is opened.
        /// </summary>
        private void AddParameter()
        {
            SetSelectedItemWithoutNavigation(null);
            _navigator.TryNavigateTo(_addWorkParameterViewModelFactory);
        }

        /// <summary>
        /// Arguments that are not an AParameter are ignored. Deletion and display cleanup run only
        /// after the user confirms, with the hourglass shown for the duration.
        /// </summary>
        private void DeleteParameterFromList(object parameter)
        {
            if (parameter is AParameter clickedParameter && _userInteractionService.ConfirmDangerousOperation())
            {
                using (new DentalGUIHelper.HourGlassHolder())
                {
                    _businessObjectService.DeleteParameter(clickedParameter);
                    DeleteParameterDisplayOptions(clickedParameter);
                }
            }
        }

        /// <summary>
        /// For a textual parameter, its own display entry and those of every parameter in its
        /// dependent subtrees are deleted. For an enumerative numeric parameter, only the dependent
        /// subtrees are cleared. Other parameter types have no display entries removed.
        /// </summary>
        private void DeleteParameterDisplayOptions(DentalDB.Base.WorkParameters.Model.Treatment.Parameters.AParameter parameter)
        {
            if (parameter is TextualParameter textualParameter)
            {
                _parameterDisplayManager.GetEntry(textualParameter).Delete();
                foreach (var param in textualParameter.DependentParameterList.SelectMany(x => x.GetParametersInSubtree()))
                {
                    _parameterDisplayManager.GetEntry(param).Delete();
                }
            }
            else if (parameter is NumericParameterEnumerative numericParameter)
            {
                foreach (var param in numericParameter.DependentParameters.SelectMany(x => x.GetParametersInSubtree()))
                {
                    _parameterDisplayManager.GetEntry(param).Delete();
                }
            }
        }

        /// <summary>
        /// The setter stores a copy sorted by description, so the order of the assigned list is not
        /// kept.
        /// </summary>
        public IList<AParameter> Parameters
        {
            get => _parameters;
            private set
            {
                _parameters = value
                    .OrderBy(x => x.Description)
                    .ToList();
                RaisePropertyChanged(() => Parameters);
            }
        }
        private IList<AParameter> _parameters;

        #region Filter
        private ICollectionView _parameterCollectionView;

        /// <summary>
        /// Refreshing the view re-applies the predicate at once. The null check covers changes made
        /// before the first load.
        /// </summary>
        public string ParameterFilter
        {
            get => _parameterFilter;
            set
            {
                Set(() => ParameterFilter, ref _parameterFilter, value);
                _parameterCollectionView?.Refresh();
            }
        }
        private string _parameterFilter = "";


        /// <summary>
        /// Case-insensitive substring match on description or short name. An empty filter matches
        /// every item because IndexOf returns 0 for an empty string. For example, "ab" matches a
        /// short name "XAB1".
        /// </summary>
        private bool ParameterFilterPredicate(object arg)
        {
            AParameter parameter = (AParameter)arg;
            return parameter.Description.IndexOf(_parameterFilter, StringComparison.InvariantCultureIgnoreCase) > -1
                || parameter.ShortName.IndexOf(_parameterFilter, StringComparison.InvariantCultureIgnoreCase) > -1;
        }

        #endregion filter

        /// <summary>
        /// GetDefaultView returns a different view for each new list instance, so the filter is
        /// attached again after every load.
        /// </summary>
        private void LoadParametersCore()
        {
            Parameters = Helper.DAOFactory.WorkParameterDAO.GetItems();
            _parameterCollectionView = CollectionViewSource.GetDefaultView(Parameters);
            _parameterCollectionView.Filter = ParameterFilterPredicate;
            _parameterCollectionView.Refresh();
        }
    }
}
