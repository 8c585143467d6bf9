using System.Windows;
using System.Windows.Controls;
using WorkParamConfigToolWPF.Utils;
using GalaSoft.MvvmLight.Messaging;
using System.Windows.Threading;
using DentalConfig;

namespace WorkParamConfigToolWPF.Views
{
    /// <summary>
    /// Interaction logic for MaterialEditor.xaml
    /// </summary>
    public partial class MaterialEditor : UserControl
    {
        public MaterialEditor()
        {
            InitializeComponent();
            if (ConfigBase.ApplicationSettings.AutoStyleTextBlock)
            {
                SetResourceReference(ForegroundProperty, "BlackBrush");
            }
            Loaded += (s, e) =>
            {
                // Registered on Loaded rather than in the constructor, so navigation messages are
                // only handled once the tab control and grids exist.
                Messenger.Default.Register<NavigationHelper>(this, (msg) => HelpUserNavigate());
                tb_MaterialShortName.Focus();
            };
            VisualTreeConfigurator.Walk(this);
        }

        /// <summary>
        /// Data grid rows are generated after the constructor's walk, so the grid is walked again
        /// when it loads.
        /// </summary>
        private void loadedDataGrid(object sender, System.Windows.RoutedEventArgs e)
        {
            VisualTreeConfigurator.Walk(sender as DependencyObject);
        }

        /// <summary>
        /// Picks the tab that matches what the user can edit next: categories before parameter
        /// values are enabled, otherwise the parameter values tab.
        /// </summary>
        private void HelpUserNavigate()
        {
            // If the categories table is enabled but the parameter values table is not, switch to the categories tab
            bool dataGridParameterValuesIsEnabled = dgParameterValues.IsEnabled;
            bool dataGridCategoriesIsEnabled = dgCategories.IsEnabled;

            if (dataGridCategoriesIsEnabled && !dataGridParameterValuesIsEnabled)
            {
                _tabControl.SelectedIndex = 1;
                // Focus is queued at Input priority so it runs after the tab switch has rendered
                // the categories tab; focusing immediately would target a control not yet shown.
                Dispatcher.Invoke(new System.Action(() => tbNewCategory.Focus()), DispatcherPriority.Input);

            }
            // Checked separately so an enabled parameter values table always wins and selects tab
            // 0.
            if (dataGridParameterValuesIsEnabled)
            {
                _tabControl.SelectedIndex = 0;
            }
        }

    }
}
