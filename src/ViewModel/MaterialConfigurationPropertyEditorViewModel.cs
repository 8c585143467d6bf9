/*
 * Drives a dialog for naming a work parameter database and setting its display name and help link.
 * Every assignment to Name or HelpLink re-runs validation. CanSave is set only when the name is
 * non-empty with no whitespace or invalid file name characters, passes the usage check, and the
 * link is empty or an absolute URI. The same checks produce per-field error texts through
 * IDataErrorInfo, except that the first Name query reports no error.
 */
using System.Linq;
using System;
using System.ComponentModel;
using System.IO;
using DentalConfig;
using DentalDB.DataAccess.Model;
using WorkParamConfigToolWPF.Services;

namespace WorkParamConfigToolWPF.ViewModel
{
    public class MaterialConfigurationPropertyEditorViewModel : DialogViewModel, IDataErrorInfo
    {
        private string _name;
        private string _helpLink;
        private readonly string _title;
        private readonly Func<string, string> _getFilenameFunc;

        public MaterialConfigurationPropertyEditorViewModel(
            string dbName, bool editMode,
            string title,
            Func<string, string> getFilenameFunc)
        {
            // Edit mode and the filename function are set before Name, because the Name setter
            // validates immediately and the usage check reads both.
            IsInEditMode = editMode;
            var info = WorkParamsInfo.Default;
            _title = title;
            _getFilenameFunc = getFilenameFunc;
            // Name is set before HelpLink, so the first validation sees a null link, which passes
            // as empty.
            Name = dbName;
            // Only in edit mode do display name and help link start from WorkParamsInfo.Default;
            // otherwise both start as null.
            DisplayName = editMode ? info.NameExtended : null;
            HelpLink = editMode ? info.HelpLink : null;
        }

        public bool IsInEditMode { get; private set; }

        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                Validate();
            }
        }

        public string DisplayName { get; set; }

        public string HelpLink
        {
            get => _helpLink;
            set
            {
                _helpLink = value;
                Validate();
            }
        }

        public override string Title { get { return _title; } }

        public override IDialogControl DialogControl { set { } }

        public override bool ShowDefaultActions { get { return true; } }

        private void Validate()
        {
            // The checks run left to right, so the filename function is only called once the name
            // itself is valid.
            CanSave = IsValidName(Name) && IsUnusedName(Name) && IsValidHelpLink(HelpLink);
        }

        private bool IsValidName(string name)
        {
            // Examples: "Crowns" passes, "My DB" fails on the space, and "" or null fails
            // outright.
            return !string.IsNullOrEmpty(name) && name.All(c => !(char.IsWhiteSpace(c) || Path.GetInvalidFileNameChars().Contains(c)));
        }

        // This method does not have the proper semantics for the edit case (if one does not know the old name).
        // But this does not matter as it ist just used in case of errors
        private bool IsUnusedName(string name) { return IsInEditMode || _getFilenameFunc(Name) != null; }

        private bool IsValidHelpLink(string link)
        {
            // An empty link is allowed; "docs/page" fails because it is not an absolute URI.
            return string.IsNullOrEmpty(link) || Uri.TryCreate(link, UriKind.Absolute, out _);
        }

        #region IDataErrorInfo

        /// <summary>
        /// Set by the first Name query and never cleared, so later queries always report errors.
        /// </summary>
        private bool _emptyNameHasBeenIgnoredOnce;

        public string this[string columnName]
        {
            get
            {
                if (columnName == nameof(Name))
                {
                    if (!_emptyNameHasBeenIgnoredOnce)
                    {
                        // Ignore empty name input validation error at the beginning
                        // (otherwise we show the input as wrong instantly when the window is opened)
                        _emptyNameHasBeenIgnoredOnce = true;
                        return null;
                    }

                    // The name-format error is reported before the usage error, so only the first
                    // failing check's message shows.
                    if (!IsValidName(Name))
                    {
                        return ConfigBase.Translation["WorkParamConfigToolWPF.MaterialConfigurationPropertyEditor.NameError"];
                    }

                    if (!IsUnusedName(Name))
                    {
                        return ConfigBase.Translation["WorkParamConfigToolWPF.WorkParamsDBExists"];
                    }
                }
                else if (columnName == nameof(HelpLink))
                {
                    if (!IsValidHelpLink(HelpLink))
                    {
                        return ConfigBase.Translation["WorkParamConfigToolWPF.MaterialConfigurationPropertyEditor.HelpLinkError"];
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// No object-level error is reported; all messages come per field from the indexer.
        /// </summary>
        public string Error { get { return null; } }

        #endregion
    }
}
