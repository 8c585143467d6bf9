/*
 * Pairs a display text with the RelayCommand it runs; both are set once in the constructor and
 * cannot be changed from outside.
 */
using GalaSoft.MvvmLight.Command;

namespace WorkParamConfigToolWPF.ViewModel;

public class ContextActionDescriptor
{
    public ContextActionDescriptor(string text, RelayCommand action)
    {
        Text = text;
        Action = action;
    }

    public string Text { get; private set; }

    public RelayCommand Action { get; private set; }
}
