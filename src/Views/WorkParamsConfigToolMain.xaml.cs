/*
 * Main window of the work-parameter configuration tool. During initialization it restores the
 * current database and expert mode from an XML state file under the user settings directory, or
 * loads the database with an empty name when nothing was restored. On closing it writes them back,
 * and if that fails it lets the user cancel the close. After the first render it caps the window
 * width, and the export buttons run through TryFileOperation so failures end in a message box.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Xml.Serialization;
using DentalConfig;
using DentalConfig.Manage;
using DentalConfig.Utils;
using DentalGUIHelper;
using welnodor.Maintenance;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Win32;
using WorkParamConfigToolWPF.Utils;
using WorkParamConfigToolWPF.ViewModel;
using DentalDB;

namespace WorkParamConfigToolWPF.Views
{
	/// <summary>
	/// Carries the project path the user picked. It is sent on the default messenger to whichever
	/// recipients handle extraction.
	/// </summary>
	public class ExtractWorkParametersFileDialogResult : GalaSoft.MvvmLight.Messaging.MessageBase
	{
		public string Filename { get; set; }
	}

	public partial class WorkParamsConfigToolMain : PositionRememberingWindow
	{
		private SkinManager _skinManager;
		/// <summary>
		/// Set only in the constructor, when no position file exists and maximizing at startup is
		/// off. It is read once after the first render to give the window a default size.
		/// </summary>
		private readonly bool initialSizingRequired = false;

		public WorkParamsConfigToolMain()
		{
			// Before InitializeComponent, whose OnInitialized loads the configuration and may report
			// an error through the message boxes this registers.
			ViewHelper.Initialize();
			InitializeComponent();
			MaxHeight = SystemParameters.MaximizedPrimaryScreenHeight;
			KeywordWindowPosition = "WorkParamsConfigToolMain";
			if (!File.Exists(WindowPositionFile))
			{
				if (Config.ApplicationSettings!=null && Config.ApplicationSettings.MaximizeWindowOnStartUp)
				{
					WindowState = WindowState.Maximized;
				}
				else
				{
					initialSizingRequired = true;
				}
			}
			ContentRendered += OnContentRendered;
			Loaded += (s, e) =>
			{
				VisualTreeConfigurator.Walk(this);
				// Sized for two columns of material items.
				SizeLeftContentContainerToMaterials(2);
			};
			ApplySkin();
			if (ConfigBase.ApplicationSettings.AutoStyleTextBlock) {
				SetResourceReference(ForegroundProperty, "BlackBrush");
			}
		}

		/// <summary>
		/// Switches to Normal state and pins MainContent to the MaxMainContentWidth resource, so
		/// that an unbounded measure yields the window width at that content width; this becomes
		/// MaxWidth. Width then returns to auto (NaN). The handler unsubscribes itself, so this
		/// runs only on the first render before the previous state is restored.
		/// </summary>
		private void OnContentRendered(object sender, EventArgs e)
		{
			var oldState = WindowState;
			WindowState = WindowState.Normal;
			MainContent.Width = (double)TryFindResource("MaxMainContentWidth");
			var measuredSize = MeasureCore(new Size(double.PositiveInfinity, double.PositiveInfinity));
			MainContent.Width = double.NaN;
			MaxWidth = measuredSize.Width;
			if (initialSizingRequired)
			{
				Width = MaxWidth;
				Height = 900;
			}
			ContentRendered -= OnContentRendered;
			WindowState = oldState;
		}

		/// <summary>
		/// Does nothing when skinning is off. Otherwise it creates the skin manager once and
		/// applies the theme before the skin file.
		/// </summary>
		private void ApplySkin()
		{
			if(Config.ApplicationSettings.NoSkin)
			{
				return;
			}
			if(_skinManager==null)
			{
				_skinManager = new SkinManager(Config.ApplicationSettings.SkinDir, Config.ApplicationSettings.LoadBaseSkin, "wpct");
			}
			_skinManager.ApplyTheme(Config.ApplicationSettings);
			_skinManager.ApplySkin(Config.ApplicationSettings.SkinFile);
		}

		private void closeDrawer(object sender, RoutedEventArgs e)
		{
			NavigationDrawer.IsLeftDrawerOpen = false;
		}
		
		/// <summary>
		/// Exceptions from the dialog or from Send are reported by TryFileOperation.
		/// </summary>
		private void btnExtractWorkParameters_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			TryFileOperation(() =>
			{
				// Create OpenFileDialog 
				OpenFileDialog dlg = new OpenFileDialog();

				// Set filter for file extension and default file extension 
				dlg.Filter = "Dental project|*.dentalproject";
				dlg.Title = "Dental project selection";

				// Display OpenFileDialog by calling ShowDialog method 
				var result = dlg.ShowDialog();

				// ShowDialog returns a nullable bool, so both false and null count as not
				// confirmed, and nothing is sent.
				if(result==true)
				{
					SolverenAppInfo.StatisticsLogUsage("ExtractWorkParametersFromDentalProject");
					Messenger.Default.Send(new ExtractWorkParametersFileDialogResult() { Filename = dlg.FileName });
				}
			});
		}

		private void btnExportMaterialClassInfo_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			// Export controls
			TryFileOperation(() =>
			{
				ExportUtil.ExportMaterialClassInfo(true);
			});
		}

		// Export controls
		private void btn_ExportAllRecoInfos(object sender, System.Windows.RoutedEventArgs e)
		{
			TryFileOperation(() =>
			{
				ExportUtil.ExportAllRecoInfos(true);
			});
		}
		private void btn_ExportRecoTypesList(object sender, System.Windows.RoutedEventArgs e)
		{
			// Export controls
			TryFileOperation(() =>
			{
				ExportUtil.ExportRecoTypeList(true);
			});
		}
		private void btn_ExportMaterialList(object sender, System.Windows.RoutedEventArgs e)
		{
			// Export controls
			TryFileOperation(() =>
			{
				ExportUtil.ExportMaterialList(true);
			});
		}
		/// <summary>
		/// Differs from the "used" variant only in the flag: false here, true there.
		/// </summary>
		private void btn_ExportMaterialImages(object sender, System.Windows.RoutedEventArgs e)
		{
			// Export controls
			TryFileOperation(() =>
			{
				ExportUtil.ExportMaterialImages(false);
			});
		}

		private void btn_ExportMaterialImagesUsed(object sender, System.Windows.RoutedEventArgs e)
		{
			// Export controls
			TryFileOperation(() =>
			{
				ExportUtil.ExportMaterialImages(true);
			});
		}


		private void btn_ExportMaterialParametersList(object sender, System.Windows.RoutedEventArgs e)
		{
			// Export controls
			TryFileOperation(() =>
			{
				ExportUtil.ExportMaterialParametersList(true);
			});
		}
		private void btn_ExportConstructionParameterList(object sender, System.Windows.RoutedEventArgs e)
		{
			// Export controls
			TryFileOperation(() =>
			{
				ExportUtil.ExportConstructionParameterList(true);
			});
		}
		private void btn_GenerateWorkParams(object sender, System.Windows.RoutedEventArgs e)
		{
			// Export controls
			TryFileOperation(() =>
			{
				ExportUtil.GenerateWorkParams(true);
			});
		}
		private void btn_GenerateDependentParamTranslation(object sender, System.Windows.RoutedEventArgs e)
		{
			// Export controls
			TryFileOperation(() =>
			{
				ExportUtil.GenerateDependentParamTranslation(true);
			});
		}

		private void btn_ExportReorderedMaterialConfiguration(object sender, System.Windows.RoutedEventArgs e)
		{
			// Export controls
			TryFileOperation(() =>
			{
				ExportUtil.ExportReorderedMaterialConfiguration(true);
			});
		}

		// Try to do the given file operation.
		//
		// If any exception occurs, report a localized error message.
		private void TryFileOperation(System.Action op) {
			try {
				op();
			} catch (Exception ex) {
				SolverenMessageBox.Show(Config.Translation["WorkParamConfigToolWPF.FileOperationError"] + "\n\n" + ex, ErrorReporting.ErrorReportHeader);
			}
		}

		private void LoadedWalkTree(object sender, RoutedEventArgs e)
		{
			VisualTreeConfigurator.Walk(sender as DependencyObject);
		}
		/// <summary>
		/// Width of the second grid column is materialColumns times (item width + 2 × horizontal
		/// margin sum), plus 14. For example, with width 100 and margins 5 and 5: 2 × (100 + 20) +
		/// 14 = 254. If width plus margin is not positive, the column falls back to star sizing.
		/// </summary>
		public void SizeLeftContentContainerToMaterials(int materialColumns)
		{
			double width = (double)TryFindResource("MaterialItemWidth");
			var margin = (Thickness)TryFindResource("MaterialItemMargin");
			double totalMargin = (margin.Left + margin.Right);
			if(width + totalMargin > 0)
			{
				MainFrame.ColumnDefinitions[1].Width = new GridLength(materialColumns * (width + 2 * totalMargin) + 14);
			}
			else
			{
				MainFrame.ColumnDefinitions[1].Width = new GridLength(1, GridUnitType.Star);
			}
		}

		/// <summary>
		/// When SaveState returns false or throws, the prompt shows the state file path and any
		/// error text (empty for a false return). Cancel keeps the window open; OK proceeds with
		/// closing.
		/// </summary>
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			bool stateSaved = false;
			string errorMessage = "";
			try
			{
				stateSaved = SaveState();
			}
			catch (Exception ex)
			{
				ErrorReporting.HandleException(new Exception("SaveStateCrash", ex), true);
				errorMessage = ExceptionHelper.GetExceptionMessageIncludingInnerExceptions(ex);
			}

			if(!stateSaved && SolverenMessageBox.Show(Config.Translation.StringFormat("WorkParamConfigToolWPF.SaveStateFailed", SaveStateFile, errorMessage),
				this.Title, MessageBoxButton.OKCancel, MessageBoxImage.Error) == MessageBoxResult.Cancel)
			{
				// With a null argument there is nothing to cancel, so closing continues.
				if(e!=null)
				{
					e.Cancel = true;
					return;
				}
			}
			base.OnClosing(e);
		}

		/// <summary>
		/// Runs inside InitializeComponent, so DataContext must already be a
		/// WorkParamsConfigToolViewModel here. A missing file or a failed load falls back to
		/// LoadWorkParamsDB with an empty name.
		/// </summary>
		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);
			bool stateLoaded = false;
			try
			{
				stateLoaded = LoadState();
			}
			catch (Exception ex)
			{
				ErrorReporting.HandleException(new Exception("LoadStateCrash", ex), true);
				string errorMessage = ExceptionHelper.GetExceptionMessageIncludingInnerExceptions(ex);
				SolverenMessageBox.Show(Config.Translation.StringFormat("WorkParamConfigToolWPF.LoadStateFailed", SaveStateFile, errorMessage), this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
			}
			if(!stateLoaded)
			{
				var viewModel = this.DataContext as WorkParamsConfigToolViewModel;
				viewModel.LoadWorkParamsDB("");
			}
		}

		/// <summary>
		/// Returns false only when the state file does not exist. Open, deserialize or
		/// database-load errors propagate to OnInitialized. Expert mode is applied before the saved
		/// database loads.
		/// </summary>
		private bool LoadState()
		{
			XmlSerializer serializer = ConfigBase.GetXmlSerializer(typeof(SaveState));
			if (File.Exists(SaveStateFile))
			{
				using (FileStream fs = new FileStream(SaveStateFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
				{
					var state = (SaveState)serializer.Deserialize(fs);
					var viewModel = this.DataContext as WorkParamsConfigToolViewModel;
					viewModel.ExpertMode = state.ExpertModeEnabled;
					viewModel.LoadWorkParamsDB(state.CurrentDatabase);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns false only when the state directory is missing and cannot be created. Errors
		/// while opening or serializing propagate to OnClosing. FileMode.Create overwrites any
		/// previous state file.
		/// </summary>
		private bool SaveState()
		{
			XmlSerializer serializer = ConfigBase.GetXmlSerializer(typeof(SaveState));
			string dirName = Path.GetDirectoryName(SaveStateFile);
			if (!Directory.Exists(dirName))
			{
				try
				{
					Directory.CreateDirectory(dirName);
				}
				catch
				{
					return false;
				}
			}
			using (FileStream fs = new FileStream(SaveStateFile, FileMode.Create))
			{
				var viewModel = this.DataContext as WorkParamsConfigToolViewModel;
				var state = new SaveState()
				{
					CurrentDatabase = viewModel.CurrentDBName,
					ExpertModeEnabled = viewModel.ExpertMode,
				};
				SolverenAppInfo.StatisticsLogUsage("SaveState");
				SolverenAppInfo.StatisticsLogUsage("SaveState_" + Path.GetFileName(SaveStateFile));
				serializer.Serialize(fs, state);
				return true;
			}
		}

		private string SaveStateFile
		{
			get
			{
				return Config.ApplicationSettings.UserSettingsDirectory + "\\" + ApplicationSettingsProviderBase.UserSettingsStorageDirName + "\\state\\state-wpct.xml";
			}
		}
		/// <summary>
		/// Anchors the button's context menu to the button and places it to the right. This
		/// requires the sender to be a Button that has a ContextMenu.
		/// </summary>
		private void SetupContextMenu(object sender, RoutedEventArgs e)
		{
			Button targetButton = (Button)sender;
			targetButton.ContextMenu.PlacementTarget = targetButton;
			targetButton.ContextMenu.Placement = PlacementMode.Right;
		}
	}
}
