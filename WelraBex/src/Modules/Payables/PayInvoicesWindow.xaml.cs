/*
 * Hosts the pay invoices screen. The view-model constructor sets it as DataContext before the XAML
 * loads, and closing disposes both grids before the base close runs.
 */
using CogUiFramework.CogUiBase.CogWindow;

namespace WelraBex.Modules.Payables;

public partial class PayInvoicesWindow : CogBaseWindow
{
    public PayInvoicesWindow(PayInvoicesViewModel vm) : base(vm)
    {
        DataContext = vm;
        InitializeComponent();
    }

    public PayInvoicesWindow()
    {
        InitializeComponent();
    }

    protected override void OnClosed(EventArgs e)
    {
        OpenInvoicesGrid.Dispose();
        PrepayGrid.Dispose();
        base.OnClosed(e);
    }
}
