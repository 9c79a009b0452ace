/*
 * Copies the account distributions of a vendor's most recent earlier committed invoice onto the
 * selected payables invoice, scaled to the new invoice amount, and cancels the adding of a new
 * posting item. The auto-calc command first refreshes payment and prepayment tables and refuses to
 * run if either already references the invoice, then checks for a vendor and an amount. It then
 * queries GLTrans twice through one WahooTable: first for the previous invoice, then, after the
 * user confirms, for that invoice's DST lines. Replaced distributions that are already saved are
 * queued in _distributionsToDelete for later removal.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CogUiFramework.CogUiBase.WpfMessageBox;
using Microsoft.Extensions.Logging;
using Microsoft.VisualBasic;
using Galteza.Data;
using Galteza.Data.Tables;
using WelraBex.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design.Serialization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Serialization;
using WahooORM;

namespace WelraBex.Modules.Payables
{
    public partial class PayablesPostViewModel : CogPostBaseViewModel
    {
        [RelayCommand]
        public async Task AutoCalcDistributionsAsync()
        {
            // Only invoices can be auto-calculated; any other current item, or none, ends the
            // command silently.
            if (CurrentItem is not PayablesPostInvoice apInvoice) return;

            // Refreshing before the check makes it see payments saved since the table was last
            // loaded. Dividing by 100 compares base control numbers, so 12345 and 12399 both match
            // base 123.
            await PaymentTransactions.RefreshTable();
            if (PaymentTransactions.Rows.Any(an => an.SOEControlNbr / 100 == apInvoice.BaseSoeControlNbr))
            {
                WpfMessageBox.Show(WpfWindow, "A payment exists for the selected invoice. Auto calc may not be used.", "Invoice Has Payment", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            await ApPrepayTable.RefreshTable();
            if (ApPrepayTable.Rows.Any(an => an.SOEControlNbr / 100 == apInvoice.BaseSoeControlNbr))
            {
                WpfMessageBox.Show(WpfWindow, "A prepayment exists for the selected invoice. Auto calc may not be used.", "Invoice Has Prepayment", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // The vendor code is placed directly into the query text below, so it must be present
            // before the query is built.
            if (string.IsNullOrEmpty(apInvoice.VendorCode))
            {
                WpfMessageBox.Show(WpfWindow, "No vendor selected. Select a vendor and try again.", "No Vendor Selected", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            if (apInvoice.Amount == null)
            {
                WpfMessageBox.Show(WpfWindow, "No invoice amount entered. Enter an invoice amount and try again.", "No Invoice Amount", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            try
            {
                // A null base control number becomes 0 for the exclusion filter in the query.
                var socForPrevInvoiceSearch = apInvoice.BaseSoeControlNbr ?? 0;
                // Single quotes are doubled so the vendor code can sit inside the SQL string
                // literal.
                var vndCodeForPrevInvoiceSearch = apInvoice.VendorCode.Replace("'", "''");
                using var prevInvoiceTable = new WahooTable<GLTrans>();
                WahooTableConfiguration(prevInvoiceTable);
                // Sums the AP INV rows for this vendor by base control number, leaving out the
                // current invoice and any group whose total is not negative. The sign is flipped
                // so Amount comes back positive, and only the group with the highest base control
                // number is kept.
                await prevInvoiceTable.PrepareWahooQueryAndReadResults($@"WITH VendorInvoices AS (SELECT JrnlNbr, SOEControlNbr/100 AS SOEControlNbr, Amount, InvoiceNbr FROM {nameof(GLTrans)} WHERE SOE = 'AP' AND SOEType = 'INV' AND VendorCode = '{vndCodeForPrevInvoiceSearch}'), " +
                    $@"VendorInvoicesGrouped AS (SELECT ISNULL(MAX(JrnlNbr),0) AS JrnlNbr, SOEControlNbr, SUM(COALESCE(Amount,0))*-1 AS Amount, MAX(InvoiceNbr) AS InvoiceNbr FROM VendorInvoices WHERE SOEControlNbr <> {socForPrevInvoiceSearch} GROUP BY SOEControlNbr HAVING SUM(COALESCE(Amount,0)) < 0) " +
                    $@"SELECT * FROM VendorInvoicesGrouped WHERE SOEControlNbr = (SELECT MAX(SOEControlNbr) FROM VendorInvoicesGrouped)");

                if (prevInvoiceTable.Rows.Count == 0)
                {
                    WpfMessageBox.Show(WpfWindow, $"No valid committed invoices found for vendor {apInvoice.VendorCode}.", "Cannot Auto Calc Distributions", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // The query keeps a single base control number, so the first row is the previous
                // invoice.
                var prevInvoice = prevInvoiceTable.Rows[0];
                var message = $"Invoice found for vendor {apInvoice.VendorCode}" + Environment.NewLine +
                    Environment.NewLine +
                    $"Journal INV:{prevInvoice.JrnlNbr}" + Environment.NewLine +
                    $"Amount: {prevInvoice.Amount?.ToString("0.00##")}" + Environment.NewLine +
                    "Clear any current DST records for this invoice and calculate the new DST amounts from this old invoice?";

                var messageBox = WpfMessageBox.Show(WpfWindow, message, "Found Previous Invoice", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes);

                if (messageBox != MessageBoxResult.Yes)
                    return;

                // Reuses the same table, so its rows are replaced by the DST lines of the previous
                // invoice; prevInvoice keeps the values read earlier.
                await prevInvoiceTable.PrepareWahooQueryAndReadResults("SELECT * FROM GLTrans WHERE SOE = 'AP' AND SOEType = 'DST' AND SOEControlNbr/100 = " + prevInvoice.SOEControlNbr);

                var totalDistributions = 0M;
                var newInvoiceAmount = apInvoice.Amount ?? 0;
                // Lines with a DistTrans are queued for deletion, and lines without one are simply
                // dropped. Each line also marks the invoice's Child flag so the change is saved;
                // an invoice with no lines is not flagged.
                foreach (var distribution in apInvoice.Distributions)
                {
                    if (distribution.DistTrans != null)
                        _distributionsToDelete.Add(distribution);

                    apInvoice.WahooModified |= WahooRecordStatus.Child;
                }
                apInvoice.Distributions.Clear();

                for (var i = 0; i < prevInvoiceTable.Rows.Count; i++)
                {
                    var existingDst = prevInvoiceTable.Rows[i];
                    var newLine = new PayablesPostDistribution(_glAcctData, ShowWorkOrders, WorkOrderLinesTable, InventoryTable)
                    {
                        Acct1 = existingDst.Acct1,
                        Acct2 = existingDst.Acct2,
                        Acct3 = existingDst.Acct3,
                        Acct4 = existingDst.Acct4,
                        Acct5 = existingDst.Acct5,
                        Acct6 = existingDst.Acct6,
                        Acct7 = existingDst.Acct7,
                        Acct8 = existingDst.Acct8,
                        AcctId = _glAcctData?.GetAccountId(existingDst.Acct1, existingDst.Acct2, existingDst.Acct3, existingDst.Acct4, existingDst.Acct5, existingDst.Acct6, existingDst.Acct7, existingDst.Acct8),
                        Quantity = existingDst.Qty,
                    };
                    if (i < prevInvoiceTable.Rows.Count - 1) // For all except the last row
                    {
                        // Each line keeps its share of the previous total. For example, old lines
                        // of 100, 100 and 100 against 300, with a new amount of 100, give 33.33
                        // each for the first two lines.
                        var amount = decimal.Round(((existingDst.Amount ?? 0) / (prevInvoice.Amount ?? 0)) * newInvoiceAmount, 2, MidpointRounding.AwayFromZero);
                        newLine.Amount = amount;
                        totalDistributions += amount;
                    }
                    else
                    {
                        // Last line can't have a rounding difference
                        newLine.Amount = newInvoiceAmount - totalDistributions;
                    }
                    newLine.Description = existingDst.Description;
                    // Matches the inventory code without regard to case; if no item has that code,
                    // no inventory is selected.
                    newLine.SelectedInventory = InventoryTable.Rows.FirstOrDefault(fd => string.Equals(fd.Code, existingDst.InvCode, StringComparison.OrdinalIgnoreCase));

                    apInvoice.Distributions.Add(newLine);
                }
            }
            catch (Exception ex)
            {
                // Any failure after the checks is logged and shown to the user with the exception
                // attached, leaving whatever distributions were already rebuilt in place.
                _logger?.LogError(ex, "There was an issue auto calculating the distributions.");
                WpfMessageBox.Show(WpfWindow, "There was an issue auto calculating the distributions. Please try again.", "Auto Calc Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
            }
        }

        public override async Task<bool> OnCancelAddAsync(Post? item)
        {
            // Without a posting journal there is nothing to cancel, so false is returned.
            if (PostingJournal is null)
                return false;

            try
            {
                // The item is marked for removal before the base cancel runs, so the base logic
                // sees it as a record to drop.
                if (item is not null)
                    item.WahooModified = WahooRecordStatus.Remove;
                await base.DoCancelAddAsync(item);

                // Remove distributions since they no longer exist
                if (item is PayablesPostInvoice apInvoice)
                {
                    // Clearing the distributions before removing the invoice from Invoices keeps
                    // its lines from being left behind.
                    apInvoice.Distributions.Clear();
                    Invoices.Remove(apInvoice);
                }

                return true;
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "There was an issue with canceling the new invoice.");
                WpfMessageBox.Show(WpfWindow, "There was an issue with canceling the new invoice.", "Cancel Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
                // Returning false tells the caller that the cancel did not complete.
                return false;
            }
        }
    }
}
