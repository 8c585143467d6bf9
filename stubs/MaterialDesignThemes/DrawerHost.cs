// Stand-in for the MaterialDesignThemes library's DrawerHost, written from this program's calls: a
// content control with a left drawer that slides over its content. Its default look is in
// Themes/Generic.xaml: the content, and while the drawer is open a translucent overlay (a click on
// it closes the drawer) and the drawer content docked on the left. The drawer content is a logical
// child of the host, so it inherits the DataContext and a walk of the logical tree reaches it while
// the drawer is closed.
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace MaterialDesignThemes.Wpf
{
    [TemplatePart(Name = OverlayPartName, Type = typeof(UIElement))]
    public class DrawerHost : ContentControl
    {
        public const string OverlayPartName = "PART_Overlay";

        /// <summary>Opens the drawer on the side given as parameter (Dock.Left; no parameter means left).</summary>
        public static readonly RoutedCommand OpenDrawerCommand = new RoutedCommand(nameof(OpenDrawerCommand), typeof(DrawerHost));

        /// <summary>Closes the drawer on the side given as parameter (Dock.Left; no parameter means left).</summary>
        public static readonly RoutedCommand CloseDrawerCommand = new RoutedCommand(nameof(CloseDrawerCommand), typeof(DrawerHost));

        public static readonly DependencyProperty IsLeftDrawerOpenProperty = DependencyProperty.Register(
            nameof(IsLeftDrawerOpen), typeof(bool), typeof(DrawerHost),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty LeftDrawerContentProperty = DependencyProperty.Register(
            nameof(LeftDrawerContent), typeof(object), typeof(DrawerHost), new PropertyMetadata(null, OnLeftDrawerContentChanged));

        private UIElement _overlay;

        static DrawerHost()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DrawerHost), new FrameworkPropertyMetadata(typeof(DrawerHost)));
        }

        public DrawerHost()
        {
            CommandBindings.Add(new CommandBinding(OpenDrawerCommand, (sender, e) => SetLeftDrawer(e, true), CanExecuteOnLeft));
            CommandBindings.Add(new CommandBinding(CloseDrawerCommand, (sender, e) => SetLeftDrawer(e, false), CanExecuteOnLeft));
        }

        public bool IsLeftDrawerOpen
        {
            get { return (bool)GetValue(IsLeftDrawerOpenProperty); }
            set { SetValue(IsLeftDrawerOpenProperty, value); }
        }

        public object LeftDrawerContent
        {
            get { return GetValue(LeftDrawerContentProperty); }
            set { SetValue(LeftDrawerContentProperty, value); }
        }

        protected override IEnumerator LogicalChildren
        {
            get
            {
                var children = new ArrayList();
                var contentChildren = base.LogicalChildren;
                while (contentChildren != null && contentChildren.MoveNext())
                    children.Add(contentChildren.Current);
                if (LeftDrawerContent != null)
                    children.Add(LeftDrawerContent);
                return children.GetEnumerator();
            }
        }

        private static void OnLeftDrawerContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var host = (DrawerHost)d;
            host.RemoveLogicalChild(e.OldValue);
            host.AddLogicalChild(e.NewValue);
        }

        public override void OnApplyTemplate()
        {
            if (_overlay != null)
                _overlay.MouseLeftButtonUp -= OnOverlayClicked;
            base.OnApplyTemplate();
            _overlay = GetTemplateChild(OverlayPartName) as UIElement;
            if (_overlay != null)
                _overlay.MouseLeftButtonUp += OnOverlayClicked;
        }

        private void OnOverlayClicked(object sender, MouseButtonEventArgs e)
        {
            SetCurrentValue(IsLeftDrawerOpenProperty, false);
            e.Handled = true;
        }

        /// <summary>Only the left drawer exists: a command for another side is left to outer hosts.</summary>
        private static bool IsForLeft(object parameter)
        {
            return parameter == null || (parameter is Dock dock && dock == Dock.Left);
        }

        private static void CanExecuteOnLeft(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!IsForLeft(e.Parameter))
                return;
            e.CanExecute = true;
            e.Handled = true;
        }

        private void SetLeftDrawer(ExecutedRoutedEventArgs e, bool open)
        {
            if (!IsForLeft(e.Parameter))
                return;
            SetCurrentValue(IsLeftDrawerOpenProperty, open);
            e.Handled = true;
        }
    }
}
