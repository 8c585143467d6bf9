/*
 * Pairs a value editor with the command that deletes its value. Name reads the editor's
 * DisplayName on each access, so it always follows the editor.
 */
using GalaSoft.MvvmLight.Command;

namespace WorkParamConfigToolWPF.ViewModel;

public class WorkTypeParameterViewModel<T>
    where T : IParameterValueViewModel
{
    public WorkTypeParameterViewModel(T editor, RelayCommand deleteValueCommand)
    {
        Editor = editor;
        DeleteValueCommand = deleteValueCommand;
    }

    public string Name => Editor.DisplayName;

    public T Editor { get; private set; }

    public RelayCommand DeleteValueCommand { get; private set; }
}
