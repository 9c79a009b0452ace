using Galteza.Data.Tables;
using Xunit;

namespace Program.Tests.PayablesInventory;

/// <summary>
/// A purchase order line as the PO window's lines grid edits it (Quantity and Price cells bound to POLines): the
/// line's Amount is what the PO total and its auto approval against the approve limit add up.
/// </summary>
public class PurchaseOrderLinesTests
{
    [Fact]
    public void A_credit_line_priced_after_its_quantity_lowers_the_order_total()
    {
        var item = new POLines { Quantity = 2, PriceEach = 50m };
        var credit = new POLines { Quantity = 4 };
        credit.PriceEach = -2.50m;

        Assert.Equal(90m, new[] { item, credit }.Sum(line => line.Amount ?? 0));
    }
}
