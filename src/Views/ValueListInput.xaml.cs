/*
 * List-picking dialog owned by the given window. It closes with a true dialog result on OK, or on
 * a double-click that lands inside a list item.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DentalConfig;

namespace WorkParamConfigToolWPF.Views
{
	/// <summary>
	/// Interaction logic for ValueListInput.xaml
	/// </summary>
	public partial class ValueListInput : Window
	{
		public ValueListInput(Window owner)
		{
			InitializeComponent();
			Owner = owner;
			if (ConfigBase.ApplicationSettings.AutoStyleTextBlock) {
				SetResourceReference(ForegroundProperty, "BlackBrush");
			}
			VisualTreeConfigurator.Walk(this);
		}

		private void btnOk(object sender, RoutedEventArgs e)
		{
			this.DialogResult = true;
		}

		private void OnItemDoubleClick(object sender, MouseButtonEventArgs e)
		{
			if (HasListboxItemParent(e.OriginalSource as FrameworkElement)) {
				this.DialogResult = true;
			}
		}

		/// <summary>
		/// Walks the visual parents upward, starting at the element's parent. It returns true at
		/// the first ListBoxItem and false on reaching the root, so double-clicks outside any item
		/// do not confirm the dialog.
		/// </summary>
		private bool HasListboxItemParent(FrameworkElement fe)
		{
			DependencyObject parent = fe;
			while ((parent = VisualTreeHelper.GetParent(parent)) != null)
			{
				if (parent is ListBoxItem)
				{
					return true;
				}
			}
			return false;
		}
	}
}
