using Galteza.Data.Tables;
using WelraBex.Modules.Customers;
using Xunit;

namespace Program.Tests.HrCustomers;

public class PaymentPostTests
{
    private static PaymentPostInvoice Invoice(int nbr, DateTime date, params decimal[] lineBalances)
    {
        var invoice = new PaymentPostInvoice { SOEControlNbr = nbr, InvoiceDate = date, InvoiceLines = [] };
        var id = nbr * 10;
        foreach (var balance in lineBalances)
            invoice.InvoiceLines.Add(new PaymentPostInvoiceLine
            {
                SOEControlNbr = nbr, TransactionId = id++, OrigInvoiced = balance, PrevPaid = 0m,
                BalanceDue = balance, AmountApplied = 0m, WriteOffAmount = 0m,
            });
        invoice.CalculateTotals();
        return invoice;
    }

    [Fact]
    public void PayAll_PaysOldestInvoiceFirst_ThenWriteOffClearsTheRest()
    {
        // The view model's constructor reaches the WPF application (not available here); the
        // rules under test use only the invoices and the current receipt.
        var vm = (PaymentPostViewModel)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(PaymentPostViewModel));
        vm.OpenInvoices = [];
        var older = Invoice(1, new DateTime(2025, 1, 5), 60m, 40m);
        var newer = Invoice(2, new DateTime(2025, 2, 5), 50m);
        vm.OpenInvoicesForCustomer = [newer, older];
        // Assigning CurrentItem runs the window's pending-changes hooks, so the receipt is placed
        // in its field directly.
        typeof(WelraBex.Common.CogPostBaseViewModel)
            .GetField("_currentItem", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)!
            .SetValue(vm, new PaymentPostReceipt { Customer = new Galteza.Data.Tables.Customers(), Amount = 130m });

        vm.PayAllInvoicesForCustomer();

        Assert.Equal(100m, older.AppliedAmount);
        Assert.Equal(0m, older.BalanceDue);
        Assert.Equal(30m, newer.AppliedAmount);
        Assert.Equal(20m, newer.BalanceDue);

        var rest = newer.InvoiceLines![0];
        rest.EnteredAmount = rest.BalanceDue;
        vm.WriteOffRemainingBalance(rest);

        Assert.Equal(20m, newer.WrittenOffAmount);
        Assert.Equal(0m, newer.BalanceDue);
    }
}
