/*
 * Keeps a ScrollViewer scrolled to its right end while the attached AutoScroll property is true on
 * it. Turning it on hooks ScrollChanged and jumps to the right end once. After that, each time the
 * content grows wider the view jumps right again. Turning it off unhooks the handler, and the
 * property has no effect on elements that are not ScrollViewers.
 */
using System.Windows;
using System.Windows.Controls;

namespace WorkParamConfigToolWPF.Utils
{
    public static class AutoScrollBehavior
    {
        public static readonly DependencyProperty AutoScrollProperty =
            DependencyProperty.RegisterAttached(
                "AutoScroll",
                typeof(bool),
                typeof(AutoScrollBehavior),
                new PropertyMetadata(false, AutoScrollPropertyChanged));

        /// <summary>
        /// Runs only when the value actually changes, so a true value never adds the handler twice.
        /// Both branches are skipped for any element that is not a ScrollViewer.
        /// </summary>
        public static void AutoScrollPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var scrollViewer = obj as ScrollViewer;
            if (scrollViewer != null && (bool)args.NewValue)
            {
                scrollViewer.ScrollChanged += ScrollViewer_ScrollChanged;
                scrollViewer.ScrollToRightEnd();
            }
            else if (scrollViewer != null)
            {
                scrollViewer.ScrollChanged -= ScrollViewer_ScrollChanged;
            }
        }

        /// <summary>
        /// Only growth in extent width triggers a scroll. A vertical change, a pure offset change
        /// or the content getting narrower leaves the user's horizontal position alone.
        /// </summary>
        private static void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (e.ExtentWidthChange > 0)
            {
                if (sender is ScrollViewer scrollViewer)
                {
                    scrollViewer.ScrollToRightEnd();
                }
            }
        }
        public static bool GetAutoScroll(DependencyObject obj)
        {
            return (bool)obj.GetValue(AutoScrollProperty);
        }

        public static void SetAutoScroll(DependencyObject obj, bool value)
        {
            obj.SetValue(AutoScrollProperty, value);
        }
    }
}
