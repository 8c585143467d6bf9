/*
 * Holds the state of a single-text input dialog: the entered value, a translated headline and an
 * optional window width. CanSave is derived from the value.
 */
using GalaSoft.MvvmLight;
using WorkParamConfigToolWPF.Utils;

namespace WorkParamConfigToolWPF.ViewModel
{
    public class ValueInputViewModel : ViewModelBase
    {
        public int? WindowWidth
        {
            get => _windowWidth;
            set
            {
                _windowWidth = value;
                RaisePropertyChanged(() => WindowWidth);
            }
        }

        public string Value
        {
            get => _value;
            set
            {
                _value = value;
                RaisePropertyChanged(() => Value);
                // CanSave depends on Value, so it is re-announced whenever the value changes.
                RaisePropertyChanged(() => CanSave);
            }
        }

        public string Headline
        {
            get => _headline;
            set
            {
                // Takes a translation key and stores the translated text, so the getter never
                // returns the key itself.
                _headline = ViewHelper.GetTranslation(value);
                RaisePropertyChanged(() => Headline);
            }
        }

        /// <summary>
        /// Both null and empty input disable saving.
        /// </summary>
        public bool CanSave    => !string.IsNullOrEmpty(Value);

        private int? _windowWidth;
        private string _value;
        private string _headline;
    }
}
