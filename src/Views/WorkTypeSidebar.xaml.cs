/*
 * Code-behind for the work type sidebar. It optionally applies the shared foreground brush. On
 * load it focuses the filter box, subscribes to FocusSearchBox messages to refocus it on request,
 * and runs VisualTreeConfigurator over the view.
 */
using System.Windows;
using System.Windows.Controls;
using DentalConfig;
using GalaSoft.MvvmLight.Messaging;
using WorkParamConfigToolWPF.ViewModel;

namespace WorkParamConfigToolWPF.Views
{
    public partial class WorkTypeSidebar : UserControl
    {
        public WorkTypeSidebar()
        {
            InitializeComponent();

            if (ConfigBase.ApplicationSettings.AutoStyleTextBlock)
            {
                SetResourceReference(Control.ForegroundProperty, "BlackBrush");
            }

            // The focus-request registration happens on every Loaded, replacing the one from an
            // earlier load.
            Loaded += (s, e) =>
            {
                tb_FilterWorkTypes.Focus();
                // Unregistering by this instance first prevents repeated loads from stacking
                // several handlers that would each focus the box.
                Messenger.Default.Unregister<FocusSearchBox>(this);
                Messenger.Default.Register<FocusSearchBox>(this, msg => tb_FilterWorkTypes.Focus());
                VisualTreeConfigurator.Walk(this);
            };
        }
    }
}
