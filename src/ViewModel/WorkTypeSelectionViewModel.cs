/*
 * Builds a grouped checklist of work types and reports how the user's ticks differ from a given
 * earlier state. The constructor sorts the work types and asks the business object service for
 * groups. It then creates one item for each work type named in each group, with its first tick
 * taken from isActive. GetWorkTypeSelectionChanges later compares each item's tick with
 * wasSelected.
 */
using System.Collections.Generic;
using System.Linq;
using DentalConfig;
using DentalDB.Base.WorkParameters.Model;
using DentalDB.DentalObjects.Utils;
using GalaSoft.MvvmLight;
using WorkParamConfigToolWPF.Services;
using WorkParamConfigToolWPF.Utils;

namespace WorkParamConfigToolWPF.ViewModel
{
    public class WorkTypeSelectionViewModel : ViewModelBase
    {
        /// <summary>
        /// One difference found by GetWorkTypeSelectionChanges: the work type and whether it was
        /// ticked on or off.
        /// </summary>
        public class SelectionChangeItem
        {
            public enum ChangeType
            {
                Add,
                Remove,
            }

            public ChangeType Type;
            public WorkType AffectedWorkType;
        }

        public WorkTypeSelectionViewModel(IList<WorkType> allWorkTypes, System.Func<WorkType, bool> isActive, BusinessObjectService businessObjectService)
        {
            // Groups list their members by short name, and filtering sortedWorkTypes keeps the
            // sorted order inside every group. A work type in two groups gets two items; one in no
            // group gets no item.
            List<WorkType> sortedWorkTypes = allWorkTypes.Sort().ToList();

            // The outer List and the inner ToList build every item at once. isActive is therefore
            // called here, once per item, and not on later reads.
            WorkTypeGroups = new List<WorkTypeGroupViewModel>(
                businessObjectService
                    .GetWorkTypeGroups(sortedWorkTypes)
                    .Select(wtg =>
                        {
                            string displayName = ConfigBase.Translation[wtg.Id];
                            var workTypesOfGroup = sortedWorkTypes.Where(workType => wtg.WorkTypeList.Contains(workType.ShortName));
                            return new WorkTypeGroupViewModel(displayName, workTypesOfGroup.Select(workType => new WorkTypeSelectorItemViewModel(workType, isActive(workType))).ToList());
                        }));
        }

        public IList<WorkTypeGroupViewModel> WorkTypeGroups { get; private set; }

        public IList<SelectionChangeItem> GetWorkTypeSelectionChanges(System.Func<WorkType, bool> wasSelected)
        {
            // Each item is checked in turn. Ticked before but not now gives Remove, not ticked
            // before but ticked now gives Add, and unchanged gives null, which the Where drops. A
            // work type listed in two groups can yield two entries.
            return WorkTypeGroups.SelectMany(wtg => wtg.AvailableRestorations)
                .Select(workTypeSelector =>
                {
                    WorkType workType = workTypeSelector.WorkType;
                    bool wasSelectedBefore = wasSelected(workType);
                    bool isSelectedNow = workTypeSelector.IsSelected;

                    if (wasSelectedBefore && !isSelectedNow)
                    {
                        return new SelectionChangeItem { Type = SelectionChangeItem.ChangeType.Remove, AffectedWorkType = workType };
                    }

                    if (!wasSelectedBefore && isSelectedNow)
                    {
                        return new SelectionChangeItem { Type = SelectionChangeItem.ChangeType.Add, AffectedWorkType = workType };
                    }

                    return null;
                })
                .Where(sci => sci != null)
                .ToList();
        }
    }

    public class WorkTypeGroupViewModel
    {
        public WorkTypeGroupViewModel(string name, IList<WorkTypeSelectorItemViewModel> items)
        {
            AvailableRestorations = items;
            Name = name;
        }

        public string Name { get; private set; }

        public IList<WorkTypeSelectorItemViewModel> AvailableRestorations { get; private set; }
    }

    public class WorkTypeSelectorItemViewModel : ViewModelBase
    {
        private bool _isSelected;

        public WorkTypeSelectorItemViewModel(WorkType workType, bool isSelected)
        {
            _isSelected = isSelected;
            WorkType = workType;
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            // Broadcast true also sends the change through the MvvmLight messenger. Set does
            // nothing when the value is unchanged.
            set { Set(() => IsSelected, ref _isSelected, value, true);}
        }

        public WorkType WorkType { get; private set; }
    }
}
