/*
 * Code-behind for a reusable button-like control that exposes an icon, a caption and a command as
 * dependency properties, so each can be set or bound from the XAML where the control is used.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace WorkParamConfigToolWPF.Views
{
    public partial class IconButton : UserControl
    {
        /// <summary>
        /// Registered without metadata, so Icon is null until it is set.
        /// </summary>
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(ImageSource), typeof(IconButton));
        public ImageSource Icon
        {
            get { return (ImageSource)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        /// <summary>
        /// The metadata default makes Text an empty string rather than null when it is unset.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(IconButton), new PropertyMetadata(""));
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Also registered without metadata, so Command is null unless it is assigned.
        /// </summary>
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(IconButton));
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public IconButton()
        {
            InitializeComponent();
        }
    }
}
