/*
 * Sets a vendor on a 500 invoice dated 3/1, checks the term dates, discount, net amount and vendor
 * code that follow from it, then checks that a second vendor replaces them.
 */
using Galteza.Data.Tables;
using WelraBex.Modules.Payables;
using Xunit;

namespace Program.Tests.PayablesInventory;

public class PayablesPostInvoiceTests
{
    [Fact]
    public void ChangingTheVendorRecomputesTermDatesDiscountAndNet()
    {
        var invoice = new PayablesPostInvoice(null) { Amount = 500m, InvoiceDate = new DateTime(2025, 3, 1) };

        // 2% of 500 gives a discount of 10 and a net of 490; 10 and 30 days after 3/1 give 3/11
        // and 3/31.
        invoice.SelectedVendor = new VendFile { VendFileId = 1, VndCode = "ACME", VndDiscPct = 2m, VndDiscDays = 10, VndNetDays = 30 };
        Assert.Equal(new DateTime(2025, 3, 11), invoice.DiscountDate);
        Assert.Equal(new DateTime(2025, 3, 31), invoice.NetDate);
        Assert.Equal(10m, invoice.DiscAmount);
        Assert.Equal(490m, invoice.NetAmount);
        Assert.Equal("ACME", invoice.VendorCode);

        // With no discount the net stays at 500, and 15 days after 3/1 gives 3/16.
        invoice.SelectedVendor = new VendFile { VendFileId = 2, VndCode = "BOLT", VndDiscPct = 0m, VndDiscDays = 0, VndNetDays = 15 };
        Assert.Equal(new DateTime(2025, 3, 16), invoice.NetDate);
        Assert.Equal(0m, invoice.DiscAmount);
        Assert.Equal(500m, invoice.NetAmount);
    }
}
