/*
 * Switches the main content and sidebar of the main window, which must first be registered with
 * SetMainWindow, since every property access checks for it. Each switch first calls
 * TryRejectChanges on the current content and does nothing if that returns false. After a switch
 * it shows an hourglass, adjusts the sidebar for certain view model types, and sends an
 * UpdateHeadline message with the new headline. The CurrentMainContent setter keeps one step of
 * history, the previous content with its arguments, which TryNavigateToPreviousPage replays.
 */
using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using WorkParamConfigToolWPF.Utils;
using WorkParamConfigToolWPF.ViewModel;

namespace WorkParamConfigToolWPF.Services
{
    /// <summary>
    /// This class implements a simple navigator which can be used to navigate from one <see cref="MainContentViewModel"/> to the next in a wizard-like navigation mode. The navigator remembers
    /// the previously viewed <see cref="MainContentViewModel"/> together with its navigation arguments and allows to navigate back to it.
    /// </summary>
    internal class Navigator : INavigator
    {
        private WorkParamsConfigToolViewModel _mainWindow;

        public Navigator()
        {
            // Contents of these types are shown with the sidebar removed (set to null).
            _viewsWithoutSidebar = new HashSet<Type>
            {
                typeof(CustomInfoFieldsViewModel),
                typeof(TreatmentParameterEditorViewModel)
            };

            // Contents of these types keep the sidebar but clear its selection. Any other type
            // leaves the sidebar as it is.
            _viewsWithSidebarButWithoutSelection = new HashSet<Type>
            {
                typeof(MaterialListLayoutViewModel),
                typeof(MaterialPropertiesViewModel)
            };
        }

        public void SetMainWindow(WorkParamsConfigToolViewModel mainWindow)
        {
            _mainWindow = mainWindow;
        }

        /// <inheritdoc />
        public bool TryNavigateToEdit<TViewModel, TModel>(TModel model) where TViewModel : CreateAndEditDataViewModel<TModel>
        {
            // The model is compared by reference. If the same model is already open for editing,
            // nothing is done and true is returned.
            if (!(CurrentMainContent is TViewModel currentViewModel && currentViewModel.IsInEditMode && (object)currentViewModel.Model == (object)model))
            {
                if (CurrentMainContent.TryRejectChanges())
                {
                    ViewHelper.ShowHourGlassUntilIdle();
                    // SetMainContent goes through the CurrentMainContent setter, so the page being
                    // left becomes the previous page with null current arguments.
                    SetMainContent<TViewModel>().ShowEdit(model);
                    Messenger.Default.Send(new UpdateHeadline(CurrentMainContent.Headline));
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        /// <inheritdoc />
        public bool TryNavigateToAdd<TViewModel, TModel>() where TViewModel : CreateAndEditDataViewModel<TModel>
        {
            // A view model of this type that is already in add mode is left alone and reported as
            // success.
            if (!(CurrentMainContent is TViewModel vm && !vm.IsInEditMode))
            {
                if (CurrentMainContent.TryRejectChanges())
                {
                    ViewHelper.ShowHourGlassUntilIdle();
                    SetMainContent<TViewModel>().ShowAdd();
                    // Unlike edit, add clears the sidebar selection, since no existing item is
                    // being shown.
                    CurrentSidebar.ClearSelectedItem();
                    Messenger.Default.Send(new UpdateHeadline(CurrentMainContent.Headline));
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        public bool TryNavigateTo<T>() where T : MainContentViewModel
        {
            // The check is exact type equality, so only CreateAndEditDataViewModel itself is
            // rejected here.
            if (typeof(T) == typeof(CreateAndEditDataViewModel))
            {
                throw new Exception("Use the other overload to navigate to view-models of type 'CreateAndEditDataViewModel'");
            }
            // The instance comes from the SimpleIoc container. With null arguments, OnNavigatedTo
            // is not called.
            return TryNavigateTo(() => SimpleIoc.Default.GetInstance<T>(), null);
        }

        public bool TryNavigateTo(Func<MainContentViewModel> viewModelFactory, object args)
        {
            // The factory is invoked before TryRejectChanges, so the view model is created even
            // when the switch is refused.
            return TryNavigateTo(viewModelFactory.Invoke(), args);
        }

        private bool TryNavigateTo(MainContentViewModel viewModel, object args)
        {
            if (CurrentMainContent.TryRejectChanges())
            {
                ViewHelper.ShowHourGlassUntilIdle();
                // The setter moves the old content and its arguments into PreviousMainContent and
                // PreviousArgs.
                CurrentMainContent = viewModel;

                // OnNavigatedTo is only called when there are arguments and the content implements
                // INavigationAware.
                if (args != null)
                {
                    (CurrentMainContent as INavigationAware)?.OnNavigatedTo(args);
                }

                // This must follow the assignment above, because the setter resets CurrentArgs to
                // null.
                CurrentArgs = args;

                if (_viewsWithoutSidebar.Contains(CurrentMainContent.GetType()))
                {
                    CurrentSidebar = null;
                }
                else if (_viewsWithSidebarButWithoutSelection.Contains(CurrentMainContent.GetType()))
                {
                    CurrentSidebar?.ClearSelectedItem();
                }
                (CurrentMainContent as IShowableViewModel)?.Show();
                Messenger.Default.Send(new UpdateHeadline(CurrentMainContent.Headline));
                return true;
            }

            return false;
        }

        public bool TryNavigateToEmptyPage()
        {
            if (CurrentMainContent.TryRejectChanges())
            {
                SetMainContent<EmptyViewModel>();
                Messenger.Default.Send(new UpdateHeadline(CurrentMainContent.Headline));
                CurrentSidebar?.ClearSelectedItem();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Going back also passes through the setter, so the page being left becomes the new
        /// previous page. For example, after A then B, going back shows A with its arguments and
        /// stores B, so a second call returns to B.
        /// </summary>
        public bool TryNavigateToPreviousPage()
        {
            if (PreviousMainContent is null)
            {
                return false;
            }
            return TryNavigateTo(PreviousMainContent, PreviousArgs);
        }

        public bool TryNavigateToSidebar<T>() where T : ISidebarViewModelBase
        {
            // Switching happens only when there is no sidebar or it is of another exact type.
            // Otherwise true is returned at once.
            if (CurrentSidebar is null || CurrentSidebar.GetType() != typeof(T))
            {
                if (CurrentMainContent.TryRejectChanges())
                {
                    ViewHelper.ShowHourGlassUntilIdle();
                    CurrentSidebar = SimpleIoc.Default.GetInstance<T>();
                    // The new sidebar is then asked to select its own default main content.
                    CurrentSidebar.NavigateToDefaultMainContent();
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Resolves the view model from the container and routes it through the setter so history
        /// is kept.
        /// </summary>
        private TViewModel SetMainContent<TViewModel>() where TViewModel : MainContentViewModel
        {
            CurrentMainContent = SimpleIoc.Default.GetInstance<TViewModel>();
            return (TViewModel) CurrentMainContent;
        }

        MainContentViewModel CurrentMainContent
        {
            get
            {
                AssertMainWindow();
                return _mainWindow.CurrentMainContent;
            }
            set
            {
                AssertMainWindow();
                // The outgoing content is read from the main window before the new value is
                // stored; it keeps the arguments it was shown with.
                PreviousMainContent = CurrentMainContent;
                // Arguments belong to the content they were shown with and move with it into the
                // previous slot.
                PreviousArgs = CurrentArgs;
                CurrentArgs = null;
                _mainWindow.CurrentMainContent = value;
            }
        }

        MainContentViewModel PreviousMainContent { get; set; }
        object PreviousArgs { get; set; }
        object CurrentArgs { get; set; }

        ISidebarViewModelBase CurrentSidebar
        {
            get
            {
                AssertMainWindow();
                return _mainWindow.CurrentSidebar;
            }
            set
            {
                AssertMainWindow();
                _mainWindow.CurrentSidebar = value;
            }
        }

        private void AssertMainWindow()
        {
            // Every getter and setter calls this, so any navigation before SetMainWindow throws.
            if(_mainWindow == null) {
                throw new Exception("Do not use navigation methods before the Navigator is initialised (i.e. after main window is initialised).");
            }    
        }
        
        private readonly HashSet<Type> _viewsWithoutSidebar;
        private readonly HashSet<Type> _viewsWithSidebarButWithoutSelection;
    }
}
