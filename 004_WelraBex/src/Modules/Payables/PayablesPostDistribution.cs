// One distribution line of an AP invoice on the payables post screen (PayablesPostInvoice.
// Distributions); no first-commit file defines it. Its transaction loading and writing back
// (LoadFromTransaction/UpdateTransaction) come with the payables post view model.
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
}
