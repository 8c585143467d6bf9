using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using DentalDB.Base.WorkParameters.Model.Materials;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using WorkParamConfigToolWPF.Services;
using WorkParamConfigToolWPF.Utils;
using WorkParamConfigToolWPF.Views;

namespace WorkParamConfigToolWPF.ViewModel
{
    /// <summary>
    /// Lists the material images of the configuration, adds the picked image files and removes
    /// images. Every change is stored at once and announced with MaterialImagesChanged.
    /// </summary>
    public class MaterialImagesManagerViewModel : ViewModelBase
    {
        /// <summary>Pictures wider than this are offered in a smaller version.</summary>
        private const int MAX_IMAGE_WIDTH = 400;

        private readonly IUserInteractionService _userInteractionService;

        public MaterialImagesManagerViewModel(IUserInteractionService userInteractionService)
        {
            _userInteractionService = userInteractionService;
            CustomImages = new BindingList<MaterialImage>(Helper.DAOFactory.MaterialImageDAO.GetItems().ToList());
            RemoveImageCommand = new RelayCommand<MaterialImage>(RemoveImage);
            Messenger.Default.Register<AddMaterialImageDialogResult>(this, msg => AddImage(msg.Filename));
        }

        public BindingList<MaterialImage> CustomImages { get; private set; }

        public RelayCommand<MaterialImage> RemoveImageCommand { get; private set; }

        /// <summary>
        /// Stores the file as an image named after it; an image of that name is replaced. A wide
        /// picture is first offered beside a smaller version, and the one the user chooses is stored.
        /// </summary>
        public void AddImage(string fileName)
        {
            byte[] data = File.ReadAllBytes(fileName);
            if (Path.GetExtension(fileName).Equals(".png", StringComparison.OrdinalIgnoreCase))
            {
                data = ChooseImageData(data);
                if (data == null)
                    return;
            }

            var name = Path.GetFileNameWithoutExtension(fileName);
            var image = new MaterialImage(name, name, data);
            Helper.DAOFactory.MaterialImageDAO.Save(image);
            var existing = CustomImages.IndexOf(image);
            if (existing >= 0)
                CustomImages[existing] = image;
            else
                CustomImages.Add(image);
            Messenger.Default.Send(new MaterialImagesChanged());
        }

        /// <summary>Removes the image; one that materials use only after the user confirms.</summary>
        public void RemoveImage(MaterialImage image)
        {
            if (image == null)
                return;
            var usedBy = Helper.DAOFactory.MaterialDAO.GetItems().Where(m => m.ImageName == image.Name).ToList();
            if (usedBy.Count > 0 && !_userInteractionService.Confirm(
                    string.Format(ViewHelper.GetTranslation(TranslationKeys.CONFIRM_DELETE_USED_MATERIAL_IMAGE), string.Join(", ", usedBy.Select(m => m.FullName)))))
                return;

            Helper.DAOFactory.MaterialImageDAO.DeleteItem(image);
            CustomImages.Remove(image);
            Messenger.Default.Send(new MaterialImagesChanged());
        }

        /// <summary>The PNG bytes to store, or null when the user closed the comparison.</summary>
        private byte[] ChooseImageData(byte[] data)
        {
            using (var source = Image.FromStream(new MemoryStream(data)))
            {
                if (source.Width <= MAX_IMAGE_WIDTH)
                    return data;

                var height = Math.Max(1, source.Height * MAX_IMAGE_WIDTH / source.Width);
                using (var compressed = new Bitmap(source, new Size(MAX_IMAGE_WIDTH, height)))
                {
                    var comparer = new CompressedImageComparerViewModel(source, compressed);
                    if (!_userInteractionService.ShowDialog(comparer) || comparer.ChosenImage == null)
                        return null;
                    if (comparer.ChosenImage == source)
                        return data;
                    using (var stream = new MemoryStream())
                    {
                        comparer.ChosenImage.Save(stream, ImageFormat.Png);
                        return stream.ToArray();
                    }
                }
            }
        }
    }
}
