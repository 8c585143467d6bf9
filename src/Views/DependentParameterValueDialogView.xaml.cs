/*
 * Creates the value dialog view, whose constructor loads its XAML-declared layout through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace WorkParamConfigToolWPF.Views;

public partial class DependentParameterValueDialogView
{
	public DependentParameterValueDialogView()
	{
		InitializeComponent();
	}
}
