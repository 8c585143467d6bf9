/*
 * Hosts the custom info fields form. It focuses the short-name box and walks the visual tree once
 * the control is loaded, and walks the data grid again when it loads.
 */
using DentalConfig;
using System.Windows;
using System.Windows.Controls;

namespace WorkParamConfigToolWPF.Views
{
    /// <summary>
    /// Interaction logic for CustomInfoFields.xaml
    /// </summary>
    public partial class CustomInfoFields : UserControl
    {
        public CustomInfoFields()
        {
            InitializeComponent();
            if (ConfigBase.ApplicationSettings.AutoStyleTextBlock)
                SetResourceReference(ForegroundProperty, "BlackBrush");

            // Focus and the walk wait for Loaded, when the elements are in the visual tree. Loaded
            // can fire again after re-attachment, which repeats both.
            Loaded += (s, e) =>
            {
                tb_CIFShortName.Focus();
                VisualTreeConfigurator.Walk(this);
            };
        }

        private void loadedDataGrid(object sender, RoutedEventArgs e)
        {
            // The data grid is walked separately when it loads, covering elements it creates.
            VisualTreeConfigurator.Walk(sender as DependencyObject);
        }
    }
}
