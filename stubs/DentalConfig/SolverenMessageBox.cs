// Stand-in for the DentalConfig library's SolverenMessageBox, written from this program's calls:
// the program's message box, shown through System.Windows.MessageBox.
using System.Windows;

namespace DentalConfig
{
    public static class SolverenMessageBox
    {
        public static MessageBoxResult Show(string text)
        {
            return MessageBox.Show(text);
        }

        public static MessageBoxResult Show(string text, string caption)
        {
            return MessageBox.Show(text, caption);
        }

        public static MessageBoxResult Show(string text, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return MessageBox.Show(text, caption, button, icon);
        }
    }
}
