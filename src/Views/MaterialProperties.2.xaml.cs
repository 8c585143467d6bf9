using System.Windows;
using System.Windows.Controls;
using WorkParamConfigToolWPF.ViewModel;
using DentalConfig;

namespace WorkParamConfigToolWPF.Views
{
    /// <summary>
    /// Interaction logic for MaterialProperties.xaml
    /// </summary>
    public partial class MaterialProperties : UserControl
    {
        public MaterialProperties()
        {
            InitializeComponent();

            if (ConfigBase.ApplicationSettings.AutoStyleTextBlock)
            {
                SetResourceReference(ForegroundProperty, "BlackBrush");
            }
            VisualTreeConfigurator.Walk(this);

            // Focus waits for Loaded because a control cannot take focus before it is in the
            // visual tree.
            Loaded += (s, e) => tb_PropertyShortName.Focus();
        }

        private void loadedDataGrid(object sender, System.Windows.RoutedEventArgs e)
        {
            VisualTreeConfigurator.Walk(sender as DependencyObject);
        }

        /// <summary>
        /// Only committed edits mark the view model as changed; cancelled edits leave the flag
        /// untouched.
        /// </summary>
        private void dgMaterialProperties_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            if (e.EditAction == DataGridEditAction.Commit)
            {
                // Pattern match skips the flag silently when the DataContext is not the expected
                // view model.
                if (DataContext is MaterialPropertiesViewModel vm)
                {
                    vm.SetIsChanged(true);
                }
            }
        }
    }
}
