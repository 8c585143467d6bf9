/*
 * Holds the state of a selection dialog that shows the keys of a dictionary and returns the value
 * of the chosen key. The title and description are translated once in the constructor. CanSave
 * depends on the looked-up value rather than on the key.
 */
using GalaSoft.MvvmLight;
using System.Collections.Generic;
using System.Linq;
using WorkParamConfigToolWPF.Utils;

namespace WorkParamConfigToolWPF.ViewModel
{
    public class ValueListInputViewModel<T> : ViewModelBase
    {
        public ValueListInputViewModel(string titleTranslationKey, string descriptionTranslationKey, Dictionary<string, T> possibleValues, int? windowWidth = null)
        {
            _possibleValuesInternal = possibleValues;

            Title = ViewHelper.GetTranslation(titleTranslationKey);
            Description = ViewHelper.GetTranslation(descriptionTranslationKey);
            // The listed keys follow the dictionary's enumeration order.
            PossibleValues = possibleValues.Select(pv => pv.Key).ToList();
            WindowWidth = windowWidth;
        }

        public string SelectedKey
        {
            get => _selectedKey;
            set
            {
                _selectedKey = value;
                RaisePropertyChanged(() => SelectedKey);
                RaisePropertyChanged(() => CanSave);
            }
        }

        public T SelectedValue
        {
            get
            {
                if (SelectedKey == null)
                {
                    return default(T);
                }

                // An unknown key leaves result at default(T), the same result as having no
                // selection.
                _possibleValuesInternal.TryGetValue(SelectedKey, out T result);
                return result;
            }
        }

        public string Title { get; private set; }

        public string Description { get; private set; }

        public IList<string> PossibleValues { get; private set; }

        public int? WindowWidth { get; private set; }

        /// <summary>
        /// Saving is blocked whenever the selected value equals default(T). For example, with T as
        /// int and a dictionary entry "B" mapped to 0, selecting "B" leaves CanSave false.
        /// </summary>
        public bool CanSave => !object.Equals(SelectedValue, default(T));

        private string _selectedKey;
        private readonly Dictionary<string, T> _possibleValuesInternal;
    }
}
