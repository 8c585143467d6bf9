// Stand-in for the DentalConfig library's MultiMessageBox, written from this program's calls: a
// message with one large button per choice (title, description, icon), built in code.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace DentalConfig
{
    public class MultiMessageBoxItemData
    {
        public MultiMessageBoxItemData(string title, string description, BitmapSource icon)
        {
            Title = title;
            Description = description;
            Icon = icon;
        }

        public string Title { get; }

        public string Description { get; }

        public BitmapSource Icon { get; }
    }

    public static class MultiMessageBox
    {
        /// <summary>
        /// Shows the message (a translation key, or a text when the table has no such key) above one
        /// button per item, modal to the program's active window. Returns the index of the chosen
        /// item, or -1 when the box is closed without a choice (close button or Escape).
        /// </summary>
        public static int Show(string messageKeyOrText, List<MultiMessageBoxItemData> items)
        {
            var chosen = -1;
            var owner = FindOwner();
            var window = new Window
            {
                Title = owner?.Title ?? "",
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                MinWidth = 320,
                WindowStartupLocation = owner != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen
            };
            if (owner != null)
                window.Owner = owner;

            var panel = new StackPanel { Margin = new Thickness(16) };
            panel.Children.Add(new TextBlock
            {
                Text = ConfigBase.Translation[messageKeyOrText],
                TextWrapping = TextWrapping.Wrap,
                MaxWidth = 480,
                Margin = new Thickness(0, 0, 0, 12)
            });
            var list = items ?? new List<MultiMessageBoxItemData>();
            for (var i = 0; i < list.Count; i++)
            {
                var index = i;
                var button = new Button
                {
                    Content = CreateItemContent(list[i]),
                    HorizontalContentAlignment = HorizontalAlignment.Stretch,
                    Padding = new Thickness(8),
                    Margin = new Thickness(0, 4, 0, 0)
                };
                button.Click += (sender, e) =>
                {
                    chosen = index;
                    window.Close();
                };
                panel.Children.Add(button);
            }
            window.Content = panel;
            window.PreviewKeyDown += (sender, e) =>
            {
                if (e.Key == Key.Escape)
                {
                    e.Handled = true;
                    window.Close();
                }
            };
            window.ShowDialog();
            return chosen;
        }

        private static UIElement CreateItemContent(MultiMessageBoxItemData item)
        {
            var content = new DockPanel();
            if (item?.Icon != null)
            {
                var image = new Image { Source = item.Icon, Width = 32, Height = 32, Margin = new Thickness(0, 0, 12, 0), VerticalAlignment = VerticalAlignment.Center };
                DockPanel.SetDock(image, Dock.Left);
                content.Children.Add(image);
            }
            var texts = new StackPanel { VerticalAlignment = VerticalAlignment.Center };
            texts.Children.Add(new TextBlock { Text = item?.Title ?? "", FontWeight = FontWeights.Bold, TextWrapping = TextWrapping.Wrap, MaxWidth = 400 });
            if (!string.IsNullOrEmpty(item?.Description))
                texts.Children.Add(new TextBlock { Text = item.Description, TextWrapping = TextWrapping.Wrap, MaxWidth = 400, Margin = new Thickness(0, 2, 0, 0) });
            content.Children.Add(texts);
            return content;
        }

        /// <summary>The active window of the program (else its main window), if it is shown.</summary>
        private static Window FindOwner()
        {
            var application = Application.Current;
            if (application == null || !application.Dispatcher.CheckAccess())
                return null;
            var owner = application.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive) ?? application.MainWindow;
            return owner != null && owner.IsVisible ? owner : null;
        }
    }
}
