/*
 * Code-behind for a user control whose constructor only loads the content declared in its XAML.
 */
using System.Windows.Controls;

namespace WorkParamConfigToolWPF.Views
{
    public partial class HierarchicalParameterValuesEditor : UserControl
    {
        public HierarchicalParameterValuesEditor()
        {
            this.InitializeComponent();
        }
    }
}
