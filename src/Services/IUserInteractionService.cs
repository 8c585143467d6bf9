using System.Collections.Generic;
using WorkParamConfigToolWPF.ViewModel;

namespace WorkParamConfigToolWPF.Services
{
    /// <summary>
    /// Asks the user: confirmations, messages, values and dialogs.
    /// </summary>
    public interface IUserInteractionService
    {
        bool ConfirmDangerousOperation();

        /// <summary>Asks with a text, or the translation of a key.</summary>
        bool Confirm(string textOrKey);

        void ShowErrorMessage(string text);

        /// <summary>The value the user entered, or null when cancelled.</summary>
        string RequestValueFromUser(string headline);

        /// <summary>The value of the choice the user picked, or null when cancelled.</summary>
        string RequestMultipleChoiceValueFromUser(string titleKey, Dictionary<string, string> choices);

        /// <summary>True when the user confirmed the dialog.</summary>
        bool ShowDialog(DialogViewModel viewModel);

        void ShowAboutDialog();
    }
}
