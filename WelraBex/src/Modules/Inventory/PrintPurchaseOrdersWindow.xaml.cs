/*
 * Window code-behind: one constructor binds the view model as data context, and closing disposes
 * the history grid.
 */
namespace WelraBex.Modules.Inventory;

public partial class PrintPurchaseOrdersWindow
{
	public PrintPurchaseOrdersWindow(PrintPurchaseOrdersViewModel vm) : base(vm)
	{
		DataContext = vm;
		InitializeComponent();
	}

	public PrintPurchaseOrdersWindow()
	{
		InitializeComponent();
	}

	protected override void OnClosed(EventArgs e)
	{
		HistoryDataGrid.Dispose();

		base.OnClosed(e);
	}
}
