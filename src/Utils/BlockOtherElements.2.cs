using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace WorkParamConfigToolWPF.Utils
{
    /// <summary>
    /// Guided mode: a single Path covers one blocked element and has holes cut where the active
    /// elements sit. All state is static, so only one blocker and one blocked element exist per
    /// process.
    /// </summary>
    public static class BlockOtherElements
    {
        public static readonly DependencyProperty IsBlockerProperty =
            DependencyProperty.RegisterAttached("IsBlocker", typeof(bool), typeof(BlockOtherElements),
                new PropertyMetadata(false, (s, e) =>
                {
                    // Applies even when the value is cleared, so IsBlocker must only ever be set
                    // on a Path.
                    if (!(s is Path path))   throw new ArgumentException("Blocking element must be a path");

                    // Checking the old value first means a true-to-true change never reaches the
                    // duplicate check.
                    if ((bool)e.OldValue)   _blocker = null;
                    else if ((bool)e.NewValue)
                    {
                        // A second blocker while one is registered throws instead of replacing it.
                        if (_blocker is { })    throw new NotSupportedException("Only one blocker is supported");
                        _blocker = path;
                    }
                    
                    UpdateBlocker();
                }));
        public static bool GetIsBlocker(DependencyObject obj) => (bool) obj.GetValue(IsBlockerProperty);
        public static void SetIsBlocker(DependencyObject obj, bool value) => obj.SetValue(IsBlockerProperty, value);
        
        public static readonly DependencyProperty IsBlockedProperty = 
            DependencyProperty.RegisterAttached("IsBlocked", typeof(bool), typeof(BlockOtherElements),
                new PropertyMetadata(false, (s, e) =>
                {
                    var element = (FrameworkElement) s;
                    
                    // Clearing assumes this element was the registered one; clearing it on another
                    // element unhooks and drops whichever is stored.
                    if ((bool)e.OldValue)
                    {
                        _blockedElement.SizeChanged -= UpdateBlocker;
                        _blockedElement = null;
                    }
                    else if ((bool)e.NewValue)
                    {
                        if (_blockedElement is { })    throw new NotSupportedException("Only one blocked element is supported");
                        _blockedElement = element;
                        _blockedElement.SizeChanged += UpdateBlocker;
                    }
                    
                    UpdateBlocker();
                }));
        public static bool GetIsBlocked(DependencyObject obj) => (bool) obj.GetValue(IsBlockedProperty);
        public static void SetIsBlocked(DependencyObject obj, bool value) => obj.SetValue(IsBlockedProperty, value);
        
        private static FrameworkElement _blockedElement;
        private static Path _blocker;
        private static readonly HashSet<FrameworkElement> _activeElements = new HashSet<FrameworkElement>();
        private static readonly Dictionary<FrameworkElement, Thickness> _activeAreaPadding = new Dictionary<FrameworkElement, Thickness>();


        /// <summary>
        /// Any number of elements may be active; each becomes a hole in the blocker and its
        /// resizing redraws the overlay.
        /// </summary>
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.RegisterAttached(
            "IsActive", typeof(bool), typeof(BlockOtherElements),
            new PropertyMetadata(false, (s, e) =>
            {
                var element = (FrameworkElement)s;
                if ((bool)e.OldValue)
                {
                    element.SizeChanged -= UpdateBlocker;
                    _activeElements.Remove(element);
                }
                else if ((bool)e.NewValue)
                {
                    _activeElements.Add(element);
                    element.SizeChanged += UpdateBlocker;
                }
                UpdateBlocker();
            }));
        public static bool GetIsActive(FrameworkElement obj) => (bool)obj.GetValue(IsActiveProperty);
        public static void SetIsActive(FrameworkElement obj, bool value) => obj.SetValue(IsActiveProperty, value);
        
        /// <summary>
        /// Padding is kept in a dictionary because UpdateBlocker needs it per active element;
        /// entries are never removed when an element stops being active.
        /// </summary>
        public static readonly DependencyProperty ActiveAreaPaddingProperty = DependencyProperty.RegisterAttached(
            "ActiveAreaPadding", typeof(Thickness), typeof(BlockOtherElements),
            new PropertyMetadata(new Thickness(), (s, e) =>
            {
                var target = (FrameworkElement)s;
                var newValue = (Thickness)e.NewValue;
                
                if (_activeAreaPadding.ContainsKey(target)) _activeAreaPadding[target] = newValue;
                else _activeAreaPadding.Add(target, newValue);
            }));

        public static void SetActiveAreaPadding(DependencyObject element, Thickness value) =>
            element.SetValue(ActiveAreaPaddingProperty, value);

        public static Thickness GetActiveAreaPadding(DependencyObject element) =>
            (Thickness)element.GetValue(ActiveAreaPaddingProperty);

        private static bool _blockEverything;
        /// <summary>
        /// With no active elements, true covers the whole blocked element and false removes the
        /// overlay.
        /// </summary>
        public static bool BlockEverything
        {
            get => _blockEverything;
            set
            {
                _blockEverything = value;
                UpdateBlocker();
            }
        }
        
        /// <summary>
        /// Signature matches SizeChangedEventHandler so it can be hooked to SizeChanged directly;
        /// both arguments are ignored.
        /// </summary>
        private static void UpdateBlocker(object _s = null, SizeChangedEventArgs _e = null)
        {
            if (_blocker is null) return;

            if (_blockedElement is { })
            {
                if (_activeElements.Count > 0)
                {
                    // The scroll viewer is found once from the first active element and kept until
                    // the overlay is removed, so later active elements are assumed to share it.
                    if (_scrollViewer is null)
                    {
                        _scrollViewer = FindParentScrollViewer(_activeElements.First());
                        _scrollViewer.ScrollChanged += ScrollViewerOnScrollChanged;
                        DisableScrolling(_scrollViewer);
                    }
                    
                    // Scroll before measuring, otherwise the holes would be cut at the pre-scroll
                    // positions.
                    BringActiveElementsIntoView();

                    // Start from an empty rectangle so a union over any number of elements works
                    // without a special first case.
                    Geometry activeArea = _activeElements.Aggregate(
                        (Geometry) new RectangleGeometry(Rect.Empty),
                        (geometry, element) =>
                        {
                            var bounds = element
                                .TransformToAncestor(_blockedElement)
                                .TransformBounds(new Rect(0, 0, element.ActualWidth, element.ActualHeight));

                            _activeAreaPadding.TryGetValue(element, out var padding);

                            // Padding grows the hole outward on each side, e.g. bounds 10,10
                            // 100x20 with padding 4 becomes 6,6 108x28.
                            bounds.X -= padding.Left;
                            bounds.Width += padding.Left + padding.Right;
                            bounds.Y -= padding.Top;
                            bounds.Height += padding.Top + padding.Bottom;

                            return new CombinedGeometry(GeometryCombineMode.Union, geometry, new RectangleGeometry(bounds, 4, 4));
                        });

                    // Blocker shape is the full blocked area minus the union of holes.
                    _blocker.Data = new CombinedGeometry(
                        GeometryCombineMode.Exclude,
                        new RectangleGeometry(new Rect(0, 0, _blockedElement.ActualWidth, _blockedElement.ActualHeight)),
                        activeArea);
                    return;
                }
                else if (_blockEverything)
                {
                    _blocker.Data = new RectangleGeometry(new Rect(
                        0, 0, _blockedElement.ActualWidth, _blockedElement.ActualHeight));
                    return;
                } else _blocker.Data = null;
            }
            else _blocker.Data = null;

            // Reached only when no holes are drawn, so the wheel block and scroll tracking are
            // undone here.
            if (_scrollViewer is { })
            {
                _scrollViewer.ScrollChanged -= ScrollViewerOnScrollChanged;
                ReenableScrolling(_scrollViewer);
            }
            _scrollViewer = null;
        }

        private static ScrollViewer _scrollViewer;
        private static void BringActiveElementsIntoView()
        {
            if (_scrollViewer is { })
            {
                foreach (var element in _activeElements)
                {
                    var bounds = element
                        .TransformToAncestor(_scrollViewer)
                        .TransformBounds(new Rect(0, 0, element.ActualWidth, element.ActualHeight));
                    // Scrolls just enough to show the element: up by how far it starts above the
                    // viewport, or down by how far it ends below.
                    var scrollOffset = bounds.Top < 0
                        ? bounds.Top
                        : bounds.Bottom > _scrollViewer.ActualHeight
                            ? bounds.Bottom - _scrollViewer.ActualHeight
                            : 0;
                    _scrollViewer.ScrollToVerticalOffset(_scrollViewer.VerticalOffset + scrollOffset);
                }
            }
        }

        private static void DisableScrolling(ScrollViewer scrollViewer)
        {
            scrollViewer.PreviewMouseWheel += ScrollViewer_PreviewMouseWheel;
        }
        
        private static void ReenableScrolling(ScrollViewer scrollViewer)
        {
            scrollViewer.PreviewMouseWheel -= ScrollViewer_PreviewMouseWheel;
        }
        
        /// <summary>
        /// Swallows the wheel and forwards it to the parent so an outer container can still scroll
        /// while this viewer stays put.
        /// </summary>
        private static void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (sender is ScrollViewer && !e.Handled)
            {
                e.Handled = true;
                
                var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
                {
                    RoutedEvent = UIElement.MouseWheelEvent,
                    Source = sender
                };
                var parent = ((Control)sender).Parent as UIElement;
                parent?.RaiseEvent(eventArg);
            }
        }
        private static void ScrollViewerOnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            UpdateBlocker();
        }
        
        private static ScrollViewer FindParentScrollViewer(FrameworkElement element)
        {
            // Visual tree first; logical parents are a fallback when the element is not connected
            // visually.
            return FindParentScrollViewer(element, GetVisualParent) ?? FindParentScrollViewer(element, GetLogicalParent);
        }

        private static ScrollViewer FindParentScrollViewer(FrameworkElement element, Func<FrameworkElement, FrameworkElement> getParentFunc)
        {
            while (element is { })
            {
                element = getParentFunc(element);
                if (element is ScrollViewer scrollViewer)
                {
                    return scrollViewer;
                }
                // A ScrollContentPresenter leads straight to its owning ScrollViewer.
                if(element is ScrollContentPresenter scrollContentPresenter)
                {
                    return scrollContentPresenter.ScrollOwner;
                }
            }

            return null;
        }

        private static FrameworkElement GetLogicalParent(FrameworkElement element) =>
            element.Parent as FrameworkElement;

        private static FrameworkElement GetVisualParent(FrameworkElement element) =>
            VisualTreeHelper.GetParent(element) as FrameworkElement;
    }
}
