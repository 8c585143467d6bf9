using System.Windows.Controls;
using DentalConfig;

namespace WorkParamConfigToolWPF.Views
{
    /// <summary>
    /// Interaction logic for MaterialListLayout.xaml
    /// </summary>
    public partial class MaterialListLayout : UserControl
    {
        /// <summary>
        /// Applies the shared foreground brush only when the setting asks for it, then walks the
        /// tree to configure the children.
        /// </summary>
        public MaterialListLayout()
        {
            InitializeComponent();
            if (ConfigBase.ApplicationSettings.AutoStyleTextBlock)
            {
                SetResourceReference(ForegroundProperty, "BlackBrush");
            }
            VisualTreeConfigurator.Walk(this);
        }
    }
}
