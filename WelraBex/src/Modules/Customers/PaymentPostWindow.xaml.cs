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

    /// <summary>
    /// The customer picked for the receipt lists that customer's open invoices and credit balance.
    /// </summary>
    private void CustomerBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
        if (DataContext is PaymentPostViewModel vm && sender is System.Windows.Controls.ComboBox box)
            vm.OnCustomerChanged(box.SelectedItem as Galteza.Data.Tables.Customers);
    }

    /// <summary>
    /// A receipt amount typed in the box shows the receipt's new remaining cash.
    /// </summary>
    private void AmountBox_SourceUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
    {
        if (DataContext is PaymentPostViewModel vm)
            vm.OnAmountChanged();
    }

    protected override void OnClosed(EventArgs e)
    {
        TransactionsGrid.Dispose();
        base.OnClosed(e);
    }
}
