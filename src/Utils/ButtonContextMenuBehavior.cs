/*
 * Lets a button open its own context menu on a plain left click, switched on through the attached
 * bool property IsLeftClickEnabled. Setting it to true on a ButtonBase subscribes OnButtonClick to
 * Click, and setting it to false unsubscribes it. On each click the menu is given the button's
 * DataContext if it has none, then opened.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace WorkParamConfigToolWPF.Utils
{
    /// <summary>
    /// 按键跳转contextmenu行为Class
    /// </summary>
    public static class ButtonContextMenuBehavior
    {
        #region button contextmenu left click 跳转

        #region IsLeftClickEnabled


        public static readonly DependencyProperty IsLeftClickEnabledProperty =
         DependencyProperty.RegisterAttached("IsLeftClickEnabled", typeof(bool),
         typeof(ButtonContextMenuBehavior), new UIPropertyMetadata(false, OnIsLeftClickEnabledChanged));

        public static bool GetIsLeftClickEnabled(DependencyObject obj)

        {
            return (bool)obj.GetValue(IsLeftClickEnabledProperty);
        }

        public static void SetIsLeftClickEnabled(DependencyObject obj, bool value)

        {
            obj.SetValue(IsLeftClickEnabledProperty, value);
        }

        private static void OnIsLeftClickEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)

        {
            if (sender is ButtonBase fe)
            {
                // Any value that is not true removes the handler, and removing one that was never
                // added does nothing.
                if ((e.NewValue is bool) && ((bool)e.NewValue))
                    fe.Click += OnButtonClick;
                else
                    fe.Click -= OnButtonClick;
            }
        }

        /// <summary>
        /// The button must have a ContextMenu.
        /// </summary>
        private static void OnButtonClick(object sender, RoutedEventArgs e)

        {
            if (sender is FrameworkElement fe)
            {
                // The binding is made only while the menu has no DataContext, so an existing one
                // is kept. Source holds the button's DataContext object from that click and does
                // not follow later changes to it.
                if (fe.ContextMenu.DataContext == null)
                {
                    Binding bd = new Binding
                    {
                        Source = fe.DataContext
                    };
                    fe.ContextMenu.SetBinding(FrameworkElement.DataContextProperty, bd);
                }
                fe.ContextMenu.IsOpen = true;
            }
        }

        #endregion IsLeftClickEnabled

        #endregion button contextmenu left click 跳转
    }
}
