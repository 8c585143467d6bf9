using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using WorkParamConfigToolWPF.ViewModel;
using DentalConfig;

namespace WorkParamConfigToolWPF.Views
{
    /// <summary>
    /// Interaction logic for MaterialSidebar.xaml
    /// </summary>
    public partial class MaterialSidebar : UserControl
    {
        public MaterialSidebar()
        {
            InitializeComponent();
            if (ConfigBase.ApplicationSettings.AutoStyleTextBlock)
            {
                SetResourceReference(ForegroundProperty, "BlackBrush");
            }
            // Focus, registration and the tree walk all wait until the sidebar is loaded. Each
            // Loaded raises another registration for the same message type.
            Loaded += (s, e) =>
            {
                tb_FilterMaterials.Focus();
                Messenger.Default.Register<FocusSearchBox>(this, msg => tb_FilterMaterials.Focus());
                VisualTreeConfigurator.Walk(this);
            };
        }
    }
}
