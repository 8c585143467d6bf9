/*
 * Copies TextToCopy to the clipboard on click. The button is disabled whenever the text is null or
 * empty, and the property-changed callback keeps that state in step with later bindings.
 */
using DentalConfig;
using System.Windows;
using System.Windows.Controls;

namespace WorkParamConfigToolWPF.Views
{
    public partial class CopyToClipboardButton : UserControl
    {
        public string TextToCopy
        {
            get { return (string)GetValue(TextToCopyProperty); }
            set { SetValue(TextToCopyProperty, value); }
        }

        public static readonly DependencyProperty TextToCopyProperty = DependencyProperty.Register("TextToCopy", typeof(string),
            typeof(CopyToClipboardButton), new PropertyMetadata(null,(d,args)=>
            {
                var me = d as CopyToClipboardButton;
                if (me != null)
                {
                    // The callback runs only when the value changes, so it does not cover the
                    // initial state.
                    me.button.IsEnabled = !string.IsNullOrEmpty((string)args.NewValue);
                }
            }));


        public CopyToClipboardButton()
        {
            InitializeComponent();

            // The constructor covers the initial state: the default value is null, so the button
            // starts disabled.
            button.IsEnabled = !string.IsNullOrEmpty(TextToCopy);            
        }

        void OnClick(object sender, RoutedEventArgs e)
        {
            // Clipboard.SetText throws on null. The disabled state normally keeps clicks from
            // reaching this with no text.
            Clipboard.SetText(TextToCopy);
        }
    }
}
