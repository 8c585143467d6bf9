/*
 * Shows the current hint, which arrives as a Hint message through the default messenger, and opens
 * the hint's link on command.
 */
using DentalConfig;
using DentalConfig.Utils;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

namespace WorkParamConfigToolWPF.ViewModel
{
    public class Hint
    {
        public string Text { get; set; }
        public string URL { get; set; }
    }

    public class HintViewModel : ViewModelBase
    {
        private string _url;
        private string _hintText;

        public HintViewModel()
        {
            OpenWikiCommand = new RelayCommand(OpenWiki);
            Messenger.Default.Register<Hint>(this, UpdateHint);
        }

        public RelayCommand OpenWikiCommand { get; private set; }
        
        public string HintText {
            get => _hintText; 
            set
            {
                string translatedValue = value;

                // Text runs through TryTranslate before it is stored, so a hint may carry a
                // translation key instead of display text.
                ConfigBase.Translation.TryTranslate(translatedValue, ref translatedValue);

                Set(() => HintText, ref _hintText, translatedValue);
            }
        }

        private void UpdateHint(Hint hint)
        {
            HintText = hint.Text;
            // The link is stored without validation; OpenWiki checks it only when the command
            // runs.
            _url = hint.URL;
        }

        private void OpenWiki()
        {
            // Only links under a fixed wiki prefix are opened as given; an empty or other link
            // falls back to a general application page.
            if (string.IsNullOrWhiteSpace(_url) || !_url.StartsWith("https://wiki.welnodor.com/wiki/"))
            {
                ProcessFactory.Start("https://wiki.welnodor.com/wiki/index.php/DentalDB_Application");
            }
            else
            {
                ProcessFactory.Start(_url);
            }
        }
    }
}
