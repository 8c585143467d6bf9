/*
 * Holds the sidebar list of work types, loaded from the DAO, sorted by work name and filtered by
 * the text the user types. The base class gets the navigator's edit and empty-page callbacks. A
 * messenger registration keeps listed entries in step with WorkTypeChangedEvent messages.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using DentalDB.Base.WorkParameters.Model;
using GalaSoft.MvvmLight.Messaging;
using WorkParamConfigToolWPF.Services;
using WorkParamConfigToolWPF.Utils;

namespace WorkParamConfigToolWPF.ViewModel
{
    public class WorkTypeSidebarViewModel : SidebarViewModelBase<WorkType>
    {
        private ObservableCollection<WorkType> _workTypes;
        private string _workTypeFilter = "";
        private ICollectionView _workTypesCollectionView;

        public WorkTypeSidebarViewModel(INavigator navigator)
            : base(navigator.TryNavigateToEdit<WorkTypeEditorViewModel, WorkType>, navigator.TryNavigateToEmptyPage)
        {
            Messenger.Default.Register<WorkTypeChangedEvent>(this, OnWorkTypeChanged);
        }

        /// <summary>
        /// The editor saves a fresh copy of the work type: its name and flags are written into the
        /// list's copy, which stays in the list and selected, so the list and the restoration opened
        /// again show what was saved.
        /// </summary>
        private void OnWorkTypeChanged(WorkTypeChangedEvent ev)
        {
            // Before LoadWorkTypes runs, WorkTypes is null, so the ?. yields null and the event is
            // ignored. The same happens for a short name not in the list.
            var listed = WorkTypes?.FirstOrDefault(wt => wt.ShortName == ev.WorkType.ShortName);
            if (listed == null)
            {
                return;
            }
            listed.WorkName = ev.WorkType.WorkName;
            listed.ConnectorPossible = ev.WorkType.ConnectorPossible;
            listed.AutoConnector = ev.WorkType.AutoConnector;
            listed.ConnectorCanConnectThrough = ev.WorkType.ConnectorCanConnectThrough;
            listed.SeparateGingivaScanPossible = ev.WorkType.SeparateGingivaScanPossible;
            listed.ExcludeInMultiDieMode = ev.WorkType.ExcludeInMultiDieMode;
            listed.RequiresAdvancedModule = ev.WorkType.RequiresAdvancedModule;
            // The items show no change by themselves: refreshing the view shows the new name.
            _workTypesCollectionView?.Refresh();
        }

        public void LoadWorkTypes()
        {
            // Each call replaces the collection. The default view is therefore fetched again for
            // the new collection and the filter attached to it anew.
            this.WorkTypes = new ObservableCollection<WorkType>(Helper.DAOFactory.WorkTypeDAO.GetItems().OrderBy(wt => wt.WorkName).ToList());

            //UI Filterung für die Liste
            _workTypesCollectionView = CollectionViewSource.GetDefaultView(this.WorkTypes);
            _workTypesCollectionView.Filter = this.WorkTypeFilterPredicate;

            _workTypesCollectionView.Refresh();
        }

        public string WorkTypeFilter
        {
            get { return _workTypeFilter; }
            // The filter runs again after each change. Before the first load there is no view, and
            // only the text is stored.
            set { Set(() => WorkTypeFilter, ref _workTypeFilter, value);
                if (_workTypesCollectionView != null)
                {
                    _workTypesCollectionView.Refresh();
                }
            }
        }

        /// <summary>
        /// Case-insensitive substring match on work name or short name. The filter "cro" keeps
        /// "Crown", and an empty filter keeps every item, since IndexOf of "" returns 0.
        /// </summary>
        private bool WorkTypeFilterPredicate(object o)
        {
            WorkType t = (WorkType) o;
            return t.WorkName.IndexOf(_workTypeFilter, StringComparison.InvariantCultureIgnoreCase) > -1 ||
                   t.ShortName.IndexOf(_workTypeFilter, StringComparison.InvariantCultureIgnoreCase) > -1;
        }

        public ObservableCollection<WorkType> WorkTypes
        {
            get { return _workTypes; }
            set
            {
                _workTypes = value;
                RaisePropertyChanged(() => WorkTypes);
            }
        }
    }
}
