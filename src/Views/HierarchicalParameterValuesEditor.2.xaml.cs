using System.Windows.Controls;

namespace WorkParamConfigToolWPF.Views
{
    /// <summary>
    /// Interaction logic for HierarchicalParameterValuesEditor.xaml
    /// </summary>
    public partial class HierarchicalParameterValuesEditor : UserControl
    {
        /// <summary>
        /// Layout and bindings come from the XAML; this constructor only loads that markup.
        /// </summary>
        public HierarchicalParameterValuesEditor()
        {
            // Must run first; named elements from the XAML are null until it returns.
            InitializeComponent();
        }
    }
}
