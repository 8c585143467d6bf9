/*
 * Builds a dialog that asks for which work types a parameter should get restoration-specific
 * defaults. It wraps a WorkTypeSelectionViewModel and hands the user's choice back through the
 * confirm or cancel callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DentalConfig;
using DentalDB.Base.WorkParameters.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using WorkParamConfigToolWPF.Services;

namespace WorkParamConfigToolWPF.ViewModel
{
    public class AddRestorationSpecificDefaultsViewModel : ViewModelBase
    {
        public AddRestorationSpecificDefaultsViewModel(IEnumerable<WorkType> availableWorkTypes, Func<WorkType, bool> hasSpecificValue, Action<IEnumerable<Tuple<WorkType, bool>>> confirmCallback, Action cancelCallback, string parameterDisplayName, BusinessObjectService businessObjectService)
        {
            WorkTypeSelectionViewModel = new WorkTypeSelectionViewModel(availableWorkTypes.ToList(), hasSpecificValue, businessObjectService);
            // Passes one tuple per restoration in every group, unselected ones included with
            // false, so the callback can tell removals from additions. The sequence is lazy LINQ
            // and reads IsSelected only when the callback enumerates it.
            ConfirmCommand = new RelayCommand(() => confirmCallback(WorkTypeSelectionViewModel.WorkTypeGroups.SelectMany(wtg => wtg.AvailableRestorations).Select(workTypeItem => Tuple.Create(workTypeItem.WorkType, workTypeItem.IsSelected))), true);
            CancelCommand = new RelayCommand(cancelCallback, false);

            // Inserts parameterDisplayName into the translated headline template as its first
            // format argument.
            Headline = string.Format(ConfigBase.Translation["WorkParamConfigToolWPF.MaterialWorkTypeParameters.AddRestorationSpecificDefaultsHeadline"], parameterDisplayName);
        }

        public WorkTypeSelectionViewModel WorkTypeSelectionViewModel { get; private set; }

        public RelayCommand ConfirmCommand { get; private set; }
        public RelayCommand CancelCommand { get; private set; }
        public string Headline { get; private set; }
    }
}
