/*
 * Hosts a financial statement view model and releases its spreadsheet control when the window
 * closes.
 */
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.CogWindow;

namespace WelraBex.Modules.GeneralLedger;
/// <summary>
/// Interaction logic for FinancialStatementWindow.xaml
/// </summary>
public partial class FinancialStatementWindow
{
	public FinancialStatementWindow(FinancialStatementViewModel vm) : base(vm)
	{
		// DataContext is assigned before InitializeComponent, so the view model is already in
		// place when the markup's bindings are created.
		DataContext = vm;
		InitializeComponent();
	}

	public FinancialStatementWindow()
	{
		InitializeComponent();
	}

	protected override void OnClosed(EventArgs e)
	{
		DisposeSpreadsheet();
        base.OnClosed(e);
    }

	private void DisposeSpreadsheet()
	{
		try
		{
			// Any error from closing or disposing is swallowed, and the field is cleared either
			// way.
			spreadsheet.Workbook?.Close();
            spreadsheet.Dispose();
		}
		catch (Exception) { }
		finally
		{
			spreadsheet = null!;
		}
	}
}
