/*
 * Collects message boxes and small UI helpers for the WPF tool. Initialize creates one instance
 * whose constructor subscribes to messenger tokens, so a view model can show an information,
 * warning or error box, or open Explorer, just by sending a NotificationMessage with the matching
 * token. The confirmation helpers build MultiMessageBox choices and run the action tied to the
 * chosen button, either a callback or a message sent back through the messenger. Texts are
 * resolved as translation keys through GetTranslation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Messaging;
using DentalConfig;
using DentalConfig.Utils;
using System.Diagnostics.Contracts;

namespace WorkParamConfigToolWPF.Utils
{
    class ViewHelper
    {
        /// <summary>
        /// Notification texts sent with the confirm and cancel tokens, so a receiver that uses one
        /// token for both choices can tell them apart.
        /// </summary>
        public const string CONFIRMATION_NOTIFICATION = "confirmation";
        public const string REFUTATION_NOTIFICATION = "refutation";

        /// <summary>
        /// Holds the instance created by Initialize, keeping the object registered with the
        /// messenger referenced.
        /// </summary>
        private static ViewHelper _instance;

        private ViewHelper()
        {
            // The notification carries the text or translation key, and each token gets its box
            // title from a fixed key.
            Messenger.Default.Register<NotificationMessage>(this, "show_message_box", (msg) => SolverenMessageBox.Show(GetTranslation(msg.Notification), GetTranslation("Information.Title")));
            Messenger.Default.Register<NotificationMessage>(this, "show_warning_message_box", (msg) => SolverenMessageBox.Show(GetTranslation(msg.Notification), GetTranslation("Warning.Title")));
            Messenger.Default.Register<NotificationMessage>(this, "show_error_message_box", (msg) => SolverenMessageBox.Show(GetTranslation(msg.Notification), GetTranslation("Error.Title")));
            Messenger.Default.Register<NotificationMessage>(this, "open_explorer", (msg) => OpenInExplorer(msg.Notification));
        }

        /// <summary>
        /// Must run before any of these tokens are sent, because until then nothing is registered
        /// to handle them.
        /// </summary>
        public static void Initialize()
        {
            _instance = new ViewHelper();
        }

        public static string GetTranslation(string text)
        {
            // Starts from the key itself, so when TryTranslate finds no entry the input comes back
            // unchanged.
            var trans = text;
            ConfigBase.Translation.TryTranslate(text, ref trans);
            return trans;
        }

        static void ConfirmWarningMessageBox(string message, IList<Tuple<MultiMessageBoxItemData, Action>> items)
        {
            // Show returns the index of the chosen item, or -1 when none was chosen. That index
            // selects the action at the same position in items, so the list order defines the
            // mapping. The message is passed as given, not through GetTranslation.
            var result = MultiMessageBox.Show(message, items.Select(i => i.Item1).ToList());
            if (result == -1) return;
            items[result].Item2();
        }

        static void ConfirmWarningMessageBox(string message, IList<Tuple<MultiMessageBoxItemData, object, string>> messageItems, object resultTarget)
        {
            ConfirmWarningMessageBox(message, messageItems.Select(i =>
            {
                // A choice becomes a message to resultTarget, with Item2 as the token and Item3 as
                // the notification text; a null token makes the choice do nothing.
                Action action = i.Item2 != null
                                  ? (() => Messenger.Default.Send(new NotificationMessage(null, resultTarget, i.Item3), i.Item2))
                                  : (() => { });

                return Tuple.Create(i.Item1, action);
            }).ToList());
        }

        public static void ConfirmDangerousOperation(object resultTarget, object confirmedMessageToken, object refuteMessageToken = null)
        {
            ConfirmCancelMessageBox("WorkParamConfigToolWPF.ConfirmDangerousOperation", resultTarget, confirmedMessageToken, refuteMessageToken);
        }

        public static void ConfirmDangerousOperation(System.Action confirmedContinuation, System.Action refutedContinuation = null)
        {
            ConfirmCancelMessageBox("WorkParamConfigToolWPF.ConfirmDangerousOperation", confirmedContinuation, refutedContinuation);
        }

        public static void HandleUnsavedChanges(System.Action saveContinuation, System.Action discardContinuation, System.Action cancelContinuation = null)
        {
            var save = new MultiMessageBoxItemData(GetTranslation("WorkParamConfigToolWPF.SaveChanges"), GetTranslation("WorkParamConfigToolWPF.SaveChangesDescription"), ConfigBase.Icon["SaveIcon"]);
            var discard = new MultiMessageBoxItemData(GetTranslation("WorkParamConfigToolWPF.DiscardChanges"), GetTranslation("WorkParamConfigToolWPF.DiscardChangesDescription"), ConfigBase.Icon["ClearWhite"]);
            var cancel = new MultiMessageBoxItemData(GetTranslation("Cancel"), GetTranslation("WorkParamConfigToolWPF.CancelDescription"), ConfigBase.Icon["Close.Icon"]);

            var message = "WorkParamConfigToolWPF.DiscardChangesMessage";
            // Index 0 saves, 1 discards and 2 cancels; a null cancelContinuation is replaced by a
            // no-op.
            var items = new List<Tuple<MultiMessageBoxItemData, Action>>
            {
                Tuple.Create(save, saveContinuation),
                Tuple.Create(discard, discardContinuation),
                Tuple.Create(cancel, cancelContinuation ?? (() => { })),
            };

            ConfirmWarningMessageBox(message, items);
        }

        public static void ConfirmCancelMessageBox(string message, object resultTarget, object confirmedMessageToken, object refuteMessageToken = null)
        {
            var confirm = new MultiMessageBoxItemData(GetTranslation("WorkParamConfigToolWPF.UI.Continue"), "", ConfigBase.Icon["Confirm"]);
            var cancel = new MultiMessageBoxItemData(GetTranslation("Cancel"), GetTranslation("WorkParamConfigToolWPF.CancelDescription"), ConfigBase.Icon["Close.Icon"]);

            var messageItems = new List<Tuple<MultiMessageBoxItemData, object, string>>
            {
                Tuple.Create(confirm, confirmedMessageToken, CONFIRMATION_NOTIFICATION),
                Tuple.Create(cancel, refuteMessageToken, REFUTATION_NOTIFICATION),
            };

            ConfirmWarningMessageBox(message, messageItems, resultTarget);
        }

        public static void ConfirmCancelMessageBox(string message, Action confirmedContinuation, Action refutedContinuation = null, string continueDescriptionId = null, string cancelDescriptionId = null)
        {
            // A null translation result becomes an empty description, and the cancel description
            // falls back to the default key.
            var confirm = new MultiMessageBoxItemData(GetTranslation("WorkParamConfigToolWPF.UI.Continue"), GetTranslation(continueDescriptionId) ?? "", ConfigBase.Icon["Confirm"]);
            var cancel = new MultiMessageBoxItemData(GetTranslation("Cancel"), GetTranslation(cancelDescriptionId ?? "WorkParamConfigToolWPF.CancelDescription"), ConfigBase.Icon["Close.Icon"]);

            var items = new List<Tuple<MultiMessageBoxItemData, Action>>
            {
                Tuple.Create(confirm, confirmedContinuation),
                Tuple.Create(cancel, refutedContinuation ?? (() => { })),
            };

            ConfirmWarningMessageBox(message, items);
        }

        private static void OpenInExplorer(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            // Any exception from opening Explorer is swallowed, so it does not reach the code that
            // sent the message.
            try
            {
                // The text before the first '|' is the path and the remaining parts are passed as
                // the second argument. For example, "dir|a|b" opens "dir" with ["a", "b"].
                var parts = path.Split('|');

                if (parts.Length == 1)
                {
                    FileUtil.OpenFileInExplorer(parts[0]);
                }
                else if (parts.Length > 1)
                {
                    FileUtil.OpenFileInExplorer(parts[0], parts.Skip(1).ToArray());
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The holder is created at once and disposed on the current thread's dispatcher at
        /// ApplicationIdle priority, so disposal waits until higher-priority queued work, such as
        /// input and rendering, has run. Call it on the UI thread.
        /// </summary>
        public static void ShowHourGlassUntilIdle()
        {
            var hourGlassHolder = new DentalGUIHelper.HourGlassHolder();

            // schedule destruction of hourglass in most low priority message loop
            Dispatcher.CurrentDispatcher.BeginInvoke(new System.Action(hourGlassHolder.Dispose), DispatcherPriority.ApplicationIdle);
        }
    }


}
