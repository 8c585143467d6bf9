using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace WorkParamConfigToolWPF.Views
{
    /// <summary>
    /// Interaction logic for HintView.xaml
    /// </summary>
    public partial class HintView : UserControl
    {
        /// <summary>
        /// Takes its DataContext from the enclosing Window's HintViewModel, so the view only works
        /// when hosted inside a Window whose own DataContext exposes that property.
        /// </summary>
        public HintView()
        {
            InitializeComponent();
            // bind hint view model
            SetBinding(DataContextProperty, new Binding("DataContext.HintViewModel")
            { 
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(Window), 1)
            });
        }
    }
}
