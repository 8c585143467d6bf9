/*
 * Code-behind for a user control whose constructor only loads its XAML-declared content.
 */
using System.Windows;
using System.Windows.Controls;

namespace WorkParamConfigToolWPF.Views
{
    public partial class ParameterDisplayOptionsView : UserControl
    {
        public ParameterDisplayOptionsView()
        {
            InitializeComponent();
        }
    }
}
