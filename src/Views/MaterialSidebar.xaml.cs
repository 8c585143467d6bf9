/*
 * Code-behind for the material sidebar: each time it loads, it focuses the material filter box,
 * subscribes again to FocusSearchBox messages so they can focus it later, and configures its
 * visual tree.
 */
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using System.Windows.Controls;
using WorkParamConfigToolWPF.ViewModel;

namespace WorkParamConfigToolWPF.Views
{
    public partial class MaterialSidebar : UserControl
    {
        public MaterialSidebar()
        {
            InitializeComponent();

            // Auto-Style used to allow better default "forgets"
            if (DentalConfig.ConfigBase.ApplicationSettings.AutoStyleTextBlock)
                this.SetResourceReference(Control.ForegroundProperty, "BlackBrush");

            this.Loaded += (s, e) =>
            {
                tb_FilterMaterials.Focus();

                // Removing this view's earlier registration first keeps repeated loads from
                // stacking handlers, so one message gives one focus call.
                Messenger.Default.Unregister<WorkParamConfigToolWPF.ViewModel.FocusSearchBox>(this);
                Messenger.Default.Register<WorkParamConfigToolWPF.ViewModel.FocusSearchBox>(this, (WorkParamConfigToolWPF.ViewModel.FocusSearchBox msg) =>
                        {
                            tb_FilterMaterials.Focus();
                        });


                // Here the walk runs on each load rather than once in the constructor.
                DentalConfig.VisualTreeConfigurator.Walk(this);
            };

        }
    }
}
