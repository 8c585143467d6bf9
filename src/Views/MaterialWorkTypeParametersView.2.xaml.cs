using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using WorkParamConfigToolWPF.ViewModel;

namespace WorkParamConfigToolWPF.Views
{
    /// <summary>
    /// Interaction logic for MaterialWorkTypeParametersView.xaml
    /// </summary>
    public partial class MaterialWorkTypeParametersView : UserControl
    {
        public MaterialWorkTypeParametersView()
        {
            InitializeComponent();
            Loaded += MaterialWorkTypeParametersView_Loaded;
        }

        /// <summary>
        /// Detaches itself so the FocusSearchBox registration happens only once even if the view is
        /// loaded again.
        /// </summary>
        private void MaterialWorkTypeParametersView_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= MaterialWorkTypeParametersView_Loaded;
            Messenger.Default.Register<FocusSearchBox>(this, msg => tb_FilterParameters.Focus());
        }

        /// <summary>
        /// Marks the request handled so focusing an item does not make the surrounding scroll
        /// viewer jump to it.
        /// </summary>
        private void ItemsControl_RequestBringIntoView(object sender, System.Windows.RequestBringIntoViewEventArgs e)
        {
            e.Handled = true;
        }
    }
}
