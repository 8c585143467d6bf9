namespace WorkParamConfigToolWPF.Services
{
    /// <summary>
    /// The window that shows a dialog view model: it closes confirmed or rejected.
    /// </summary>
    public interface IDialogControl
    {
        void Confirm();

        void Reject();
    }
}
