// Stand-in for the DentalConfig library's TranslationsLoadedMessage, written from this program's
// calls: the messenger message that tells listeners the translation table was (re)loaded.
using GalaSoft.MvvmLight.Messaging;

namespace DentalConfig
{
    public class TranslationsLoadedMessage : MessageBase
    {
    }
}
