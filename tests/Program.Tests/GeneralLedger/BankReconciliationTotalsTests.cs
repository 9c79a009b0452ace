using System.Runtime.CompilerServices;
using Galteza.Data.Enums;
using WelraBex.Modules.GeneralLedger;
using Xunit;

namespace Program.Tests.GeneralLedger;

/// <summary>
/// Marking bank transactions cleared moves them into the reconciliation's payment and deposit
/// totals by type; un-marking takes them out again.
/// </summary>
public class BankReconciliationTotalsTests
{
    private static BankRecTransactions Trans(BankRecTransactionTypes type, decimal amount, bool cleared) =>
        new() { CheckType = (int)type, Amount = amount, Cleared = cleared };

    [Fact]
    public void Cleared_transactions_are_totalled_by_type_and_unclearing_reverses_them()
    {
        var vm = (BankReconciliationViewModel)RuntimeHelpers.GetUninitializedObject(typeof(BankReconciliationViewModel));

        vm.UpdateTotals(Trans(BankRecTransactionTypes.DisbursementJournal, 250m, cleared: true));
        vm.UpdateTotals(Trans(BankRecTransactionTypes.DepositEntry, 400m, cleared: true));
        // A negative general journal entry is money out: it counts as a payment of 75.
        vm.UpdateTotals(Trans(BankRecTransactionTypes.GeneralJournal, -75m, cleared: true));
        vm.UpdateTotals(Trans(BankRecTransactionTypes.GeneralJournal, 30m, cleared: true));

        Assert.Equal(325m, vm.TotalPayments);
        Assert.Equal(430m, vm.TotalDeposits);

        vm.UpdateTotals(Trans(BankRecTransactionTypes.GeneralJournal, -75m, cleared: false));
        vm.UpdateTotals(Trans(BankRecTransactionTypes.DepositEntry, 400m, cleared: false));

        Assert.Equal(250m, vm.TotalPayments);
        Assert.Equal(30m, vm.TotalDeposits);
    }
}
