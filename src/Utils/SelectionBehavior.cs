/*
 * Attached property that moves item selection in a Selector from mouse press to left-button
 * release. Turning it on or off adds or removes the two handlers, and setting it on an element
 * that is not a Selector throws.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace WorkParamConfigToolWPF.Utils {
    public static class SelectionBehavior {
        public static readonly DependencyProperty SelectOnMouseUpEnabledProperty = DependencyProperty.RegisterAttached("SelectOnMouseUpEnabled", typeof(bool), typeof(SelectionBehavior), new PropertyMetadata(false, HandleSelectOnMouseUpEnabled));

        public static void SetSelectOnMouseUpEnabled(DependencyObject element, bool value) {
            element.SetValue(SelectOnMouseUpEnabledProperty, value);
        }

        public static bool GetSelectOnMouseUpEnabled(DependencyObject element) {
            return (bool)element.GetValue(SelectOnMouseUpEnabledProperty);
        }

        private static void HandleSelectOnMouseUpEnabled(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var selector = d as Selector;
            if (selector == null) {
                throw new ArgumentException(string.Format("SelectionBehavior can only be applied to instances of type Selector. '{0}' does not derive from Selector.", d.GetType().FullName));
            }

            if ((bool)e.NewValue == true) {
                selector.PreviewMouseDown += OnPreviewMouseDown;
                selector.MouseUp += OnMouseUp;
            }
            else {
                selector.PreviewMouseDown -= OnPreviewMouseDown;
                selector.MouseUp -= OnMouseUp;
            }
        }

        private static void OnPreviewMouseDown(object sender, MouseButtonEventArgs e) {
            var originalSource = e.OriginalSource as FrameworkElement;
            // The press is swallowed only when it comes from a FrameworkElement that has a logical
            // parent. Otherwise it goes on to the selector's normal handling.
            e.Handled = originalSource != null && originalSource.Parent != null;
        }

        private static void OnMouseUp(object sender, MouseButtonEventArgs e) {
            var originalSource = e.OriginalSource as Visual;
            if (e.ChangedButton == MouseButton.Left && originalSource != null) {
                var selector = (Selector)sender;
                // Maps the clicked visual to the item container that holds it. A click outside any
                // item gives null, or index -1, and leaves the selection as it is.
                var container = selector.ContainerFromElement(originalSource);
                if (container != null) {
                    var index = selector.ItemContainerGenerator.IndexFromContainer(container);
                    if (index != -1) {
                        selector.SelectedIndex = index;
                    }
                }
            }
        }
    }
}
