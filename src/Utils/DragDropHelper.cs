/*
 * Setting the command hooks three handlers onto the control. A left press records where the mouse
 * went down, and a move far enough with the button held starts a drag of the item under the mouse.
 * A drop onto an item computes the target index and runs the command. Clearing the command unhooks
 * them and turns off AllowDrop.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WorkParamConfigToolWPF.Utils {
    /// <summary>
    /// Attached property for an ItemsControl whose items can be reordered by drag and drop. On a
    /// drop the command is executed with the dragged item and the index of the item it was dropped on.
    /// </summary>
    public static class DragDropHelper {
        /// <summary>
        /// What the drop command receives; NewIndex is never negative when the command runs.
        /// </summary>
        public class DropCommandParams {
            public object Item { get; set; }
            public int NewIndex { get; set; }
        }

        /// <summary>
        /// A private data format, so only drags started by this helper carry an item the drop
        /// accepts.
        /// </summary>
        private const string DragFormat = "WorkParamConfigToolWPF.DragDropHelper.Item";
        /// <summary>
        /// One field for all controls: the latest left press on any hooked control.
        /// </summary>
        private static Point _dragStart;

        public static readonly DependencyProperty DropCommandProperty = DependencyProperty.RegisterAttached("DropCommand", typeof(ICommand), typeof(DragDropHelper), new PropertyMetadata(null, HandleDropCommandChanged));

        public static void SetDropCommand(DependencyObject element, ICommand value) {
            element.SetValue(DropCommandProperty, value);
        }

        public static ICommand GetDropCommand(DependencyObject element) {
            return (ICommand)element.GetValue(DropCommandProperty);
        }

        private static void HandleDropCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            if (!(d is ItemsControl itemsControl)) {
                return;
            }
            // Handlers are removed first, so changing from one command to another does not attach
            // them twice.
            itemsControl.PreviewMouseLeftButtonDown -= OnPreviewMouseLeftButtonDown;
            itemsControl.PreviewMouseMove -= OnPreviewMouseMove;
            itemsControl.Drop -= OnDrop;
            itemsControl.AllowDrop = e.NewValue != null;
            if (e.NewValue != null) {
                itemsControl.PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
                itemsControl.PreviewMouseMove += OnPreviewMouseMove;
                itemsControl.Drop += OnDrop;
            }
        }

        private static void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            // Relative to the window, like the position read in OnPreviewMouseMove.
            _dragStart = e.GetPosition(null);
        }

        private static void OnPreviewMouseMove(object sender, MouseEventArgs e) {
            var itemsControl = (ItemsControl)sender;
            var distance = _dragStart - e.GetPosition(null);
            // No drag until the button is held and the mouse has moved at least the system's drag
            // distance on one axis.
            if (e.LeftButton != MouseButtonState.Pressed
                || (System.Math.Abs(distance.X) < SystemParameters.MinimumHorizontalDragDistance && System.Math.Abs(distance.Y) < SystemParameters.MinimumVerticalDragDistance)) {
                return;
            }
            // Null when the press is on no item, e.g. empty space in the list.
            var container = ItemContainer(itemsControl, e.OriginalSource);
            if (container != null) {
                var item = itemsControl.ItemContainerGenerator.ItemFromContainer(container);
                DragDrop.DoDragDrop(itemsControl, new DataObject(DragFormat, item), DragDropEffects.Move);
            }
        }

        private static void OnDrop(object sender, DragEventArgs e) {
            var itemsControl = (ItemsControl)sender;
            var command = GetDropCommand(itemsControl);
            var target = ItemContainer(itemsControl, e.OriginalSource);
            if (command == null || target == null || !e.Data.GetDataPresent(DragFormat)) {
                return;
            }
            // With an IList as source the index is taken there, so it counts positions in the
            // bound collection rather than in the possibly sorted or filtered view; IndexOf gives
            // -1 when the item is not found.
            var parameters = new DropCommandParams {
                Item = e.Data.GetData(DragFormat),
                NewIndex = itemsControl.Items.SourceCollection is System.Collections.IList source
                    ? source.IndexOf(itemsControl.ItemContainerGenerator.ItemFromContainer(target))
                    : itemsControl.ItemContainerGenerator.IndexFromContainer(target)
            };
            if (parameters.NewIndex >= 0 && command.CanExecute(parameters)) {
                command.Execute(parameters);
            }
        }

        private static DependencyObject ItemContainer(ItemsControl itemsControl, object originalSource) {
            return originalSource is DependencyObject element ? itemsControl.ContainerFromElement(element) : null;
        }
    }
}
