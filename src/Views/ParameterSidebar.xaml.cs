/*
 * User control whose parameter filter box gets keyboard focus on load and again whenever a
 * FocusSearchBox message is sent.
 */
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using WorkParamConfigToolWPF.ViewModel;
using DentalConfig;

namespace WorkParamConfigToolWPF.Views
{
    /// <summary>
    /// Interaction logic for ParameterSidebar.xaml
    /// </summary>
    public partial class ParameterSidebar : UserControl
    {
        public ParameterSidebar()
        {
            InitializeComponent();
            if (ConfigBase.ApplicationSettings.AutoStyleTextBlock)
            {
                // A resource reference, unlike a plain value, follows later changes to the
                // BlackBrush resource.
                SetResourceReference(ForegroundProperty, "BlackBrush");
            }
            Loaded += (s, e) =>
            {
                tb_FilterParameters.Focus();
                // Loaded can fire more than once, so unregistering first keeps a single focus
                // handler.
                Messenger.Default.Unregister<FocusSearchBox>(this);
                Messenger.Default.Register<FocusSearchBox>(this, msg => tb_FilterParameters.Focus());
                VisualTreeConfigurator.Walk(this);
            };
        }
    }
}
