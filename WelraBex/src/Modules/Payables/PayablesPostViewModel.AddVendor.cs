/*
 * Opens vendor maintenance from the payables posting screen after a permission check, then reloads
 * the vendor and purchase-order tables and rebinds each invoice to the refreshed vendor rows. The
 * current invoice's vendor, purchase order and modified status are cached before the dialog and
 * put back afterward, because reassigning a vendor runs the invoice's change handler.
 */
using CogUiFramework.CogUiBase;
using CogUiFramework.Services;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Tables;
using WelraBex.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using WahooORM;

namespace WelraBex.Modules.Payables
{
    public partial class PayablesPostViewModel : CogPostBaseViewModel
    {
        #region Vendors
        [RelayCommand]
        private async Task AddVendor(VendFile? vendor)
        {
            if (!CanOpenVendors)
            {
                WpfMessageBox.Show(WpfWindow, $"You do not have permission to open Vendors.{Environment.NewLine}Please contact your administrator.", "Permission Denied", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            try
            {
                // Cached before the dialog so the selection can be restored once the tables are
                // reloaded; assigning the vendor back re-runs its handler, which refilters
                // purchase orders from the refreshed table.
                VendFile? vendCache = (CurrentItem as PayablesPostInvoice)?.SelectedVendor;
                POHeader? poCache = (CurrentItem as PayablesPostInvoice)?.SelectedPurchaseOrder;
                var recCache = CurrentItem?.WahooModified;
                GaltezaWindowService.CogShowDialog<VendorWindow>(WpfWindow, vendor?.VndCode, (int)MenuId.VendorMaintenance);


                await VendorsTable.RefreshTable();
                await PurchaseOrderTable.RefreshTable();
                if (CurrentItem is PayablesPostInvoice inv) inv.SelectedVendor = vendCache;
                // Restored after the vendor, since the vendor handler drops any purchase order
                // that is not in that vendor's filtered list.
                if (CurrentItem is PayablesPostInvoice inv2) inv2.SelectedPurchaseOrder = poCache;
                // The status is put back so the reassignments above do not leave the record with a
                // different status than it had before the dialog.
                if (recCache != null)
                {
                    if (CurrentItem != null)
                    {
                        CurrentItem.WahooModified = recCache.GetValueOrDefault();
                    }
                }

                foreach (var invoice in Invoices)
                {
                    var cache = invoice.WahooModified;
                    // Looked up by VendorId in the refreshed rows; if the vendor is gone,
                    // SelectedVendor becomes null and the handler clears the invoice's VendorCode
                    // and VendorId.
                    invoice.SelectedVendor = VendorsTable.Rows.FirstOrDefault(wh => (wh.VendFileId == invoice.VendorId));
                    invoice.WahooModified = cache;
                }

            }
            catch (Exception e)
            {
                // Any failure in the dialog or the refreshes is logged and reported here, and the
                // cached selections are not restored in that case.
                HideBusy(true);
                _logger?.LogError(e, "There was an issue loading Vendors.");
                WpfMessageBox.Show(WpfWindow, "There was an issue loading Vendors.", "Unable To Load Vendors", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, e);
            }
        }
        #endregion
    }
}
