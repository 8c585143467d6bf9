/*
 * Abstract bases for content pages that create or edit data. They add an observable edit-mode flag
 * and require subclasses to implement committing. The generic form adds entry points for editing a
 * given model, starting an add, and exposing the model being worked on.
 */
using GalaSoft.MvvmLight;

namespace WorkParamConfigToolWPF.ViewModel
{
    public abstract class CreateAndEditDataViewModel : MainContentViewModel
    {
        private bool _isInEditMode;

        public bool IsInEditMode
        {
            get => _isInEditMode;
            set
            {
                _isInEditMode = value;
                RaisePropertyChanged(() => IsInEditMode);
            }
        }

        /// <summary>
        /// Redeclared abstract so that every create/edit page must supply its own commit logic.
        /// </summary>
        protected override abstract bool CommitChanges();
    }

    public abstract class CreateAndEditDataViewModel<TModel> : CreateAndEditDataViewModel
    {
        public abstract void ShowEdit(TModel target);
        public abstract void ShowAdd();

        public abstract TModel Model { get; }
    }
}
