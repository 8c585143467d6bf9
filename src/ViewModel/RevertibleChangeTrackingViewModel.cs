/*
 * Base for editor view models that track unsaved edits and commit or revert them through two
 * abstract hooks. IsChanged is the shared state: each change to it broadcasts an IsContentChanged
 * message, refreshes Title and gates SaveCommand through CanSave. TryRejectChanges asks about
 * pending changes and reports whether the editor may be left.
 */
using System;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using WorkParamConfigToolWPF.Utils;

namespace WorkParamConfigToolWPF.ViewModel
{
    public abstract class RevertibleChangeTrackingViewModel : ViewModelBase
    {
        private bool _isChanged;
        private string _title;

        public RelayCommand SaveCommand { get; private set; }

        protected RevertibleChangeTrackingViewModel()
        {
            SaveCommand = new RelayCommand(
                () => AcceptChanges(),
                CanSave,
                true
            );
        }

        public bool TryRejectChanges()
        {
            var success = true;
            ConfirmClose(
                () => { success = true; },
                () => { success = false; }
            );
            // success holds whatever the last callback run by ConfirmClose assigned; if none runs
            // before ConfirmClose returns, it stays true.
            return success;
        }

        private void ConfirmClose(Action onSuccess, Action onCancel)
        {
            if (!IsChanged)
            {
                onSuccess();
                return;
            }

            // The first action saves and calls onSuccess only if the commit worked, otherwise
            // onCancel. The second reverts and then calls onSuccess. onCancel is passed on as the
            // third.
            ViewHelper.HandleUnsavedChanges(() =>
                {
                    if (AcceptChanges())
                    {
                        onSuccess();
                        return;
                    }

                    // fails for some reason
                    onCancel();
                },
                () =>
                {
                    RejectChanges();
                    onSuccess();
                }, onCancel
            );
        }

        public bool AcceptChanges()
        {
            IsChanged = false;
            bool result = CommitChanges();
            // This runs after the commit, so it overrides any flag CommitChanges left behind:
            // success ends unchanged, and failure marks the editor changed again.
            IsChanged = !result;

            if (result)
                OnAfterSave();

            return result;
        }

        protected abstract bool CommitChanges();

        public void RejectChanges()
        {
            IsChanged = false;
            RevertChanges();
            // The flag is cleared again so the editor ends unchanged even if RevertChanges set
            // IsChanged.
            IsChanged = false;
        }

        protected abstract void RevertChanges();

        public bool IsChanged
        {
            get
            {
                return _isChanged;
            }
            protected set
            {
                // Returning early stops the message and notifications from repeating. Title is
                // raised too because its getter depends on IsChanged.
                if (IsChanged == value)
                    return;

                _isChanged = value;
                Messenger.Default.Send(new IsContentChanged { IsChanged = value });

                RaisePropertyChanged(() => IsChanged);
                RaisePropertyChanged(() => Title);
            }
        }


        public string Title
        {
            get
            {
                // For example, a stored title of Materials reads as Materials* while changes are
                // pending.
                return IsChanged ? _title + "*" : _title;
            }
            protected set
            {
                var title = value;
                DentalConfig.ConfigBase.Translation.TryTranslate(title, ref title);
                _title = title;
                RaisePropertyChanged(() => Title);
            }
        }

        protected virtual bool CanSave()
        {
            return IsChanged;
        }

        protected virtual void OnAfterSave()
        {
        }
    }
}
