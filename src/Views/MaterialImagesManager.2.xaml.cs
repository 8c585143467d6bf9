using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Win32;
using WorkParamConfigToolWPF.Utils;
using WorkParamConfigToolWPF.ViewModel;
using DentalConfig;

namespace WorkParamConfigToolWPF.Views
{
    /// <summary>
    /// Sent to whoever handles adding images; the view only picks the file and never loads it
    /// itself.
    /// </summary>
    public class AddMaterialImageDialogResult : MessageBase
    {
        public string Filename { get; set; }
    }

    /// <summary>
    /// Interaction logic for MaterialImagesManager.xaml
    /// </summary>
    public partial class MaterialImagesManager : UserControl
    {
        public MaterialImagesManager()
        {
            InitializeComponent();
            if (ConfigBase.ApplicationSettings.AutoStyleTextBlock)
            {
                SetResourceReference(ForegroundProperty, "BlackBrush");
            }
            VisualTreeConfigurator.Walk(this);
            Loaded += OnLoaded;
        }

        /// <summary>
        /// Unsubscribes at once so a reload does not attach a second ListChanged handler. The
        /// DataContext must already be a MaterialImagesManagerViewModel here, otherwise the cast
        /// throws.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Loaded -= OnLoaded;
            // auto scroll to last added item
            var materialImagesManagerViewModel = (MaterialImagesManagerViewModel)DataContext;
            materialImagesManagerViewModel.CustomImages.ListChanged += CustomImagesOnListChanged;
        }

        private void CustomImagesOnListChanged(object sender, ListChangedEventArgs e)
        {
            // Only additions scroll; newly added items are assumed to land at the end, so the last
            // item is brought into view.
            if (e.ListChangedType == ListChangedType.ItemAdded)
                imagesList.ScrollIntoView(imagesList.Items[imagesList.Items.Count - 1]);
        }

        public void btnAddImage_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new()
            {
                Filter = "Image files(*.png;*.xaml)|*.png;*.xaml",
                Title = "Image file selection",
            };

            // ShowDialog returns a nullable bool; only an explicit true means a file was chosen,
            // so cancel or close sends nothing.
            if (openFileDialog.ShowDialog() == true)
            {
                Messenger.Default.Send(new AddMaterialImageDialogResult
                {
                    Filename = openFileDialog.FileName
                });
            }
        }
    }
}
