/*
 * Code-behind for the work type editor. It optionally applies the shared foreground brush and,
 * once loaded, focuses the short-name box. It runs VisualTreeConfigurator over the whole view and,
 * through the second handler, over the subtree of whichever element raised the event.
 */
using System.Windows;
using System.Windows.Controls;
using DentalConfig;
using GalaSoft.MvvmLight.Messaging;
using WorkParamConfigToolWPF.ViewModel;

namespace WorkParamConfigToolWPF.Views
{
    public partial class WorkTypeEditor : UserControl
    {
        public WorkTypeEditor()
        {
            InitializeComponent();

            if (ConfigBase.ApplicationSettings.AutoStyleTextBlock)
            {
                SetResourceReference(Control.ForegroundProperty, "BlackBrush");
            }

            Loaded += (s, e) =>
            {
                tb_WorkTypeShortName.Focus();
                VisualTreeConfigurator.Walk(this);
            };
        }

        private void loadedWorkParamTables(object sender, RoutedEventArgs e)
        {
            // If the sender is not a DependencyObject, the cast yields null and that is what gets
            // walked.
            VisualTreeConfigurator.Walk(sender as DependencyObject);
        }
    }
}
