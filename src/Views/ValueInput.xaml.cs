/*
 * Modal input window owned by the given window. After its content is first drawn, it focuses the
 * text box and selects all of its text. OK closes it with a true dialog result.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DentalConfig;

namespace WorkParamConfigToolWPF.Views
{
	/// <summary>
	/// Interaction logic for ValueInput.xaml
	/// </summary>
	public partial class ValueInput : Window
	{
		public ValueInput(Window owner)
		{
			InitializeComponent();
			Owner = owner;
			if (ConfigBase.ApplicationSettings.AutoStyleTextBlock) {
				SetResourceReference(ForegroundProperty, "BlackBrush");
			}
			VisualTreeConfigurator.Walk(this);
			ContentRendered += OnContentRendered;
		}

		private void OnContentRendered(object sender, EventArgs e)
		{
			textBox.Focus();
			textBox.SelectAll();
		}

		private void btnOk(object sender, RoutedEventArgs e)
		{
			this.DialogResult = true;
		}
	}
}
