/*
 * Registers the Payables module's menu targets in the shared dispatch map. Each of the ten menu
 * IDs maps to a window named by its class through nameof, with no argument factory.
 */
using Galteza.Data.Tables;
using WelraBex.Modules.Payables;

namespace WelraBex.Common;

/// <summary>
/// The Payables module's main-menu entries (MENU MAP, Payables 13).
/// </summary>
public static partial class MenuDispatchMap
{
    static partial void AddPayables(Dictionary<MenuId, MenuTarget> map)
    {
        // Assigning through the indexer replaces any target already stored under the same ID
        // instead of throwing.
        map[MenuId.VendorMaintenance] = Window(nameof(VendorWindow));
        map[MenuId.AccountsPayablePost] = Window(nameof(PayablesPostWindow));
        map[MenuId.PayInvoices] = Window(nameof(PayInvoicesWindow));
        map[MenuId.RenumberChecks] = Window(nameof(RenumberChecksWindow));
        map[MenuId.VoidChecks] = Window(nameof(VoidApChecksWindow));
        map[MenuId.UnpayInvoices] = Window(nameof(UnpayInvoicesWindow));
        map[MenuId.Create1099Forms] = Window(nameof(Form1099Window));
        map[MenuId.ITIN] = Window(nameof(ITINMatchingWindow));
        map[MenuId.CreateVendorAchFile] = Window(nameof(CreateVendorAchFileWindow));
        map[MenuId.ExportVendorPayments] = Window(nameof(ExportVendorPaymentsWindow));
    }
}
