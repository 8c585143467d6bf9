/*
 * Code-behind for a user control; its constructor just loads the content declared in XAML.
 */
using System.Windows.Controls;

namespace WorkParamConfigToolWPF.Views
{
    public partial class MaterialConfigurationPropertyEditor : UserControl
    {
        public MaterialConfigurationPropertyEditor()
        {
            this.InitializeComponent();
        }
    }
}
