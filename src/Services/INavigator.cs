using System;
using WorkParamConfigToolWPF.ViewModel;

namespace WorkParamConfigToolWPF.Services
{
    /// <summary>
    /// Moves the main window from one main content to the next and switches its sidebar.
    /// </summary>
    public interface INavigator
    {
        void SetMainWindow(WorkParamsConfigToolViewModel mainWindow);

        /// <summary>Opens the edit screen of the view model for the given model.</summary>
        bool TryNavigateToEdit<TViewModel, TModel>(TModel model) where TViewModel : CreateAndEditDataViewModel<TModel>;

        /// <summary>Opens the add screen of the view model.</summary>
        bool TryNavigateToAdd<TViewModel, TModel>() where TViewModel : CreateAndEditDataViewModel<TModel>;

        bool TryNavigateTo<T>() where T : MainContentViewModel;

        bool TryNavigateTo(Func<MainContentViewModel> viewModelFactory, object args = null);

        bool TryNavigateToEmptyPage();

        bool TryNavigateToPreviousPage();

        bool TryNavigateToSidebar<T>() where T : ISidebarViewModelBase;
    }
}
