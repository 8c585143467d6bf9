using System.Windows;
using System.Windows.Controls;

namespace WorkParamConfigToolWPF.Views
{
    public partial class MaterialListLayout : UserControl
    {
        /// <summary>
        /// Foreground styling and the tree walk follow InitializeComponent, so the elements built
        /// by XAML already exist.
        /// </summary>
        public MaterialListLayout()
        {
            InitializeComponent();

            // Auto-Style used to allow better default "forgets"
            if (DentalConfig.ConfigBase.ApplicationSettings.AutoStyleTextBlock)
                this.SetResourceReference(Control.ForegroundProperty, "BlackBrush");

            // Walk the visual tree
            DentalConfig.VisualTreeConfigurator.Walk(this);
        }
    }
}
