/*
 * Shows a source image and its compressed version side by side for the user to compare. A splitter
 * position between 0 and 1 controls how wide the source column is. Each headline shows that
 * image's size after re-encoding it as PNG. The two choose commands record the picked image in
 * ChosenImage and confirm the dialog, while Close rejects it. The dialog host must set
 * DialogControl before any command runs.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Microsoft.Win32;
using WorkParamConfigToolWPF.Services;
using WorkParamConfigToolWPF.Utils;
using DentalConfig;

namespace WorkParamConfigToolWPF.ViewModel
{
    public class CompressedImageComparerViewModel : DialogViewModel
    {
        /// <summary>
        /// Pixel width that the splitter fraction is scaled against to get SourceImageColumnWidth.
        /// </summary>
        private const int IMAGE_WIDTH = 400;

        private float _comparisonSplitterPosition;
        private int _sourceImageColumnWidth;

        private Image _sourceImage;
        private Image _compressedImage;

        private string _sourceImageHeadline;
        private string _compressedImageHeadline;

        private IDialogControl _dialogControl;

        public CompressedImageComparerViewModel(Image sourceImage, Bitmap compressedImage)
        {
            // If either image is null, the constructor stops here, so no headlines are set and
            // every command stays null.
            if (sourceImage == null || compressedImage == null) return;

            ComparisonSplitterPosition = 0.5f;
            SourceImage = sourceImage;
            CompressedImage = compressedImage;

            // The byte count shown is the size of the image re-encoded as PNG in memory, not the
            // size of any file it came from.
            using (var memoryStream = new MemoryStream())
            {
                SourceImage.Save(memoryStream, ImageFormat.Png);
                SourceImageHeadline = string.Format(ViewHelper.GetTranslation("WorkParamConfigToolWPF.CompressedImageComparer.SourceImageHeadline"), Helper.BytesToString(memoryStream.Length));
            }

            using (var memoryStream = new MemoryStream())
            {
                CompressedImage.Save(memoryStream, ImageFormat.Png);
                CompressedImageHeadline = string.Format(ViewHelper.GetTranslation("WorkParamConfigToolWPF.CompressedImageComparer.CompressedImageHeadline"), Helper.BytesToString(memoryStream.Length));
            }

            InitializeCommands();
        }

        public Image ChosenImage { get; private set; }

        public float ComparisonSplitterPosition
        {
            get { return _comparisonSplitterPosition; }
            set
            {
                // Clamps to [0, 1] and then derives the column width. For example, 0.5 gives
                // round(400 × 0.5) = 200 pixels, and 1.4 is clamped to 1, giving 400.
                _comparisonSplitterPosition = (value < 0) ? 0 : (value > 1) ? 1 : value;
                SourceImageColumnWidth = (int)Math.Round(IMAGE_WIDTH * _comparisonSplitterPosition);

                RaisePropertyChanged(() => ComparisonSplitterPosition);
            }
        }
        public int SourceImageColumnWidth
        {
            get { return _sourceImageColumnWidth; }
            set
            {
                _sourceImageColumnWidth = value;
                RaisePropertyChanged(() => SourceImageColumnWidth);
            }
        }

        public Image SourceImage
        {
            get { return _sourceImage; }
            set
            {
                _sourceImage = value;
                RaisePropertyChanged(() => SourceImage);
            }
        }
        public Image CompressedImage
        {
            get { return _compressedImage; }
            set
            {
                _compressedImage = value;
                RaisePropertyChanged(() => CompressedImage);
            }
        }

        public string SourceImageHeadline
        {
            get { return _sourceImageHeadline; }
            set
            {
                _sourceImageHeadline = value;
                RaisePropertyChanged(() => SourceImageHeadline);
            }
        }
        public string CompressedImageHeadline
        {
            get { return _compressedImageHeadline; }
            set
            {
                _compressedImageHeadline = value;
                RaisePropertyChanged(() => CompressedImageHeadline);
            }
        }

        public override string Title => ConfigBase.Translation["WorkParamConfigToolWPF.CompressedImageComparer.Headline"];
        /// <summary>
        /// Write-only: the dialog host injects the control that Close and the choose commands use
        /// to end the dialog.
        /// </summary>
        public override IDialogControl DialogControl { set => _dialogControl = value; }
        public override bool ShowDefaultActions => false;

        public RelayCommand CloseCommand { get; private set; }

        public RelayCommand ShowFullSourceImageCommand { get; private set; }
        public RelayCommand ShowFullCompressedImageCommand { get; private set; }

        public RelayCommand ChooseSourceImageCommand { get; private set; }
        public RelayCommand ChooseCompressedImageCommand { get; private set; }


        private void InitializeCommands()
        {
            CloseCommand = new RelayCommand(Close);

            // The fixed positions 0.97 and 0.03 give source column widths of 388 and 12 pixels,
            // leaving a sliver of the other image visible.
            ShowFullSourceImageCommand = new RelayCommand(() => { ComparisonSplitterPosition = .97f; }, true);
            ShowFullCompressedImageCommand = new RelayCommand(() => { ComparisonSplitterPosition = .03f; }, true);

            ChooseSourceImageCommand = new RelayCommand(ChooseSourceImage);
            ChooseCompressedImageCommand = new RelayCommand(ChooseCompressedImage);
        }

        private void Close()
        {
            _dialogControl.Reject();
        }

        private void ChooseSourceImage()
        {
            // ChosenImage is set before Confirm, so whoever handles the confirmation can already
            // read it. After Close it stays null.
            ChosenImage = SourceImage;
            _dialogControl.Confirm();
        }

        private void ChooseCompressedImage()
        {
            ChosenImage = CompressedImage;
            _dialogControl.Confirm();
        }
    }
}
