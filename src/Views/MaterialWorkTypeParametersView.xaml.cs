/*
 * Code-behind for the work-type parameters view: from its first load onward, each FocusSearchBox
 * message focuses the parameter filter box. It also blocks bring-into-view requests from its
 * items.
 */
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using System.Windows.Controls;
using WorkParamConfigToolWPF.ViewModel;

namespace WorkParamConfigToolWPF.Views
{
    public partial class MaterialWorkTypeParametersView : UserControl
    {
        public MaterialWorkTypeParametersView()
        {
            InitializeComponent();
            Loaded += MaterialWorkTypeParametersView_Loaded;
        }

        private void MaterialWorkTypeParametersView_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler removes itself at once, so the Messenger registration below is made only
            // on the first load.
            Loaded -= MaterialWorkTypeParametersView_Loaded;

            Messenger.Default.Register<WorkParamConfigToolWPF.ViewModel.FocusSearchBox>(this, (WorkParamConfigToolWPF.ViewModel.FocusSearchBox msg) =>
            {
                tb_FilterParameters.Focus();
            });
        }

        private void ItemsControl_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            // Marking the request handled stops it from bubbling up to enclosing scroll viewers,
            // so they do not scroll to the element that raised it.
            e.Handled = true;
        }
    }
}
