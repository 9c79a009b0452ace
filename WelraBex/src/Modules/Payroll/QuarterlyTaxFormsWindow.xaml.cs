/*
 * WPF window for the quarterly tax forms view model; the view-model constructor passes it to the
 * base window and binds it before building the XAML.
 */
using System.Windows;
using System.Windows.Controls;
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.CogWindow;

namespace WelraBex.Modules.Payroll;

public partial class QuarterlyTaxFormsWindow : CogBaseWindow
{
	public QuarterlyTaxFormsWindow(QuarterlyTaxFormsViewModel vm) :
		base(vm)
	{
		DataContext = vm;
		InitializeComponent();
	}

	/// <summary>
	/// Leaves DataContext unset.
	/// </summary>
	public QuarterlyTaxFormsWindow()
	{
		InitializeComponent();
	}
}
