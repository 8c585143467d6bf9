/*
 * Code-behind for the material image list: after its first load it follows the view model's
 * CustomImages list and scrolls to the end when an item is added. Its add button lets the user
 * pick an image file and passes the path on as an AddMaterialImageDialogResult message.
 */
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Win32;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using WorkParamConfigToolWPF.ViewModel;

namespace WorkParamConfigToolWPF.Views
{
    public partial class MaterialImagesManager : UserControl
    {
        public MaterialImagesManager()
        {
            InitializeComponent();

            // Auto-Style used to allow better default "forgets"
            if (DentalConfig.ConfigBase.ApplicationSettings.AutoStyleTextBlock)
                this.SetResourceReference(Control.ForegroundProperty, "BlackBrush");

            // Walk the visual tree
            DentalConfig.VisualTreeConfigurator.Walk(this);

            // Subscribe when actually loaded.
            this.Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Detaching here means the subscription below happens only once, even if the control
            // is loaded again.
            this.Loaded -= OnLoaded;

            // DataContext must already be a MaterialImagesManagerViewModel when Loaded fires,
            // because this is a direct cast.
            MaterialImagesManagerViewModel viewModel = (MaterialImagesManagerViewModel)DataContext;
            viewModel.CustomImages.ListChanged += CustomImagesOnListChanged;
        }

        private void CustomImagesOnListChanged(object sender, ListChangedEventArgs e)
        {
            // Only additions scroll; removals, edits and resets leave the scroll position
            // unchanged.
            if (e.ListChangedType == ListChangedType.ItemAdded)
            {
                // Scroll new item into view.
                imagesList.ScrollIntoView(imagesList.Items[imagesList.Items.Count - 1]);
            }
        }

        public void btnAddImage_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "Image files(*.png;*.xaml)|*.png;*.xaml";
            dlg.Title = "Image file selection";

            // ShowDialog returns a nullable bool, so cancelling or closing the dialog sends no
            // message.
            if (dlg.ShowDialog() == true)
            {
                Messenger.Default.Send(new AddMaterialImageDialogResult
                {
                    Filename = dlg.FileName
                });
            }
        }
    }
}
