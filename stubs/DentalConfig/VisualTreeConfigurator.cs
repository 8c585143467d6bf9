// Stand-in for the DentalConfig library's VisualTreeConfigurator, written from this program's calls:
// views carry translation keys as their texts, and the walk replaces each key by its translation.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace DentalConfig
{
    public static class VisualTreeConfigurator
    {
        /// <summary>
        /// Walks the element and everything below it (logical children, visual children such as a
        /// DataGrid's built rows, context menus, tool tips and DataGrid column headers). Each string
        /// Content, Header, Text (TextBlock, Run) and ToolTip that was set in markup or code, not bound
        /// and not a list's data item, and that is a key of ConfigBase.Translation is replaced by its
        /// translation. Walking again changes nothing more. A null element is ignored.
        /// </summary>
        public static void Walk(DependencyObject root)
        {
            if (root == null)
                return;
            var visited = new HashSet<DependencyObject>();
            var pending = new Stack<DependencyObject>();
            pending.Push(root);
            while (pending.Count > 0)
            {
                var current = pending.Pop();
                if (!visited.Add(current))
                    continue;
                TranslateTexts(current);

                foreach (var child in LogicalTreeHelper.GetChildren(current))
                {
                    if (child is DependencyObject childObject)
                        pending.Push(childObject);
                }
                if (current is Visual || current is Visual3D)
                {
                    var count = VisualTreeHelper.GetChildrenCount(current);
                    for (var i = 0; i < count; i++)
                        pending.Push(VisualTreeHelper.GetChild(current, i));
                }
                if (current is FrameworkElement element && element.ContextMenu != null)
                    pending.Push(element.ContextMenu);
                if ((current is FrameworkElement || current is FrameworkContentElement)
                    && current.GetValue(FrameworkElement.ToolTipProperty) is DependencyObject toolTip)
                {
                    pending.Push(toolTip);
                }
                if (current is DataGrid grid)
                {
                    foreach (var column in grid.Columns)
                        Translate(column, DataGridColumn.HeaderProperty);
                }
            }
        }

        private static void TranslateTexts(DependencyObject d)
        {
            if (d is ContentControl && !IsContainerOfDataItem(d))
                Translate(d, ContentControl.ContentProperty);
            if (d is HeaderedContentControl)
                Translate(d, HeaderedContentControl.HeaderProperty);
            if (d is HeaderedItemsControl)
                Translate(d, HeaderedItemsControl.HeaderProperty);
            if (d is TextBlock)
                Translate(d, TextBlock.TextProperty);
            if (d is Run)
                Translate(d, Run.TextProperty);
            if (d is FrameworkElement || d is FrameworkContentElement)
                Translate(d, FrameworkElement.ToolTipProperty);
        }

        /// <summary>
        /// A list's container made for a data item holds that item as its content: data, not a text
        /// of the view. (A container written in markup is its own item.)
        /// </summary>
        private static bool IsContainerOfDataItem(DependencyObject d)
        {
            var owner = ItemsControl.ItemsControlFromItemContainer(d);
            if (owner == null)
                return false;
            var item = owner.ItemContainerGenerator.ItemFromContainer(d);
            return item != DependencyProperty.UnsetValue && !ReferenceEquals(item, d);
        }

        /// <summary>Only a text set directly (locally or in a template), never a bound or animated one.</summary>
        private static void Translate(DependencyObject d, DependencyProperty property)
        {
            if (!(d.GetValue(property) is string text) || text.Length == 0)
                return;
            var source = DependencyPropertyHelper.GetValueSource(d, property);
            if (source.IsExpression || source.IsAnimated || source.IsCoerced
                || (source.BaseValueSource != BaseValueSource.Local && source.BaseValueSource != BaseValueSource.ParentTemplate))
            {
                return;
            }
            var translated = text;
            if (ConfigBase.Translation.TryTranslate(text, ref translated) && translated != text)
                d.SetCurrentValue(property, translated);
        }
    }
}
