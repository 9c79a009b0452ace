// Pay Invoices window (menu 16): no first-commit file defines it; written for PayInvoicesViewModel.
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
