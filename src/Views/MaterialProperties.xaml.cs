/*
 * Code-behind for the material properties editor: it applies the shared styling and tree
 * configuration, focuses the short-name box whenever it loads, and tells its view model about
 * committed grid edits.
 */
using System.Windows;
using System.Windows.Controls;
using WorkParamConfigToolWPF.ViewModel;

namespace WorkParamConfigToolWPF.Views
{
    public partial class MaterialProperties : UserControl
    {
        public MaterialProperties()
        {
            InitializeComponent();

            // Auto-Style used to allow better default "forgets"
            if (DentalConfig.ConfigBase.ApplicationSettings.AutoStyleTextBlock)
                this.SetResourceReference(Control.ForegroundProperty, "BlackBrush");

            // Walk the visual tree
            DentalConfig.VisualTreeConfigurator.Walk(this);

            // This runs on every Loaded, so focus returns to the short-name box each time the view
            // is loaded again.
            this.Loaded += (s, e) =>
            {
                tb_PropertyShortName.Focus();
            };
        }

        /// <summary>
        /// Applies the same walk to a sender that loads after construction.
        /// </summary>
        private void loadedDataGrid(object sender, RoutedEventArgs e)
        {
            DentalConfig.VisualTreeConfigurator.Walk(sender as DependencyObject);
        }

        private void dgMaterialProperties_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            // Cancelled edits are ignored, and a DataContext of another type is skipped, so only
            // committed cell edits flag the view model as changed.
            if (e.EditAction == DataGridEditAction.Commit)
            {
                MaterialPropertiesViewModel mpvm = this.DataContext as MaterialPropertiesViewModel;
                if (mpvm != null)
                    mpvm.SetIsChanged(true);
            }
        }
    }
}
