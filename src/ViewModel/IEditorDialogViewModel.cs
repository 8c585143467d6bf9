/*
 * Extending INotifyPropertyChanged lets bindings observe HasErrors and HasChanges on dialog view
 * models.
 */
using System.ComponentModel;

namespace WorkParamConfigToolWPF.ViewModel
{
    public interface IEditorDialogViewModel : INotifyPropertyChanged
    {
        bool HasErrors { get; }

        bool HasChanges { get; }
    }
}
