/*
 * Dialog window code-behind with an OK handler that accepts the dialog.
 */
using System.Windows;

namespace WorkParamConfigToolWPF.Views
{
    public partial class MaterialDesignDialogView : Window
    {
        public MaterialDesignDialogView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Setting DialogResult closes a window shown with ShowDialog and returns true to its
        /// caller.
        /// </summary>
        private void onOkClicked(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
