/*
 * Backs the main window of the work-parameter configuration tool. It exposes the current main
 * content, the current sidebar, the window title and the menu commands to the view. It switches,
 * copies and edits work-parameter database files, listed in
 * ApplicationSettings.LocalWorkParamsDBList. It talks to other view models and views through
 * MvvmLight Messenger messages and tokens, not direct calls. Saving, discarding and the dirty
 * state are delegated to whichever MainContentViewModel is current. The constructor must set up
 * the commands before MainMenuEntries, because each menu entry copies a command reference when it
 * is built.
 */
using DentalConfig;
using static DentalDB.Config;
using DentalDB.DataAccess.Model;
using DentalGUIHelper;
using welnodor.Maintenance;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using MaterialDesignThemes.Wpf;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WorkParamConfigToolWPF.Services;
using WorkParamConfigToolWPF.Utils;
using WorkParamConfigToolWPF.Views;

namespace WorkParamConfigToolWPF.ViewModel
{
	/// <summary>
	/// Message asking the main window to change its content headline. HeadlineBase is a translation
	/// key and HeadlineParameter is put into its {0} placeholder by OnUpdateHeadline.
	/// </summary>
	public class UpdateHeadline : MessageBase
	{
		public UpdateHeadline(string headlineBase, string headlineParameter = "")
		{
			HeadlineBase = headlineBase;
			HeadlineParameter = headlineParameter;
		}
		public string HeadlineBase { get; set; }
		public string HeadlineParameter { get; set; }
	}

	/// <summary>
	/// Empty message that SearchCommand broadcasts so that a view holding the search box can give
	/// it focus.
	/// </summary>
	public class FocusSearchBox : MessageBase
	{
	}

	/// <summary>
	/// One menu item. The icon and translated text are looked up once, when the item is
	/// constructed, so later changes to ConfigBase lookups do not reach an existing entry.
	/// </summary>
	public class MainMenuEntry
	{
		public System.Windows.Media.Imaging.BitmapSource Icon { get; private set; }
		public string Text { get; private set; }
		public ICommand Command { get; private set; }
		public object CommandParameter { get; private set; }
		/// <summary>
		/// Links the entry to the content or sidebar view model type it opens. It is null for
		/// entries that only run an action.
		/// </summary>
		public Type RelatedContentType { get; private set; }
		public MainMenuEntry(string iconKey, string textKey, ICommand command, object commandParameter = null, Type relatedContentType = null)
		{
			Icon = ConfigBase.Icon[iconKey];
			Text = ConfigBase.Translation[textKey];
			Command = command;
			CommandParameter = commandParameter;
			RelatedContentType = relatedContentType;
		}
	}

	public class MainMenuEntries
	{
		public MainMenuEntry OpenDrawer { get; private set; }
		public MainMenuEntry About { get; private set; }
		public MainMenuEntry EditCustomFields { get; private set; }
		public MainMenuEntry EditProjectParameters { get; private set; }
		public MainMenuEntry EditRestorations { get; private set; }
		public MainMenuEntry EditParameters { get; private set; }
		public MainMenuEntry EditMaterials { get; private set; }
		public MainMenuEntry EditMaterialConfiguration { get; private set; }
		public MainMenuEntry CopyMaterialConfiguration { get; private set; }
		public MainMenuEntry LoadMaterialConfiguration { get; private set; }
		public MainMenuEntry CloseDrawer { get; private set; }

		/// <summary>
		/// Reads the command properties of parentVM, so it needs them to be assigned already. If it
		/// ran before InitializeCommands, every entry except the drawer entries would hold a null
		/// command.
		/// </summary>
		public MainMenuEntries(WorkParamsConfigToolViewModel parentVM)
		{
			// The drawer entries use MaterialDesign's routed DrawerHost commands, with Dock.Left
			// as the parameter that picks the side.
			OpenDrawer = new MainMenuEntry("Menu_24x24", "WorkParamConfigToolWPF.UI.OpenNavigationDrawer", DrawerHost.OpenDrawerCommand, Dock.Left);
			CloseDrawer = new MainMenuEntry("BackIcon_24x24", "WorkParamConfigToolWPF.UI.CloseNavigationDrawer", DrawerHost.CloseDrawerCommand, Dock.Left);
			LoadMaterialConfiguration = new MainMenuEntry("LoadIcon_24x24", "WorkParamConfigToolWPF.UI.LoadWorkParamDB", parentVM.LoadWorkParamsDBCommand);
			CopyMaterialConfiguration = new MainMenuEntry("DuplicateDarkIcon_24x24", "WorkParamConfigToolWPF.UI.CopyWorkParamDB", parentVM.CopyWorkParamsDBCommand);
			EditMaterialConfiguration = new MainMenuEntry("UpdateEntry_24x24", "WorkParamConfigToolWPF.UI.EditWorkParamDB", parentVM.EditWorkParamsDBCommand);
			EditMaterials = new MainMenuEntry("Materials_24x24", "WorkParamConfigToolWPF.ButtonEditMaterialParameters", parentVM.EditMaterialParametersCommand, null, typeof(MaterialSidebarViewModel));
			EditParameters = new MainMenuEntry("Parameters_24x24", "WorkParamConfigToolWPF.EditParameter.Title", parentVM.EditParametersCommand, null, typeof(ParameterSidebarViewModel));
			EditRestorations = new MainMenuEntry("Restorations_24x24", "WorkParamConfigToolWPF.EditWorkType.Title", parentVM.EditWorkTypesCommand, null, typeof(WorkTypeSidebarViewModel));
			EditProjectParameters = new MainMenuEntry("ProjectParameters_24x24", "WorkParamConfigToolWPF.ButtonTreatmentParameters", parentVM.EditTreatmentParamsCommand, null, typeof(TreatmentParameterEditorViewModel));
			EditCustomFields = new MainMenuEntry("CustomInfoFields_24x24", "WorkParamConfigToolWPF.CustomInfoFields.Title", parentVM.EditCustomInfoFieldsCommand, null, typeof(CustomInfoFieldsViewModel));
			About = new MainMenuEntry("About_24x24", "About", parentVM.AboutCommand);
		}
	}

	public class WorkParamsConfigToolViewModel : ViewModelBase, IRevertibleChangeTracking
	{
		private readonly INavigator _navigator;

		/// <summary>
		/// Starts on the shared EmptyViewModel from the IoC container. The CurrentMainContent
		/// setter keeps this field from ever becoming null, so the members that delegate to it need
		/// no null checks.
		/// </summary>
		private MainContentViewModel _currentMainViewModel = SimpleIoc.Default.GetInstance<EmptyViewModel>();

		/// <summary>
		/// Key that marks the default database in LocalWorkParamsDBList. It is also passed as the
		/// starting name for a copy.
		/// </summary>
		private const string INITIAL_VALUE_NEW_WORK_PARAMS_DB = "";
		private const string DEFAULT_DB_DISPLAY_NAME = "Default";

		private ISidebarViewModelBase _currentSidebarViewModel;
		private readonly WorkTypeSidebarViewModel _workTypeSidebar;
		private readonly ParameterSidebarViewModel _parameterSidebar;
		private readonly MaterialSidebarViewModel _materialSidebar;
		private readonly IUserInteractionService _userInteractionService;
        private string _mainContentHeadline;
        private bool _expertMode;
		private readonly string _workParamDBDirectory;
		private string _currentWorkParamsDB;

        #region Constructor

        public WorkParamsConfigToolViewModel(INavigator navigator, MaterialSidebarViewModel materialSidebar, WorkTypeSidebarViewModel workTypeSidebar, ParameterSidebarViewModel parameterSidebar, IUserInteractionService userInteractionService)
        {
            // _navigator has to be assigned before the ExpertMode assignment below, because the
            // ExpertMode setter calls it when the value is false.
            _navigator = navigator;
            _navigator.SetMainWindow(this);
            // The material sidebar is the starting sidebar. The ExpertMode setter also falls back
            // to it when expert mode is turned off.
            _currentSidebarViewModel = _materialSidebar = materialSidebar;
            _workTypeSidebar = workTypeSidebar;
            _parameterSidebar = parameterSidebar;
            _userInteractionService = userInteractionService;
			_workParamDBDirectory = Path.GetDirectoryName(ApplicationSettings.WorkParamsDB);
			// disable jaw motion selection
			ApplicationSettings.JawMotionShowMovementMarkerScanSelectionEffective = false;

			// Goes through the ExpertMode setter. When the result is false, the setter first asks
			// the navigator to show the material sidebar.
			ExpertMode = Config.ApplicationSettings != null && Config.ApplicationSettings.EnableExpertModeOnStartup;

            HintViewModel = new HintViewModel();

            // Each registration uses this instance as the recipient. The "reload_parameters"
            // registration only reacts to NotificationMessages sent with that token.
            Messenger.Default.Register<ExtractWorkParametersFileDialogResult>(this, msg => ExtractWorkParameters(msg.Filename));
            Messenger.Default.Register<NotificationMessage>(this, "reload_parameters", msg => ReloadSidebarContents());
            Messenger.Default.Register<UpdateHeadline>(this, OnUpdateHeadline);
			Messenger.Default.Register<IsContentChanged>(this, OnContentChanged);
            InitializeCommands();
            MainMenuEntries = new MainMenuEntries(this);
        }

        #endregion

        public MainMenuEntries MainMenuEntries { get; private set; }

        #region Properties

        public HintViewModel HintViewModel { get; private set; }

        public MainContentViewModel CurrentMainContent
        {
            get { return _currentMainViewModel; }
            set
            {
                if (value == null)
                {
                    // Callers that want a blank page must assign EmptyViewModel instead of null.
                    throw new ArgumentException("Do not set CurrentMainContent to null. Use EmptyViewModel instead.");
                }
                _currentMainViewModel = value;
                RaisePropertyChanged(() => CurrentMainContent);
            }
        }

        public ISidebarViewModelBase CurrentSidebar
        {
            get { return _currentSidebarViewModel; }
            set
            {
                _currentSidebarViewModel = value;
                RaisePropertyChanged(() => CurrentSidebar);
            }
        }

        /// <summary>
        /// Reloads all three sidebars from the DAO layer. It runs after a database switch and on
        /// the "reload_parameters" message.
        /// </summary>
        public void ReloadSidebarContents()
        {
            _workTypeSidebar.LoadWorkTypes();
            _materialSidebar.LoadMaterials();
            _parameterSidebar.LoadParameters();
        }

        /// <summary>
        /// Leaves the discard logic entirely to the current main content view model.
        /// </summary>
        public void RejectChanges()
        {
            _currentMainViewModel.RejectChanges();
        }

        public void AcceptChanges()
        {
            using (new HourGlassHolder())
            {
                _currentMainViewModel.AcceptChanges();
                // Title is raised again because its trailing "*" depends on IsChanged, which
                // should now be false.
                RaisePropertyChanged(() => Title);
            }
        }

        private void LoadWorkParamsDB()
		{
            // Maps file paths to display names, showing the default entry as "Default".
            // ToDictionary throws if two entries end up with the same display name, for example
            // when a real key is already "Default".
            var dbListMapped = ApplicationSettings.LocalWorkParamsDBList
                .Select(x => new KeyValuePair<string, string>(x.Key == INITIAL_VALUE_NEW_WORK_PARAMS_DB ? DEFAULT_DB_DISPLAY_NAME : x.Key, x.Value))
                .ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
            var workParamDBFile = _userInteractionService.RequestMultipleChoiceValueFromUser("WorkParamConfigToolWPF.UI.LoadWorkParamDBDialogHeadline", dbListMapped);
            // A null answer from the dialog skips the switch, and the current database stays
            // loaded.
            if(workParamDBFile != null)
				SwitchWorkParamDB(workParamDBFile);
        }

        private void EditWorkParamsDB()
        {
			// For the default database the edit dialog uses a separate, parameterless title and
			// receives "Default" as the name. Any other database gets its own name put into the
			// title.
			var headline = CurrentDBName != INITIAL_VALUE_NEW_WORK_PARAMS_DB ? string.Format(ConfigBase.Translation["WorkParamConfigToolWPF.MaterialConfigurationPropertyEditor.EditTitle"], CurrentDBName) : ConfigBase.Translation["WorkParamConfigToolWPF.MaterialConfigurationPropertyEditor.EditDefaultTitle"];
			// GetWorkParamDBFileName is passed in as a callback, so the dialog can check names
			// using the same naming rule and existence check as copying.
			var vm = new MaterialConfigurationPropertyEditorViewModel(CurrentDBName != INITIAL_VALUE_NEW_WORK_PARAMS_DB ? CurrentDBName : DEFAULT_DB_DISPLAY_NAME, true, headline, GetWorkParamDBFileName);
            if (_userInteractionService.ShowDialog(vm))
            {
                SaveMaterialConfigurationProperties(vm);
            }
        }

        /// <summary>
        /// Writes to WorkParamsInfo.Default, which belongs to whichever database is loaded. Callers
        /// must therefore switch to the target database before calling this.
        /// </summary>
        private void SaveMaterialConfigurationProperties(MaterialConfigurationPropertyEditorViewModel vm)
        {
	        WorkParamsInfo info = WorkParamsInfo.Default;
            info.NameExtended = vm.DisplayName;
            info.HelpLink = vm.HelpLink;
            info.Save();
        }


        internal void LoadWorkParamsDB(string dbName)
        {
            var localWorkParamsDBList = ApplicationSettings.LocalWorkParamsDBList;
            // Falls back to the first listed database when dbName is not found. First() throws if
            // the list is empty.
            var filepath = localWorkParamsDBList.Any(db => db.Key == dbName) ? localWorkParamsDBList.Single(db => db.Key == dbName).Value : localWorkParamsDBList.First().Value;
            SolverenAppInfo.StatisticsLogUsage("LoadWorkParamsDB");
            SolverenAppInfo.StatisticsLogUsage("LoadWorkParamsDB_" + Path.GetFileName(filepath));
            SwitchWorkParamDB(filepath);
        }

		/// <summary>
		/// Any exception during the switch is caught and shown to the user as an error.
		/// _currentWorkParamsDB is assigned before the DAO reload, so after a failed reload it
		/// already names the new file.
		/// </summary>
		private void SwitchWorkParamDB(string fileName)
		{
			try
			{
			    using (new HourGlassHolder())
                {
                    // The old info object is captured before the reload, so the hash is logged
                    // only when the reload gives a different WorkParamsInfo.Default.
                    var oldWorkParams = WorkParamsInfo.Default;
					SolverenAppInfo.StatisticsLogUsage("SwitchToWorkParamsDB");
                    SolverenAppInfo.StatisticsLogUsage("SwitchToWorkParamsDB_" + Path.GetFileName(fileName));
                    _currentWorkParamsDB = fileName;
					Utils.Helper.ReloadDAOFactory(fileName);
                    // The view goes back to the empty page before the sidebars reload, so no
                    // editor stays open on data from the previous database.
                    _navigator.TryNavigateToEmptyPage();
                    ReloadSidebarContents();
                    var newWorkParams = WorkParamsInfo.Default;
                    if (newWorkParams != null && oldWorkParams != newWorkParams)
                    {
	                    SolverenAppInfo.StatisticsLogUsage("SwitchToWorkParamsDBHash_" + newWorkParams.HashSHA1);
	                    SolverenAppInfo.StatisticsLogUsage("SwitchToWorkParamsDBHashByName_" + newWorkParams.HashSHA1 + "_" + Path.GetFileName(fileName));
                    }
                    // Notifies other view models through the "work_param_db_changed" token after
                    // the new DAO and sidebars are ready.
                    Messenger.Default.Send(new NotificationMessage(""), "work_param_db_changed");
                }
			}
			catch (Exception ex)
			{
				ShowWorkParamDBLoadError(ex);
			}
		}

		private void ShowWorkParamDBLoadError(Exception ex)
		{
			string error = ViewHelper.GetTranslation("WorkParamConfigToolWPF.WorkParamDBLoadError");
			// The user sees the translated prefix followed by the messages of the whole
			// inner-exception chain. The message box itself is shown by whoever handles the
			// "show_error_message_box" token.
			error += DentalConfig.Utils.ExceptionHelper.GetExceptionMessageIncludingInnerExceptions(ex);
			Messenger.Default.Send(new NotificationMessage(error), "show_error_message_box");

		}

		private void ExtractWorkParameters(string fileName)
		{
			string extension = Path.GetExtension(fileName).ToLowerInvariant();
			byte[] rawData = null;
			// The extension check ignores case, so ".DentalProject" also matches. Files with any
			// other extension are ignored without a message.
			if (extension == ".dentalproject")
			{
				// This runs outside the try block, so an exception while reading the project file
				// goes to the Messenger caller instead of the console.
				rawData = Helper.GetWorkParamsFromDentalProject(fileName);
				var directory = Path.GetDirectoryName(fileName);
				string target = null;
				try
				{
					// Writes WorkParamsDB.xml next to the project file, replacing any file of that
					// name. On failure it logs to the console and returns before "open_explorer"
					// is sent.
					target = Path.Combine(directory, "WorkParamsDB.xml");
					File.WriteAllBytes(target, rawData);
				}
				catch (Exception ex)
				{
					Console.WriteLine("An error occurred storing work params data.");
					Console.WriteLine(DentalConfig.Utils.ExceptionHelper.GetExceptionMessageIncludingInnerExceptions(ex));
					return;
				}
				Messenger.Default.Send(new NotificationMessage(target), "open_explorer");
			}
		}

		private void CopyCurrentWorkParamsDB()
		{
			var headline = string.Format(ConfigBase.Translation["WorkParamConfigToolWPF.CopyWorkParamsDB.Headline"], CurrentDBDisplayName);
			var vm = new MaterialConfigurationPropertyEditorViewModel(INITIAL_VALUE_NEW_WORK_PARAMS_DB, false, headline, GetWorkParamDBFileName);
			if(_userInteractionService.ShowDialog(vm))
			{
				// The dialog name is normalized again here. A null result means a file with that
				// name already exists, and the copy is dropped without any message.
				var copyDbName = GetWorkParamDBFileName(vm.Name);
				if(string.IsNullOrEmpty(copyDbName))
				{
					return;
				}

				// Path.Combine returns _currentWorkParamsDB unchanged when it is already a rooted
				// path, so this works for both bare file names and full paths.
				var currentDBFullName = Path.Combine(_workParamDBDirectory, _currentWorkParamsDB);
				var copyDbFullName = Path.Combine(_workParamDBDirectory, copyDbName);
				using (new HourGlassHolder())
				{
					SolverenAppInfo.StatisticsLogUsage("CopyCurrentWorkParamsDB");
					// File.Copy and the switch to the copy run in that order. The copied
					// DisplayName and HelpLink are then saved into the new file, not the source.
					// Exceptions from File.Copy are not caught here.
					File.Copy(currentDBFullName, copyDbFullName);
					SwitchWorkParamDB(copyDbName);
					SaveMaterialConfigurationProperties(vm);
					RaisePropertyChanged(() => Title);
				}
			}
		}

		/// <summary>
		/// Adds the "WorkParamsDB-" prefix and the ".xml" suffix only where they are missing,
		/// checking case-sensitively. For example, "Lab1" becomes "WorkParamsDB-Lab1.xml", while
		/// "WorkParamsDB-Lab1.xml" stays the same. Returns null if that file already exists in the
		/// database directory.
		/// </summary>
		private string GetWorkParamDBFileName(string workParamDBName)
		{
			var filename = workParamDBName;
			if (!filename.StartsWith("WorkParamsDB-"))
			{
				filename = "WorkParamsDB-" + filename;
			}

			if (!filename.EndsWith(".xml"))
			{
				filename = filename + ".xml";
			}

			var testPath = Path.Combine(_workParamDBDirectory, filename);
			if (File.Exists(testPath))
			{
				return null;
			}

			return filename;
		}

        private void OnUpdateHeadline(UpdateHeadline headlineMessage)
        {
            // The translated base text acts as the format string. A translation with no {0}
            // placeholder simply drops HeadlineParameter.
            MainContentHeadline = string.Format(ConfigBase.Translation[headlineMessage.HeadlineBase], headlineMessage.HeadlineParameter);
        }


		private void OnContentChanged(IsContentChanged obj)
		{
			// Relays a content change to the bindings for IsChanged and Title, which both read the
			// current main view model.
			RaisePropertyChanged(() => IsChanged);
			RaisePropertyChanged(() => Title);
		}

		public WorkParamsConfigToolViewModel ThisViewModel
		{
			get
			{
				return this;
			}
		}

		/// <summary>
		/// Builds the window caption. For example, with headline "Materials", database display name
		/// "Default" and unsaved changes, the result is "Materials ‒ Default* - " followed by the
		/// vendor product name and version. With no headline, only the database name is used.
		/// </summary>
		public string Title
		{
			get
			{
				var title = MainContentHeadline;
				var dbName = CurrentDBDisplayName;
				var headline = string.IsNullOrEmpty(title) ? dbName : $"{title} ‒ {dbName}";
				var dirtyIndicator = CanSave() ? headline + "*" : headline;
				var nameAndversion = Config.ApplicationSettings.VendorProductNameAndVersion;
				return $"{dirtyIndicator} - {nameAndversion}";
			}
		}

		private string CurrentDBDisplayName
		{
			get
			{
				// Prefers the extended name stored in the database itself. Otherwise it falls back
				// to "Default" for the default key, or to the list key.
				return WorkParamsInfo.Default.NameExtended ?? (CurrentDBName == INITIAL_VALUE_NEW_WORK_PARAMS_DB ? DEFAULT_DB_DISPLAY_NAME : CurrentDBName);
			}
		}

		/// <summary>
		/// Finds the list entry whose path contains the current file name. _currentWorkParamsDB
		/// must already be set, because string.Contains throws on null. SingleOrDefault throws if
		/// more than one path matches. If none match, the key is null.
		/// </summary>
		internal string CurrentDBName => ApplicationSettings.LocalWorkParamsDBList.SingleOrDefault(db => db.Value.Contains(_currentWorkParamsDB)).Key;

		public string MainContentHeadline
		{
			get { return _mainContentHeadline; }
			set
			{
				_mainContentHeadline = value;
                RaisePropertyChanged(() => MainContentHeadline);
				RaisePropertyChanged(() => Title);
			}
		}

		public bool ExpertMode
        {
            get { return _expertMode; }
            set
			{
				// Turning expert mode off first moves to the material sidebar. If the navigator
				// refuses, the setter returns, and nothing changes or is raised.
				if (!value && !_navigator.TryNavigateToSidebar<MaterialSidebarViewModel>())
					return;

                _expertMode = value;

                RaisePropertyChanged(() => ExpertMode);
                RaisePropertyChanged(() => ExpertModeDescriptionVisible);
            }
        }

		public bool ShowToggleExpertMode => Config.ApplicationSettings.ShowOptionToToggleExpertMode;
        /// <summary>
        /// The description appears only when the toggle is offered and expert mode is off.
        /// </summary>
        public bool ExpertModeDescriptionVisible => Config.ApplicationSettings.ShowOptionToToggleExpertMode && !ExpertMode;


		#endregion
		#region ICommands

		/// <summary>
		/// Properties for ICommands - Logic
		/// </summary>
		public bool IsChanged => _currentMainViewModel.IsChanged;
		public RelayCommand SaveCommand { get; private set; }
		public RelayCommand CloseAppCommand { get; private set; }
		public RelayCommand<System.ComponentModel.CancelEventArgs> OnClosingCommand { get; private set; }
		public RelayCommand SearchCommand { get; private set; }

		/// <summary>
		/// Main Menu Commands
		/// </summary>
		public RelayCommand CopyWorkParamsDBCommand { get; private set; }
		public RelayCommand EditTreatmentParamsCommand { get; private set; }
		public RelayCommand EditCustomInfoFieldsCommand { get; private set; }
		public RelayCommand EditMaterialParametersCommand { get; private set; }
		public RelayCommand EditWorkTypesCommand { get; private set; }
		public RelayCommand EditParametersCommand { get; private set; }
        public RelayCommand LoadWorkParamsDBCommand { get; private set; }
        public RelayCommand EditWorkParamsDBCommand { get; private set; }
        public RelayCommand AboutCommand { get; private set; }
		public RelayCommand ShowHelpCommand { get; private set; }

		private void InitializeCommands()
		{
			// CanSave serves as the CanExecute check, so the save button follows IsChanged.
			SaveCommand = new RelayCommand(Save, CanSave);
			CloseAppCommand = new RelayCommand(CloseApp, () => true);
			OnClosingCommand = new RelayCommand<System.ComponentModel.CancelEventArgs>(OnClosingCommandExecuted);
			// The true argument is MvvmLight's keepTargetAlive flag. It keeps these lambda
			// closures from being collected, since RelayCommand otherwise refers to its delegates
			// weakly.
			SearchCommand = new RelayCommand(() => Messenger.Default.Send(new FocusSearchBox()), true);
			CopyWorkParamsDBCommand = new RelayCommand(CopyCurrentWorkParamsDB);
			EditTreatmentParamsCommand = new RelayCommand(() => _navigator.TryNavigateTo<TreatmentParameterEditorViewModel>(), true);
            EditCustomInfoFieldsCommand = new RelayCommand(() => _navigator.TryNavigateTo<CustomInfoFieldsViewModel>(), true);
			EditMaterialParametersCommand = new RelayCommand(() => _navigator.TryNavigateToSidebar<MaterialSidebarViewModel>(), true);
			EditWorkTypesCommand = new RelayCommand(() => _navigator.TryNavigateToSidebar<WorkTypeSidebarViewModel>(), true);
			EditParametersCommand = new RelayCommand(() => _navigator.TryNavigateToSidebar<ParameterSidebarViewModel>(), true);
            LoadWorkParamsDBCommand = new RelayCommand(LoadWorkParamsDB);
            EditWorkParamsDBCommand = new RelayCommand(EditWorkParamsDB);
            AboutCommand = new RelayCommand(ShowAboutDialog);
			ShowHelpCommand = new RelayCommand(ShowHelp);
		}

		private void ShowHelp()
		{
            // Opens the online help page through StartBrowser, which reports failures itself.
            StartBrowser("https://wiki.example/wiki/index.php/Editing_the_material_configuration");
		}

		private void ShowAboutDialog()
		{
			_userInteractionService.ShowAboutDialog();
		}

		private void Save()
		{
			AcceptChanges();
		}

		private bool CanSave()
		{
			return IsChanged;
		}

		private void CloseApp()
		{
			// If there are changes, the user picks save or discard, and both choices shut the
			// application down afterwards. ViewModelLocator.Cleanup is reached only on the path
			// without changes.
			if (IsChanged)
			{
				ViewHelper.HandleUnsavedChanges(() =>
				{
					AcceptChanges();
					Application.Current.Shutdown();
				},
					() =>
					{
						RejectChanges();
						Application.Current.Shutdown();
					});
                return;
            }
            ViewModelLocator.Cleanup();
			Application.Current.Shutdown();
		}

		private void OnClosingCommandExecuted(CancelEventArgs cancelEventArgs)
		{
			// The window close is always cancelled, and the shutdown is left to CloseApp. If
			// neither unsaved-changes callback runs, the window stays open.
			cancelEventArgs.Cancel = true;
			CloseApp();
		}
        #endregion

        private static void StartBrowser(string target) 
		{
            try {
				DentalConfig.Utils.ProcessFactory.Start(target);
            }
            catch (System.ComponentModel.Win32Exception noBrowser)
            {
                // Of the Win32Exceptions, only the one with this error code is reported. Other
                // Win32Exceptions are ignored, while any other exception type is shown in a
                // message box.
                if (noBrowser.ErrorCode == -2147467259)
                    SolverenMessageBox.Show(noBrowser.Message);
            }
            catch (System.Exception other)
            {
                SolverenMessageBox.Show(other.Message);
            }
        }
	}
}
