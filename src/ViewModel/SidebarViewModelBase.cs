/*
 * Base for sidebar view models whose selected item drives the main content through two navigation
 * delegates from the derived class. Setting SelectedItem navigates to the item, or to the empty
 * page when null, and rolls the selection back when navigation is refused. ClearSelectedItem and
 * SetSelectedItemWithoutNavigation change the selection without navigating.
 */
using System;
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Threading;
using GalaSoft.MvvmLight;

namespace WorkParamConfigToolWPF.ViewModel
{
    public abstract class SidebarViewModelBase<T> : ViewModelBase, ISidebarViewModelBase
        where T : class
    {
        private readonly Func<T, bool> _tryNavigateToItem;
        private readonly Func<bool> _tryNavigateToEmpty;
        private T _selectedItem;

        protected SidebarViewModelBase(Func<T, bool> tryNavigateToItem, Func<bool> tryNavigateToEmpty)
        {
            _tryNavigateToItem = tryNavigateToItem;
            _tryNavigateToEmpty = tryNavigateToEmpty;
        }

        /// <summary>
        /// Navigation reruns for the current selection and its refusal is ignored, so the selection
        /// stays as it is.
        /// </summary>
        public void NavigateToDefaultMainContent()
        {
            if (_selectedItem != null)
            {
                _tryNavigateToItem(_selectedItem);
            }
            else
            {
                _tryNavigateToEmpty();
            }
        }

        public void ClearSelectedItem()
        {
            _selectedItem = null;
            RaisePropertyChanged(() => SelectedItem);
        }

        public T SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                // T is only constrained to class, so == compares references, and an equal but
                // distinct instance still navigates.
                if (_selectedItem == value)
                    return;

                var oldItem = _selectedItem;
                _selectedItem = value;
                RaisePropertyChanged(() => SelectedItem);

                // A cleared selection navigates to the empty page. When navigation is refused, the
                // previous item is restored later at ContextIdle priority, so the list control
                // finishes its own selection change first and then reflects the rollback.
                if (!(_selectedItem == null ? _tryNavigateToEmpty() : _tryNavigateToItem(_selectedItem)))
                {
                    (Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher).BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
                    {
                        // The field is written directly so the rollback triggers no further
                        // navigation.
                        _selectedItem = oldItem;
                        RaisePropertyChanged(() => SelectedItem);
                    }));
                }
            }
        }

        /// <summary>
        /// Unlike the setter, this always raises the notification, even for the same item.
        /// </summary>
        protected void SetSelectedItemWithoutNavigation(T item)
        {
            _selectedItem = item;
            RaisePropertyChanged(() => SelectedItem);
        }
    }
}
