/*
 * Window that takes its view model through the base constructor and disposes both Syncfusion grids
 * when closed.
 */
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.Windows.Shared;

namespace WelraBex.Modules.GeneralLedger;

/// <summary>
/// Interaction logic for SoeWindow.xaml
/// </summary>
public partial class SoeWindow
{
	public SoeWindow(SoeViewModel vm):base(vm)
	{
		DataContext=vm;
		InitializeComponent();
	}
	public SoeWindow()
	{
		InitializeComponent();
	}

	protected override void OnClosed(EventArgs e)
	{
		// Both grids are released before base closing runs.
		MainDataGrid.Dispose();
		FieldsGrid.Dispose();

		base.OnClosed(e);
	}

}
