/*
 * Editor control that styles itself and focuses the short-name box once loaded. It runs the tree
 * configurator on its data grids as they load, and opens a button's context menu on a plain left
 * click.
 */
using System.Windows;
using System.Windows.Controls;
using DentalConfig;
using DentalConfig.Manage;

namespace WorkParamConfigToolWPF.Views
{
	public partial class WorkParameterEditor : UserControl
	{
		public WorkParameterEditor()
		{
			InitializeComponent();
			if (ConfigBase.ApplicationSettings.AutoStyleTextBlock) {
				SetResourceReference(ForegroundProperty, "BlackBrush");
			}
			this.Loaded += (s, e) =>
			{
				tb_ParameterShortName.Focus();
			};
			VisualTreeConfigurator.Walk(this);
		}
		private void loadedDataGrid(object sender, RoutedEventArgs e)
		{
			VisualTreeConfigurator.Walk(sender as DependencyObject);
		}

		private void ContextMenuOpener_Click(object sender, RoutedEventArgs e)
		{
			Button addParamButton = sender as Button;
			if(addParamButton!=null && addParamButton.ContextMenu!=null)
			{
				// Setting the placement target before opening places the menu at the clicked
				// button rather than at a default target.
				addParamButton.ContextMenu.PlacementTarget=addParamButton;
				addParamButton.ContextMenu.IsOpen=true;
			}
		}
	}
}
