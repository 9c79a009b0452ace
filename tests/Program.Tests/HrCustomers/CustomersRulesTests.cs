/*
 * Checks line-amount rules with no database: a bill code filling a cash receipt line, and an
 * invoice line's quantity times price rounded to cents.
 */
using Galteza.Data.Tables;
using WelraBex.Modules.Customers;
using Xunit;

namespace Program.Tests.HrCustomers;

public class CustomersRulesTests
{
    [Fact]
    public void CashReceiptLine_FromBillCode_TakesPriceAndAccountsAndRoundsTheTotal()
    {
        var line = new CashReceiptLine();
        line.UpdateFromBillCode(new BillingCodes
        {
            Description = "Driveway permit", Qty = 3m, PriceEach = 0.335m, Amount = 99m,
            DebitAccountId = 11, CreditAccountId = 22, Taxable = true,
        });

        // 3 × 0.335 = 1.005 is expected as 1.01, so price times quantity wins over the bill code's
        // Amount of 99 and rounds half away from zero, not to even.
        Assert.Equal(1.01m, line.Amount);
        Assert.Equal(11, line.DebitAcctId);
        Assert.Equal(22, line.CreditAcctId);
        Assert.Equal("Driveway permit", line.LineDescription);
    }

    [Fact]
    public void CashReceiptLine_FixedAmountBillCodeKeepsItsAmount()
    {
        var line = new CashReceiptLine();
        line.UpdateFromBillCode(new BillingCodes { Amount = 25m });

        // With no price, the quantity is expected to become 1 and the bill code's fixed Amount is
        // kept.
        Assert.Equal(1.0m, line.Qty);
        Assert.Equal(25m, line.Amount);
    }

    [Fact]
    public void InvoicePostLine_PriceWithoutQuantityClearsTheAmount()
    {
        var line = new InvoicePostLineItem { Amount = 40m };

        // 3 × 1.005 = 3.015, expected as 3.02.
        line.UpdateAmount(3m, 1.005m);
        Assert.Equal(3.02m, line.Amount);

        line.UpdateAmount(null, 2m);
        Assert.Null(line.Amount);
    }
}
