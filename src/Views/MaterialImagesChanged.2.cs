using GalaSoft.MvvmLight.Messaging;

namespace WorkParamConfigToolWPF.Views
{
    /// <summary>
    /// Empty marker message; its type alone signals that a material's image set changed.
    /// </summary>
    public class MaterialImagesChanged : MessageBase
    {
    }
}
