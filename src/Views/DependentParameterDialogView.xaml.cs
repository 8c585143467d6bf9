/*
 * Creates the dialog view, whose constructor loads its XAML-declared layout and controls through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace WorkParamConfigToolWPF.Views;

public partial class DependentParameterDialogView
{
	public DependentParameterDialogView()
	{
		InitializeComponent();
	}
}
