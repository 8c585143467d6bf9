/*
 * Message sent through the messenger that carries one flag saying whether content changed.
 */
namespace WorkParamConfigToolWPF.ViewModel
{
    public class IsContentChanged : GalaSoft.MvvmLight.Messaging.MessageBase
    {
        public bool IsChanged { get; set; }
    }
}
