/*
 * Two Messenger message types: MaterialImagesChanged carries no data, while
 * AddMaterialImageDialogResult carries the path of the file picked in the image dialog.
 */
using GalaSoft.MvvmLight.Messaging;

namespace WorkParamConfigToolWPF.Views
{
    public class MaterialImagesChanged : MessageBase
    {
        public MaterialImagesChanged()
        {
        }
    }

    public class AddMaterialImageDialogResult : MessageBase
    {
        public string Filename { get; set; }

        public AddMaterialImageDialogResult()
        {
        }
    }
}
