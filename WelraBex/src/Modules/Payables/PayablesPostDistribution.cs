// One distribution line of an AP invoice on the payables post screen (PayablesPostInvoice.
// Distributions). Its transaction loading and writing back
// (LoadFromTransaction/UpdateTransaction) copy the line to and from its DST Post row.
using CommunityToolkit.Mvvm.ComponentModel;
using Galteza.Data.Tables;
using WahooORM;
using WelraBex.Common;

namespace WelraBex.Modules.Payables;

public partial class PayablesPostDistribution : WahooRecord
{
    public PayablesPostDistribution()
    {
    }

    /// <param name="glAcctData">The chart of accounts the line's account is picked from.</param>
    /// <param name="showWorkOrders">Whether the line can be charged to a work order line.</param>
    /// <param name="workOrderLines">The open work order lines offered to the line.</param>
    /// <param name="inventory">The inventory items offered to the line.</param>
    public PayablesPostDistribution(GlAcctData? glAcctData, bool showWorkOrders, WahooTable<WoLinesForPayablesPost> workOrderLines, WahooTable<Inventor> inventory)
    {
        GlAcctData = glAcctData;
        ShowWorkOrders = showWorkOrders;
        WorkOrderLines = workOrderLines;
        InventoryItems = inventory;
    }

    [WahooIgnore] public GlAcctData? GlAcctData { get; }
    [WahooIgnore] public bool ShowWorkOrders { get; }
    [WahooIgnore] public WahooTable<WoLinesForPayablesPost>? WorkOrderLines { get; }
    [WahooIgnore] public WahooTable<Inventor>? InventoryItems { get; }

    /// <summary>The PostingDistribution row this line is stored in.</summary>
    public int RecordID { get; set; }

    /// <summary>The invoice's transaction this line is posted as.</summary>
    [property: WahooIgnore][ObservableProperty] private Post? _distTrans;

    [ObservableProperty] private DateTime? _effDate;
    [ObservableProperty] private string? _description;
    [ObservableProperty] private int? _acctId;
    [ObservableProperty] private string? _acct1;
    [ObservableProperty] private string? _acct2;
    [ObservableProperty] private string? _acct3;
    [ObservableProperty] private string? _acct4;
    [ObservableProperty] private string? _acct5;
    [ObservableProperty] private string? _acct6;
    [ObservableProperty] private string? _acct7;
    [ObservableProperty] private string? _acct8;
    [ObservableProperty] private decimal? _amount;
    [ObservableProperty] private decimal? _quantity;
    [property: WahooIgnore][ObservableProperty] private Inventor? _selectedInventory;

    /// <summary>The fund of the line: its first account segment.</summary>
    [WahooIgnore] public string? Fund => Acct1;

    /// <summary>The control number extension of the line's fund within the invoice.</summary>
    [WahooIgnore] public int? FundSoeControlNbrExt { get; set; }

    /// <summary>Amount, quantity and item as loaded, to price the inventory change on save.</summary>
    [WahooIgnore] public decimal? AmountAtLoad { get; set; }
    [WahooIgnore] public decimal? QuantityAtLoad { get; set; }
    [WahooIgnore] public Inventor? InventoryAtLoad { get; set; }

    /// <summary>The job type the line is charged to (Post.JobId/JobTypeCode).</summary>
    [property: WahooIgnore][ObservableProperty] private JobTypes? _selectedJobType;

    /// <summary>
    /// Fills the line from its transaction (DistTrans): date, description, account, amount,
    /// quantity, inventory item and job type.
    /// </summary>
    public void LoadFromTransaction(WahooTable<JobTypes>? jobTypes)
    {
        if (DistTrans is not { } trans)
            return;

        EffDate = trans.EffDate;
        Description = trans.Description;
        AcctId = trans.AcctId;
        Acct1 = trans.Acct1;
        Acct2 = trans.Acct2;
        Acct3 = trans.Acct3;
        Acct4 = trans.Acct4;
        Acct5 = trans.Acct5;
        Acct6 = trans.Acct6;
        Acct7 = trans.Acct7;
        Acct8 = trans.Acct8;
        Amount = trans.Amount;
        Quantity = trans.Qty;
        SelectedInventory = trans.InvId is { } invId ? InventoryItems?.Rows.FirstOrDefault(x => x.InventorId == invId) : null;
        SelectedJobType = trans.JobId is { } jobId ? jobTypes?.Rows.FirstOrDefault(x => x.JobTypesId == jobId) : null;
        // The line now holds what its transaction holds: nothing of it is pending.
        WahooModified = WahooRecordStatus.Unchanged;
    }

    /// <summary>
    /// The line is no table row of its own: it is new while its transaction is (none yet, or not saved), which is
    /// what the pending-changes check of the post screen asks.
    /// </summary>
    public new bool IsNewRecord() => DistTrans?.IsNewRecord() ?? true;

    /// <summary>
    /// Writes the line into a transaction: the new row given (which becomes DistTrans), or the
    /// line's own DistTrans when null. The vendor and invoice fields come from the invoice.
    /// </summary>
    public void UpdateTransaction(Post? newTrans, PayablesPostInvoice invoice)
    {
        if (newTrans is not null)
            DistTrans = newTrans;
        if (DistTrans is not { } trans)
            return;

        trans.EffDate = invoice.EffDate;
        trans.Description = Description;
        trans.AcctId = AcctId;
        trans.Acct1 = Acct1;
        trans.Acct2 = Acct2;
        trans.Acct3 = Acct3;
        trans.Acct4 = Acct4;
        trans.Acct5 = Acct5;
        trans.Acct6 = Acct6;
        trans.Acct7 = Acct7;
        trans.Acct8 = Acct8;
        trans.Amount = Amount;
        trans.Qty = Quantity;
        trans.InvId = SelectedInventory?.InventorId;
        trans.InvCode = SelectedInventory?.Code;
        trans.JobId = SelectedJobType?.JobTypesId;
        trans.JobTypeCode = SelectedJobType?.JobTypeCode;
        trans.VendorCode = invoice.VendorCode;
        trans.VendorId = invoice.VendorId;
        trans.InvoiceNbr = invoice.InvoiceNbr;
        trans.InvoiceDate = invoice.InvoiceDate;
    }
}
