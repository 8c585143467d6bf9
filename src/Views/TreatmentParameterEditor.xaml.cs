/*
 * Code-behind for an editor control. It applies the black foreground when auto-styling is on and
 * puts focus in the short-name box once loaded. After that, each NavigationHelper message moves
 * focus to the values box.
 */
using System.Windows;
using System.Windows.Controls;
using DentalConfig;
using DentalConfig.Manage;
using WorkParamConfigToolWPF.Utils;
using GalaSoft.MvvmLight.Messaging;

namespace WorkParamConfigToolWPF.Views
{
	public partial class TreatmentParameterEditor : UserControl
	{
		public TreatmentParameterEditor()
		{
			InitializeComponent();
			if (ConfigBase.ApplicationSettings.AutoStyleTextBlock) {
				SetResourceReference(ForegroundProperty, "BlackBrush");
			}
			VisualTreeConfigurator.Walk(this);
			// This control is the recipient, so any NavigationHelper sent on the default messenger
			// refocuses the values box.
			Messenger.Default.Register<NavigationHelper>(this,	delegate(NavigationHelper msg)
			{
				tb_TreatmentParamValues.Focus();
			});
			this.Loaded += (s, e) =>
			{
				tb_TreatmentShortName.Focus();
			};
		}

		private void loadedDataGrid(object sender, RoutedEventArgs e)
		{
			VisualTreeConfigurator.Walk(sender as DependencyObject);
		}
	}
}
