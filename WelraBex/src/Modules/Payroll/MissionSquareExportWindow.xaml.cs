/*
 * Code-behind for a window that binds the view model it is given as DataContext before building
 * its controls, and disposes both of its grids when closed, before the base close handling runs.
 */
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.CogWindow;

namespace WelraBex.Modules.Payroll;

public partial class MissionSquareExportWindow : CogBaseWindow
{
	public MissionSquareExportWindow()
	{
		InitializeComponent();
	}

	public MissionSquareExportWindow(MissionSquareExportViewModel vm) : base(vm)
	{
		this.DataContext = vm;
		this.InitializeComponent();
	}

	protected override void OnClosed(EventArgs e)
	{
		this.dedcodegrid.Dispose();
		this.sfGrid.Dispose();
		
		base.OnClosed(e);
	}
}
