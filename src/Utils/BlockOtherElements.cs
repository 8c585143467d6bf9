/*
 * Builds one overlay Path that covers a single blocked element, leaving rounded holes over any
 * active elements. Attached properties set in markup drive it. Each property callback stores its
 * element in static state: one blocker, one blocked element, a set of active elements and a
 * padding map. Each callback then calls UpdateBlocker, which rebuilds the Path geometry from that
 * state. Size changes of the blocked and active elements, and scrolling of the viewer around the
 * first active element, also rerun UpdateBlocker. While holes exist, that viewer's mouse wheel
 * input goes to its parent instead, and each active element is scrolled vertically into view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace WorkParamConfigToolWPF.Utils
{
    public static class BlockOtherElements
    {
        /// <summary>
        /// A HashSet, so marking the same element active twice still yields one hole.
        /// </summary>
        private static readonly HashSet<FrameworkElement> _activeElements = [];
        /// <summary>
        /// Entries are added or overwritten but never removed here. Elements with no entry get a
        /// zero padding in UpdateBlocker.
        /// </summary>
        private static readonly Dictionary<FrameworkElement, Thickness> _activeAreaPadding = [];

        private static FrameworkElement _blockedElement;
        private static Path _blocker;
        /// <summary>
        /// Cached from the first active element while holes are shown, and reset to null when the
        /// overlay is cleared.
        /// </summary>
        private static ScrollViewer _scrollViewer;
        private static bool _blockEverything;

        public static readonly DependencyProperty IsBlockerProperty =
            DependencyProperty.RegisterAttached(
                "IsBlocker",
                typeof(bool),
                typeof(BlockOtherElements),
                new PropertyMetadata(false, (s, e) =>
                {
                    // The type check runs on every change, including resetting the property to
                    // false, so it throws for any element that is not a Path.
                    if (!(s is Path blocker))
                    {
                        throw new ArgumentException("Blocking element must be a path");
                    }

                    // A change from true to false only forgets the blocker. A change from false to
                    // true registers it, and a second blocker throws while one is already held.
                    if ((bool)e.OldValue)
                    {
                        _blocker = null;
                    }
                    else if ((bool)e.NewValue)
                    {
                        if (_blocker != null)
                        {
                            throw new NotSupportedException("Only one blocker is supported");
                        }

                        _blocker = blocker;
                    }

                    UpdateBlocker(null, null);
                }));

        public static bool GetIsBlocker(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsBlockerProperty);
        }

        public static void SetIsBlocker(DependencyObject obj, bool value)
        {
            obj.SetValue(IsBlockerProperty, value);
        }

        public static readonly DependencyProperty IsBlockedProperty =
            DependencyProperty.RegisterAttached(
                "IsBlocked",
                typeof(bool),
                typeof(BlockOtherElements),
                new PropertyMetadata(false, (s, e) =>
                {
                    // Mirrors the blocker logic. The blocked element's SizeChanged is hooked so
                    // the covering rectangle follows its size.
                    var blockedElement = (FrameworkElement)s;
                    if ((bool)e.OldValue)
                    {
                        _blockedElement.SizeChanged -= UpdateBlocker;
                        _blockedElement = null;
                    }
                    else if ((bool)e.NewValue)
                    {
                        if (_blockedElement != null)
                        {
                            throw new NotSupportedException("Only one blocked element is supported");
                        }

                        _blockedElement = blockedElement;
                        _blockedElement.SizeChanged += UpdateBlocker;
                    }

                    UpdateBlocker(null, null);
                }));

        public static bool GetIsBlocked(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsBlockedProperty);
        }

        public static void SetIsBlocked(DependencyObject obj, bool value)
        {
            obj.SetValue(IsBlockedProperty, value);
        }

        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.RegisterAttached(
                "IsActive",
                typeof(bool),
                typeof(BlockOtherElements),
                new PropertyMetadata(false, (s, e) =>
                {
                    var element = (FrameworkElement)s;
                    // Active elements also hook SizeChanged, because a resized element needs a
                    // resized hole.
                    if ((bool)e.OldValue)
                    {
                        element.SizeChanged -= UpdateBlocker;
                        _ = _activeElements.Remove(element);
                    }
                    else if ((bool)e.NewValue)
                    {
                        _ = _activeElements.Add(element);
                        element.SizeChanged += UpdateBlocker;
                    }

                    UpdateBlocker(null, null);
                }));

        public static bool GetIsActive(FrameworkElement obj)
        {
            return (bool)obj.GetValue(IsActiveProperty);
        }

        public static void SetIsActive(FrameworkElement obj, bool value)
        {
            obj.SetValue(IsActiveProperty, value);
        }

        public static readonly DependencyProperty ActiveAreaPaddingProperty =
            DependencyProperty.RegisterAttached(
                "ActiveAreaPadding",
                typeof(Thickness),
                typeof(BlockOtherElements),
                new PropertyMetadata(default(Thickness), (s, e) =>
                {
                    var element = (FrameworkElement)s;
                    var thickness = (Thickness)e.NewValue;

                    // Only the new value is recorded. Changing padding does not rerun
                    // UpdateBlocker, so it takes effect on the next size, scroll or state change.
                    if (_activeAreaPadding.ContainsKey(element))
                    {
                        _activeAreaPadding[element] = thickness;
                    }
                    else
                    {
                        _activeAreaPadding.Add(element, thickness);
                    }
                }));

        public static void SetActiveAreaPadding(DependencyObject element, Thickness value)
        {
            element.SetValue(ActiveAreaPaddingProperty, value);
        }

        public static Thickness GetActiveAreaPadding(DependencyObject element)
        {
            return (Thickness)element.GetValue(ActiveAreaPaddingProperty);
        }

        /// <summary>
        /// Lets the overlay cover the whole blocked element even when there are no active elements.
        /// The setter recomputes immediately.
        /// </summary>
        public static bool BlockEverything
        {
            get => _blockEverything;
            set
            {
                _blockEverything = value;
                UpdateBlocker(null, null);
            }
        }

        /// <summary>
        /// Also used directly as the SizeChanged handler, so its parameters are ignored. Without a
        /// blocker nothing happens. Active elements take priority over BlockEverything. Any case
        /// that draws nothing falls through to clearing the Path and releasing the scroll viewer.
        /// </summary>
        private static void UpdateBlocker(object sender, SizeChangedEventArgs e)
        {
            if (_blocker != null)
            {
                if (_blockedElement != null)
                {
                    if (_activeElements.Count > 0)
                    {
                        // The scroll viewer is taken from the first active element and stays
                        // cached until the overlay is cleared, so later active elements are
                        // treated as sharing it. An element outside any scroll viewer has none.
                        if (_scrollViewer == null)
                        {
                            var firstActiveElement = _activeElements.First();
                            _scrollViewer = FindParentScrollViewer(firstActiveElement);
                            if (_scrollViewer != null)
                            {
                                _scrollViewer.ScrollChanged += ScrollViewerOnScrollChanged;

                                DisableScrolling(_scrollViewer);
                            }
                        }

                        // Runs before the geometry is measured, so the hole rectangles are taken
                        // where the elements end up after scrolling.
                        BringActiveElementsIntoView();

                        // Starts from an empty rectangle and unions one padded rounded rectangle
                        // per active element. Each rectangle is mapped into the blocked element's
                        // coordinates, so every active element must be a visual descendant of the
                        // blocked element.
                        var blockerGeometry = _activeElements.Aggregate((Geometry)new RectangleGeometry(Rect.Empty), (geometry, element) =>
                        {
                            var relativeRect = element
                                .TransformToAncestor(_blockedElement)
                                .TransformBounds(new Rect(0, 0, element.ActualWidth, element.ActualHeight));

                            // A missing entry leaves padding at the default zero Thickness. For
                            // example, bounds at (10, 20) sized 100 by 30 with padding 5 left and
                            // right and 2 top and bottom become (5, 18) sized 110 by 34.
                            _ = _activeAreaPadding.TryGetValue(element, out var padding);
                            relativeRect.X -= padding.Left;
                            relativeRect.Width += padding.Left + padding.Right;
                            relativeRect.Y -= padding.Top;
                            relativeRect.Height += padding.Top + padding.Bottom;

                            return new CombinedGeometry(GeometryCombineMode.Union, geometry, new RectangleGeometry(relativeRect, 4, 4));
                        });

                        // Subtracting the union from the full blocked rectangle leaves the cover
                        // everywhere except the holes.
                        _blocker.Data = new CombinedGeometry(
                            GeometryCombineMode.Exclude,
                            new RectangleGeometry(new Rect(0, 0, _blockedElement.ActualWidth, _blockedElement.ActualHeight)),
                            blockerGeometry
                        );
                        return;
                    }

                    if (_blockEverything)
                    {
                        _blocker.Data = new RectangleGeometry(new Rect(0, 0, _blockedElement.ActualWidth, _blockedElement.ActualHeight));
                        return;
                    }
                }

                // Reached when there is no blocked element, or when there are no active elements
                // and BlockEverything is off.
                _blocker.Data = null;

                if (_scrollViewer != null)
                {
                    _scrollViewer.ScrollChanged -= ScrollViewerOnScrollChanged;
                    ReenableScrolling(_scrollViewer);
                }

                _scrollViewer = null;
            }
        }

        /// <summary>
        /// Scrolls only vertically and only by the amount needed. With a viewer 300 high, an
        /// element spanning 280 to 320 moves the offset by +20, and one whose top is at -15 moves
        /// it by -15. An element already fully visible gives 0.
        /// </summary>
        private static void BringActiveElementsIntoView()
        {
            if (_scrollViewer != null)
            {
                foreach (var activeElement in _activeElements)
                {
                    var relativeRect = activeElement
                        .TransformToAncestor(_scrollViewer)
                        .TransformBounds(new Rect(0, 0, activeElement.ActualWidth, activeElement.ActualHeight));

                    var offsetY = relativeRect.Top < 0 ? relativeRect.Top :
                                  relativeRect.Bottom > _scrollViewer.ActualHeight ? relativeRect.Bottom - _scrollViewer.ActualHeight :
                                  0;

                    _scrollViewer.ScrollToVerticalOffset(
                        _scrollViewer.VerticalOffset + offsetY
                    );
                }
            }
        }

        private static void DisableScrolling(ScrollViewer scrollViewer)
        {
            // Wheel input is not blocked outright. The handler below swallows it and passes it
            // outward, so this viewer stops scrolling while the overlay is up.
            scrollViewer.PreviewMouseWheel += ScrollViewer_PreviewMouseWheel;
        }

        private static void ReenableScrolling(ScrollViewer scrollViewer)
        {
            scrollViewer.PreviewMouseWheel -= ScrollViewer_PreviewMouseWheel;
        }

        private static void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Marks the event handled so this viewer ignores it, then raises a fresh MouseWheel
            // event with the same delta on the viewer's logical parent. An outer scrollable
            // container can then react. With no UIElement parent, the wheel is simply dropped.
            if (sender is ScrollViewer && !e.Handled)
            {
                e.Handled = true;
                var eventArgs = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
                {
                    RoutedEvent = UIElement.MouseWheelEvent,
                    Source = sender,
                };

                ((sender as Control).Parent as UIElement)?.RaiseEvent(eventArgs);
            }
        }

        /// <summary>
        /// Scrolling moves the active elements relative to the blocked element, so the holes are
        /// recomputed on every scroll change.
        /// </summary>
        private static void ScrollViewerOnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            UpdateBlocker(null, null);
        }

        #region VisualTreeHelpers

        /// <summary>
        /// Finds the parent visually or logically
        /// </summary>
        /// <param name="element">The child element</param>
        /// <returns>The parent</returns>
        private static ScrollViewer FindParentScrollViewer(FrameworkElement element)
        {
            // The visual tree is tried first. The logical parent chain is only a fallback when no
            // viewer is found visually.
            var parentScrollViewer = FindParentScrollViewer(element, GetVisualParent);

            if (parentScrollViewer == null)
            {
                parentScrollViewer = FindParentScrollViewer(element, GetLogicalParent);
            }

            return parentScrollViewer;
        }

        /// <summary>
        /// Finds the parent with the specific method
        /// </summary>
        /// <param name="element">The child element</param>
        /// <param name="getParentFunc">The parent method</param>
        /// <returns>The parent</returns>
        private static ScrollViewer FindParentScrollViewer(FrameworkElement element, Func<FrameworkElement, FrameworkElement> getParentFunc)
        {
            // Steps to the parent before testing, so the starting element itself is never
            // returned. The walk ends with null once a parent is missing or is not a
            // FrameworkElement.
            while (element != null)
            {
                element = getParentFunc(element);
                if (element is ScrollViewer scrollViewer)
                {
                    return scrollViewer;
                }

                // Content hosted in a ScrollViewer template sits under a ScrollContentPresenter,
                // whose ScrollOwner is the viewer that actually scrolls it.
                if (element is ScrollContentPresenter contentPresenter)
                {
                    return contentPresenter.ScrollOwner;
                }
            }

            return null;
        }

        /// <summary>
        /// Finds the logical parent
        /// </summary>
        /// <param name="element">The child element</param>
        /// <returns>The logical parent</returns>
        private static FrameworkElement GetLogicalParent(FrameworkElement element)
        {
            return element.Parent as FrameworkElement;
        }

        /// <summary>
        /// Finds the visual parent
        /// </summary>
        /// <param name="element">The child element</param>
        /// <returns>The visual parent</returns>
        private static FrameworkElement GetVisualParent(FrameworkElement element)
        {
            return VisualTreeHelper.GetParent(element) as FrameworkElement;
        }

        #endregion VisualTreeHelpers
    }
}
