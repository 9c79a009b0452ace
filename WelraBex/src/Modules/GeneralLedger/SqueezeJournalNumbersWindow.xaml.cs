/*
 * Window for squeezing journal numbers, bound to its view model through the base constructor.
 */
using CogUiFramework.CogUiBase.WpfMessageBox;

using Syncfusion.UI.Xaml.Grid;
using Syncfusion.Windows.Shared;

namespace WelraBex.Modules.GeneralLedger;

/// <summary>
/// Interaction logic for SqueezeJournalNumbersWindow.xaml
/// </summary>
public partial class SqueezeJournalNumbersWindow
{
	/// <summary>
	/// The DataContext is set before InitializeComponent, so bindings resolve against the view
	/// model.
	/// </summary>
	public SqueezeJournalNumbersWindow(SqueezeJournalNumbersViewModel vm):base(vm)
	{
		DataContext=vm;
		InitializeComponent();
	}

	public SqueezeJournalNumbersWindow()
	{
		InitializeComponent();
	}
	
}
