/*
 * Stops the attached element and its children from reacting to the mouse wheel. The wheel event is
 * passed on to the element's ancestors instead.
 */
using System.Windows.Interactivity;
using System.Windows;
using System.Windows.Input;

namespace WorkParamConfigToolWPF.Utils {
    public sealed class IgnoreMouseWheelBehavior : Behavior<UIElement> {
        protected override void OnAttached() {
            base.OnAttached();
            AssociatedObject.PreviewMouseWheel += AssociatedObject_PreviewMouseWheel;
        }
        protected override void OnDetaching() {
            AssociatedObject.PreviewMouseWheel -= AssociatedObject_PreviewMouseWheel;
            base.OnDetaching();
        }
        private void AssociatedObject_PreviewMouseWheel(object sender, MouseWheelEventArgs e) {
            // Handling the tunnelling preview also stops the paired bubbling MouseWheel from the
            // original source.
            e.Handled = true;

            // A fresh MouseWheel raised on the element bubbles upward, so a parent such as a
            // scroll viewer still scrolls.
            var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta) {
                RoutedEvent = UIElement.MouseWheelEvent
            };
            AssociatedObject.RaiseEvent(eventArg);
        }
    }
}
