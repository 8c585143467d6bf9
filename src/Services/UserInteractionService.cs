/*
 * Dialog windows are built on each request and shown modally with ShowDialog. The two
 * confirmations turn the callback that ViewHelper takes into a bool.
 */
using System.Collections.Generic;
using System.Windows;
using CommonServiceLocator;
using DentalConfig;
using WorkParamConfigToolWPF.Utils;
using WorkParamConfigToolWPF.ViewModel;
using WorkParamConfigToolWPF.Views;

namespace WorkParamConfigToolWPF.Services
{
    /// <summary>
    /// Asks the user through the program's message boxes and dialog windows, each owned by the
    /// main window.
    /// </summary>
    public class UserInteractionService : IUserInteractionService
    {
        /// <summary>
        /// Null when there is no current Application, in which case the windows get no owner.
        /// </summary>
        private static Window Owner => Application.Current?.MainWindow;

        public bool ConfirmDangerousOperation()
        {
            var confirmed = false;
            // The result is true only if the callback has run by the time ViewHelper returns.
            ViewHelper.ConfirmDangerousOperation(() => confirmed = true);
            return confirmed;
        }

        public bool Confirm(string textOrKey)
        {
            var confirmed = false;
            ViewHelper.ConfirmCancelMessageBox(textOrKey, () => confirmed = true);
            return confirmed;
        }

        public void ShowErrorMessage(string text)
        {
            SolverenMessageBox.Show(text, ViewHelper.GetTranslation(TranslationKeys.TITLE_ERROR));
        }

        public string RequestValueFromUser(string headline)
        {
            var viewModel = ServiceLocator.Current.GetInstance<ValueInputViewModel>();
            viewModel.Headline = headline;
            // Cleared so the result is only what was typed in this request.
            viewModel.Value = null;
            // Only a true dialog result counts; false or null gives null.
            return new ValueInput(Owner) { DataContext = viewModel }.ShowDialog() == true ? viewModel.Value : null;
        }

        public string RequestMultipleChoiceValueFromUser(string titleKey, Dictionary<string, string> choices)
        {
            var viewModel = new ValueListInputViewModel<string>(titleKey, null, choices);
            return new ValueListInput(Owner) { DataContext = viewModel }.ShowDialog() == true ? viewModel.SelectedValue : null;
        }

        public bool ShowDialog(DialogViewModel viewModel)
        {
            return new DialogView { DataContext = viewModel, Owner = Owner }.ShowDialog() == true;
        }

        /// <summary>
        /// Not part of IUserInteractionService; the dialog's result is not used.
        /// </summary>
        public void ShowMaterialDesignDialog(object viewModel)
        {
            new MaterialDesignDialogView { DataContext = viewModel, Owner = Owner }.ShowDialog();
        }

        public void ShowAboutDialog()
        {
            var about = new AboutWindow();
            var window = new Window
            {
                Content = about,
                Owner = Owner,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ShowInTaskbar = false
            };
            // The About content asks to close through its event, since it is not a window itself
            // and the wrapping Window must be closed for ShowDialog to return.
            about.RequestClosing += sender => window.Close();
            window.ShowDialog();
        }
    }
}
