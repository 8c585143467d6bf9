/*
 * Code-behind for the material editor: it applies the shared text styling and visual-tree
 * configuration, focuses the short-name box on load, and answers each NavigationHelper message by
 * selecting the tab that fits which grids are enabled.
 */
using DentalConfig;
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using System.Windows.Controls;
using WorkParamConfigToolWPF.Utils;


namespace WorkParamConfigToolWPF.Views
{
    public partial class MaterialEditor : System.Windows.Controls.UserControl
    {
        public MaterialEditor()
        {
            this.InitializeComponent();

            // Auto-Style used to allow better default "forgets"
            if (DentalConfig.ConfigBase.ApplicationSettings.AutoStyleTextBlock)
                this.SetResourceReference(Control.ForegroundProperty, "BlackBrush");

            // Registers on Loaded, keyed to this view, replacing the registration of an earlier
            // load. Each NavigationHelper message then re-runs HelpUserNavigate.
            this.Loaded += (s, e) =>
            {
                Messenger.Default.Unregister<WorkParamConfigToolWPF.Utils.NavigationHelper>(this);
                Messenger.Default.Register < WorkParamConfigToolWPF.Utils.NavigationHelper >
                           (this, (WorkParamConfigToolWPF.Utils.NavigationHelper msg) =>
                           {
                               HelpUserNavigate();
                           });
                tb_MaterialShortName.Focus();

            };

            VisualTreeConfigurator.Walk(this);
        }

        /// <summary>
        /// Repeats the configuration walk over the sender's own subtree, so an element that loads
        /// after construction gets the same treatment.
        /// </summary>
        private void loadedDataGrid(object sender, RoutedEventArgs e)
        {
            VisualTreeConfigurator.Walk(sender as DependencyObject);
        }

        /// <summary>
        /// The two checks exclude each other, because the first needs dgParameterValues disabled
        /// and the second needs it enabled. When both grids are disabled, the selected tab stays as
        /// it is.
        /// </summary>
        private void HelpUserNavigate()
        {
            if (dgCategories.IsEnabled && !dgParameterValues.IsEnabled)
            {
                _tabControl.SelectedIndex = 1;
                // Invoke at ApplicationIdle priority waits until higher-priority dispatcher work
                // is done, so the focus call runs after the tab switch has been processed.
                Dispatcher.Invoke(() =>
                {
                    tbNewCategory.Focus();
                }, System.Windows.Threading.DispatcherPriority.ApplicationIdle);
            }

            if (dgParameterValues.IsEnabled)
            {
                _tabControl.SelectedIndex = 0;
            }
        }
    }
}
