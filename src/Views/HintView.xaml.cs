/*
 * Code-behind for a user control that loads its XAML and then takes its data context from the
 * enclosing window's view model.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using WorkParamConfigToolWPF.ViewModel;

namespace WorkParamConfigToolWPF.Views
{
    /// <summary>
    /// Interaction logic for HintView.xaml
    /// </summary>
    public partial class HintView : UserControl
    {
        public HintView()
        {
            InitializeComponent();
            // Resolves HintViewModel on the nearest ancestor Window's DataContext, replacing the
            // context this control would otherwise inherit.
            Binding b = new Binding("DataContext.HintViewModel");
            b.RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(Window), 1);
            this.SetBinding(FrameworkElement.DataContextProperty, b);
        }
    }
}
