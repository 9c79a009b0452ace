using System;
using CogUiFramework.CogUiBase.CogWindow;

namespace WelraBex.Modules.Customers;

/// <summary>
/// Interaction logic for PaymentPostWindow.xaml: receipts of the ARP journal, the customer's open
/// invoices and their lines to pay or write off.
/// </summary>
public partial class PaymentPostWindow : CogBaseWindow
{
    public PaymentPostWindow(PaymentPostViewModel vm) : base(vm)
    {
        DataContext = vm;
        InitializeComponent();
    }

    public PaymentPostWindow()
    {
        InitializeComponent();
    }

    protected override void OnClosed(EventArgs e)
    {
        TransactionsGrid.Dispose();
        base.OnClosed(e);
    }
}
