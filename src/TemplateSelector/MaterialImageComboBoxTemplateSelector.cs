/*
 * Chooses a collapsed template for the combo box's closed selection box and an expanded one for
 * drop-down entries.
 */
using System.Windows;
using System.Windows.Controls;

namespace WorkParamConfigToolWPF.TemplateSelector
{
    public class MaterialImageComboBoxTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var contentPresenter = (ContentPresenter)container;
            // Only the presenter of the closed box has the ComboBox itself as its templated
            // parent, so drop-down items get the expanded template. FindResource throws if a key
            // is not found.
            return contentPresenter.TemplatedParent is ComboBox
                ? (DataTemplate)contentPresenter.FindResource("imageComboItemCollapsed")
                : (DataTemplate)contentPresenter.FindResource("imageComboItemExpanded");
        }
    }
}
