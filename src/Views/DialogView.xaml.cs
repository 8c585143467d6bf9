/*
 * Shows a DialogViewModel in a window and lets that view model close it. On load the window hands
 * itself to the view model as its IDialogControl, and Confirm, Reject or the OK button set
 * DialogResult.
 */
using System.Windows;
using WorkParamConfigToolWPF.Services;
using WorkParamConfigToolWPF.ViewModel;

namespace WorkParamConfigToolWPF.Views
{
    /// <summary>
    /// Window hosting a dialog view model with optional default actions.
    /// </summary>
    public partial class DialogView : Window, IDialogControl
    {
        public DialogView()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // DataContext must already be a DialogViewModel when Loaded fires, or this cast
            // throws.
            var viewModel = (DialogViewModel)DataContext;
            viewModel.DialogControl = this;
            defaultButtons.Visibility = viewModel.ShowDefaultActions ? Visibility.Visible : Visibility.Collapsed;
        }

        private void onOkClicked(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        public void Confirm()
        {
            DialogResult = true;
        }

        public void Reject()
        {
            DialogResult = false;
        }
    }
}
