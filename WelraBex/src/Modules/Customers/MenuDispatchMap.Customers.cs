using Galteza.Data.Enums;
using Galteza.Data.Tables;
using WelraBex.Modules.Customers;
using WelraBex.Modules.SharedView;

namespace WelraBex.Common;

/// <summary>Customers' entries of the main-menu map (MENU MAP, Customers 20).</summary>
public static partial class MenuDispatchMap
{
    static partial void AddCustomers(Dictionary<MenuId, MenuTarget> map)
    {
        map[MenuId.CustomerMaintenance] = Window(nameof(CustomersWindow));
        map[MenuId.BillCodeMaintenance] = Window(nameof(BillCodesWindow));
        map[MenuId.ApplyCreditBalances] = Window(nameof(ApplyCreditBalancesWindow));
        map[MenuId.ManageRoadNames] = Window(nameof(RoadNamesWindow));
        map[MenuId.CallLogContacts] = Window(nameof(CallLogContactsWindow));
        map[MenuId.PaymentPost] = Window(nameof(PaymentPostWindow));
        map[MenuId.CallLogMaintenance] = Window(nameof(CallLogWindow));
        map[MenuId.InvoicePost] = Window(nameof(InvoicePostWindow));
        map[MenuId.CashReceipting] = Window(nameof(CashReceiptingWindow));
        map[MenuId.ArPickListConstants] = Window(nameof(PullDownItemsWindow));
    }
}
