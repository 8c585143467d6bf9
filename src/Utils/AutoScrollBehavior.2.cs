using System.Windows;
using System.Windows.Controls;

namespace WorkParamConfigToolWPF.Utils
{
    /// <summary>
    /// Attached behaviour that keeps a ScrollViewer pinned to its right edge whenever its content
    /// grows wider.
    /// </summary>
    public static class AutoScrollBehavior
    {
        public static readonly DependencyProperty AutoScrollProperty
            = DependencyProperty.RegisterAttached(
                "AutoScroll", typeof(bool), typeof(AutoScrollBehavior),
                new PropertyMetadata(false, AutoScrollPropertyChanged));

        public static void AutoScrollPropertyChanged(
            DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var scroll = obj as ScrollViewer;
            // Only a ScrollViewer reacts; on any other element the property is stored but does
            // nothing.
            if (scroll != null && (bool)args.NewValue)
            {
                scroll.ScrollChanged += ScrollViewer_ScrollChanged; 
                // Jump right once on enable, since content already present raises no width change.
                scroll.ScrollToRightEnd();
            }
            else if (scroll != null) scroll.ScrollChanged -= ScrollViewer_ScrollChanged;

            return;
        }
        private static void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Only growth in extent width triggers a jump, so the user can still scroll left
            // freely while nothing new is added.
            if (e.ExtentWidthChange > 0)
                if (sender is ScrollViewer scroll) 
                    scroll.ScrollToRightEnd();
        }

        public static bool GetAutoScroll(DependencyObject obj)
            => (bool)obj.GetValue(AutoScrollProperty);

        public static void SetAutoScroll(DependencyObject obj, bool value)
            => obj.SetValue(AutoScrollProperty, value);
    }
}
