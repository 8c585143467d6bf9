/*
 * WPF user control code-behind whose only work is loading its XAML-defined layout.
 */
using System.Windows.Controls;

namespace WorkParamConfigToolWPF.Views
{
    /// <summary>
    /// Interaction logic for TextualParameterValueDialogView.xaml
    /// </summary>
    public partial class TextualParameterValueDialogView : UserControl
    {
        public TextualParameterValueDialogView()
        {
            // Without this call, the XAML-declared content is never built.
            this.InitializeComponent();
        }
    }
}
