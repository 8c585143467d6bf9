/*
 * Base for dialog view models: subclasses give a title, accept the hosting dialog control and say
 * whether default actions are shown.
 */
using GalaSoft.MvvmLight;
using WorkParamConfigToolWPF.Services;

namespace WorkParamConfigToolWPF.ViewModel
{
    public abstract class DialogViewModel : ViewModelBase
    {
        public abstract string Title { get; }
        public abstract IDialogControl DialogControl { set; }
        public abstract bool ShowDefaultActions { get; }

        private bool _canSave;
        public bool CanSave
        {
            get => _canSave;
            // Only subclasses may change CanSave, and Set raises a property change only when the
            // value actually differs.
            protected set => Set(() => CanSave, ref _canSave, value);
        }
    }
}
