/*
 * Record type with nullable base quantity, base amount, pending quantity and ordered figures for
 * one inventory row.
 */
using WahooORM;

namespace WelraBex.Common;

public class InventoryOnHand : WahooRecord
{
    public InventoryOnHand() : base()
    {
    }

    public decimal? BaseQty { get; set; }
    public decimal? BaseAmt { get; set; }
    public decimal? PendingQty { get; set; }
    public decimal? Ordered { get; set; }
}
