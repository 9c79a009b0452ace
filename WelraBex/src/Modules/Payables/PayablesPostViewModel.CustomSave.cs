/*
 * Validates a payables invoice posting and turns it into journal rows before handing persistence
 * to the base save. On an interactive save (isLoad false), the invoice header, its distributions,
 * any locks from existing payments or prepayments, duplicate invoice numbers, equipment and
 * inventory accounts, and inventory price swings are checked in turn. Any failed check shows a
 * message and returns false. The code then writes one "DST" row per distribution and one "INV"
 * payable row per fund into PostingJournal.PostJournalTable, splits the discount across funds,
 * drops rows for removed funds and distributions, and calls base.OnSaveChangesAsync. Every exit
 * after ShowBusy calls HideBusy first.
 */
using CogUiFramework.CogUiBase.WpfMessageBox;
using Microsoft.Extensions.Logging;
using Galteza.Data.Common;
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
        /// <summary>
        /// Returns true only after the base save succeeds, and false on a validation failure, a
        /// declined prompt, or an exception. isLoad skips all validation, the discount split and
        /// the success message, but the journal rows are still rebuilt. showSuccessMessage and
        /// stayOnRecord are only passed on to the base save.
        /// </summary>
        public async Task<bool> CustomSave(Post item, bool showSuccessMessage, bool stayOnRecord, bool isLoad)
        {
            // Without a journal there is no table to write rows into. This return comes before
            // ShowBusy, so no HideBusy is needed here.
            if (PostingJournal == null)
            {
                return false;
            }
            try
            {
                // Each later return first calls HideBusy. The catch block calls HideBusy(true).
                ShowBusy("Saving Transaction");

                // Stays false when loading or when the item is not an invoice. Later it decides
                // whether header fields are locked and whether the discount is split again.
                var transactionsExist = false;

                if (!isLoad)
                {
                    // A null item is rejected only on an interactive save. On load it goes through
                    // to the base save.
                    if (item is null)
                    {
                        WpfMessageBox.Show(WpfWindow, "No invoice is selected to save.",
                            "No Invoice Selected", MessageBoxButton.OK, MessageBoxImage.Error);
                        HideBusy();
                        return false;
                    }

                    // Post items that are not invoices skip every invoice check and go straight to
                    // the save steps below.
                    var invoiceForValidate = item as PayablesPostInvoice;
                    if (invoiceForValidate is not null)
                    {
                        // Both tables are refreshed before the lookup below reads their rows.
                        await PaymentTransactions.RefreshTable();
                        await ApPrepayTable.RefreshTable();
                        // True when a payment row has a non-blank SOEType other than "APR" (any
                        // case), the same vendor and invoice number, and a different
                        // TransactionId. It is also true when any prepay row has the same vendor
                        // and invoice number. For example, a payment for vendor V1, invoice 77
                        // locks invoice 77 of V1 but not invoice 77 of V2.
                        transactionsExist = PaymentTransactions.Rows.Any(x =>
                            !string.IsNullOrWhiteSpace(x.SOEType) &&
                            !string.Equals(x.SOEType, "APR", StringComparison.OrdinalIgnoreCase) &&
                            x.VendorCode == invoiceForValidate.VendorCode &&
                            x.InvoiceNbr == invoiceForValidate.InvoiceNbr &&
                            x.TransactionId != invoiceForValidate.TransactionId) || ApPrepayTable.Rows.Any(x =>
                            x.VendorCode == invoiceForValidate.VendorCode &&
                            x.InvoiceNbr == invoiceForValidate.InvoiceNbr);

                        // For an existing invoice, this takes the earliest-dated per-fund payable
                        // row that is not new and reads its original EffDate from the journal
                        // table. The save is refused if that value is not a DateTime, or if it
                        // validates as BeforeFiscalYear, BeforeLastReconciliation or Error. When
                        // every per-fund row is new, MinBy yields null, the pattern fails and the
                        // check passes.
                        if (!invoiceForValidate.WahooModified.HasFlag(WahooRecordStatus.Untracked) &&
                            invoiceForValidate.ApTransByFund.Where(x => !x.IsNewRecord()).MinBy(x => x.EffDate) is { } modifiedTransaction &&
                            (PostingJournal.PostJournalTable.GetColumnOriginalValue(modifiedTransaction, nameof(modifiedTransaction.EffDate)) is not DateTime originalEffDate ||
                             StaticCode.ValidateEffDate(originalEffDate) is StaticCode.DateCheckResult.BeforeFiscalYear
                                 or StaticCode.DateCheckResult.BeforeLastReconciliation
                                 or StaticCode.DateCheckResult.Error))
                        {
                            WpfMessageBox.Show(WpfWindow, "The original effective date of the selected transaction is before the current fiscal start date and cannot be modified.",
                                "Before Fiscal Start Date", MessageBoxButton.OK, MessageBoxImage.Error);
                            HideBusy();
                            return false;
                        }

                        // The current effective date must pass the same three-result check. The
                        // message then depends on whether the invoice is Untracked (being added)
                        // or already stored.
                        if (StaticCode.ValidateEffDate(invoiceForValidate!.EffDate) is StaticCode.DateCheckResult.BeforeFiscalYear
                            or StaticCode.DateCheckResult.BeforeLastReconciliation
                            or StaticCode.DateCheckResult.Error)
                        {
                            if (invoiceForValidate.WahooModified.HasFlag(WahooRecordStatus.Untracked))
                            {
                                WpfMessageBox.Show(WpfWindow, "You may not add a transaction with an effective date before your fiscal year start date.",
                                    "Before Fiscal Start Date", MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                            else
                            {
                                WpfMessageBox.Show(WpfWindow, "The effective date of the selected transaction is before the current fiscal start date and cannot be modified.",
                                    "Before Fiscal Start Date", MessageBoxButton.OK, MessageBoxImage.Error);
                            }

                            HideBusy();
                            return false;
                        }

                        // The header fields are checked in a fixed order, and the first missing
                        // field stops the save.
                        if (invoiceForValidate.SelectedVendor == null)
                        {
                            WpfMessageBox.Show(WpfWindow, "No vendor selected. Select a vendor and try again.",
                                "No Vendor Selected", MessageBoxButton.OK, MessageBoxImage.Error);
                            HideBusy();
                            return false;
                        }

                        if (invoiceForValidate.InvoiceDate == null)
                        {
                            WpfMessageBox.Show(WpfWindow, "No invoice date entered. Enter an invoice data and try again.",
                                "Invoice Date Missing", MessageBoxButton.OK, MessageBoxImage.Error);
                            HideBusy();
                            return false;
                        }

                        if (string.IsNullOrEmpty(invoiceForValidate.InvoiceNbr))
                        {
                            WpfMessageBox.Show(WpfWindow, "No invoice number entered. Enter an invoice number and try again.",
                                "Invoice Number Missing", MessageBoxButton.OK, MessageBoxImage.Error);
                            HideBusy();
                            return false;
                        }

                        if (invoiceForValidate.Amount == null)
                        {
                            WpfMessageBox.Show(WpfWindow, "No invoice amount entered. Enter an invoice amount and try again.",
                                "Invoice Amount Missing", MessageBoxButton.OK, MessageBoxImage.Error);
                            HideBusy();
                            return false;
                        }

                        // At least one distribution is needed. Without one, the balance check and
                        // fund grouping below would have nothing to work with.
                        if (invoiceForValidate.Distributions.Count == 0)
                        {
                            WpfMessageBox.Show(WpfWindow, "No invoice distributions added. Add at least one distribution and try again.",
                                "Distribution Missing", MessageBoxButton.OK, MessageBoxImage.Error);
                            HideBusy();
                            return false;
                        }

                        // Each distribution needs a non-zero account and a non-null amount. The
                        // zero-amount cases are handled after that.
                        foreach (var dist in invoiceForValidate.Distributions)
                        {
                            if (dist.AcctId is null or 0)
                            {
                                WpfMessageBox.Show(WpfWindow, "One or more invoice distributions have a missing or invalid account. Select a valid account and try again.",
                                    "Distribution Account Missing", MessageBoxButton.OK, MessageBoxImage.Error);
                                HideBusy();
                                return false;
                            }

                            if (dist.Amount == null)
                            {
                                WpfMessageBox.Show(WpfWindow, "One or more invoice distributions are missing an amount. Enter an amount and try again.",
                                    "Distribution Amount Missing", MessageBoxButton.OK, MessageBoxImage.Error);
                                HideBusy();
                                return false;
                            }

                            // A zero amount is allowed when a quantity is given. For example,
                            // amount 0 with quantity 5 passes, while amount 0 with quantity 0 or
                            // null reaches the error below.
                            if (dist.Amount == 0 && dist.Quantity is not (null or 0))
                            {
                                continue;
                            }

                            if (dist.Amount == 0)
                            {
                                WpfMessageBox.Show(WpfWindow, "One or more invoice distributions have an amount of zero and a quantity of zero." +
                                    Environment.NewLine + "Enter either a non-zero number for either quantity or amount and try again.",
                                    "Distribution Amount Missing", MessageBoxButton.OK, MessageBoxImage.Error);
                                HideBusy();
                                return false;
                            }
                        }

                        // Null amounts were rejected above, so this compares the exact
                        // distribution total with the header amount. For example, 300 + 200
                        // against an invoice of 500 passes, and against 450 it fails.
                        if (invoiceForValidate.Distributions.Sum(x => x.Amount ?? 0) != invoiceForValidate.Amount)
                        {
                            WpfMessageBox.Show(WpfWindow, "The invoice total does not match the total of the distributions. " +
                                Environment.NewLine + "Adjust either the invoice total or the distributions and try again.",
                                "Invoice Out of Balance", MessageBoxButton.OK, MessageBoxImage.Error);
                            HideBusy();
                            return false;
                        }

                        // Once a payment or prepayment exists, the header values must match the
                        // first per-fund payable row, and the fund split must match the stored
                        // payable rows.
                        if (transactionsExist)
                        {
                            var firstTrans = invoiceForValidate.ApTransByFund.FirstOrDefault();
                            // InvoiceDate was confirmed non-null above. So if there is no payable
                            // row, firstTrans is null, this comparison is unequal and the save
                            // returns here, which lets the lines below dereference firstTrans.
                            if (invoiceForValidate.InvoiceDate != firstTrans?.InvoiceDate)
                            {
                                WpfMessageBox.Show(WpfWindow, "A payment or prepayment exists for this invoice. The invoice date may not be modified.",
                                    "Cannot Modify Paid Invoice", MessageBoxButton.OK, MessageBoxImage.Error);
                                HideBusy();
                                return false;
                            }

                            if (invoiceForValidate.VendorCode != firstTrans!.VendorCode)
                            {
                                WpfMessageBox.Show(WpfWindow, "A payment or prepayment exists for this invoice. The vendor may not be modified.",
                                    "Cannot Modify Paid Invoice", MessageBoxButton.OK, MessageBoxImage.Error);
                                HideBusy();
                                return false;
                            }

                            if (invoiceForValidate.InvoiceNbr != firstTrans.InvoiceNbr)
                            {
                                WpfMessageBox.Show(WpfWindow, "A payment or prepayment exists for this invoice. The invoice number may not be modified.",
                                    "Cannot Modify Paid Invoice", MessageBoxButton.OK, MessageBoxImage.Error);
                                HideBusy();
                                return false;
                            }

                            if (invoiceForValidate.PONbr != firstTrans.PONbr)
                            {
                                WpfMessageBox.Show(WpfWindow, "A payment or prepayment exists for this invoice. The selected purchase order may not be modified.",
                                    "Cannot Modify Paid Invoice", MessageBoxButton.OK, MessageBoxImage.Error);
                                HideBusy();
                                return false;
                            }

                            // Payable lines are stored as negatives of the invoice, so an invoice
                            // of 500 matches payable lines totalling -500.
                            if (invoiceForValidate.Amount != invoiceForValidate.ApTransByFund.Sum(x => x.Amount ?? 0) * -1)
                            {
                                WpfMessageBox.Show(WpfWindow, "A payment or prepayment exists for this invoice. The invoice amount may not be modified.",
                                    "Cannot Modify Paid Invoice", MessageBoxButton.OK, MessageBoxImage.Error);
                                HideBusy();
                                return false;
                            }

                            // Only the date parts are compared, and a null date counts as
                            // DateTime's default. So a time of day difference, or null on both
                            // sides, passes.
                            if (invoiceForValidate.DiscountDate.GetValueOrDefault().Date != firstTrans.DiscountDate.GetValueOrDefault().Date)
                            {
                                WpfMessageBox.Show(WpfWindow, "A payment or prepayment exists for this invoice. The discount date may not be modified.",
                                    "Cannot Modify Paid Invoice", MessageBoxButton.OK, MessageBoxImage.Error);
                                HideBusy();
                                return false;
                            }

                            // Unlike the discount date, the net dates are compared in full,
                            // including any time part.
                            if (invoiceForValidate.NetDate != firstTrans.NetDate)
                            {
                                WpfMessageBox.Show(WpfWindow, "A payment or prepayment exists for this invoice. The net date may not be modified.",
                                    "Cannot Modify Paid Invoice", MessageBoxButton.OK, MessageBoxImage.Error);
                                HideBusy();
                                return false;
                            }

                            // A null header discount is always refused here, even when the stored
                            // per-fund discounts total 0. Otherwise the header discount must equal
                            // the sum of the stored per-fund discounts.
                            var discAmountSum = invoiceForValidate.DiscAmount;
                            if (discAmountSum is null ||
                                discAmountSum != invoiceForValidate.ApTransByFund.Sum(x => x.DiscAmount ?? 0))
                            {
                                WpfMessageBox.Show(WpfWindow, "A payment or prepayment exists for this invoice. The discount amount may not be modified.",
                                    "Cannot Modify Paid Invoice", MessageBoxButton.OK, MessageBoxImage.Error);
                                HideBusy();
                                return false;
                            }

                            // The number of distinct funds in the distributions must equal the
                            // number of payable rows. For example, distributions in funds 10, 10
                            // and 20 give 2 distinct funds and need exactly two rows.
                            if (invoiceForValidate.Distributions.DistinctBy(x => x.Fund).Count() !=
                                invoiceForValidate.ApTransByFund.Count)
                            {
                                WpfMessageBox.Show(WpfWindow, "A payment or prepayment exists for this invoice. Cannot add or remove funds distributed to.",
                                    "Cannot Change Funds Distributed To", MessageBoxButton.OK, MessageBoxImage.Error);
                                HideBusy();
                                return false;
                            }

                            // Each fund's distribution total must equal its payable row amount
                            // negated. For example, fund 10 distributions of 300 and 100 need a
                            // row of -400, and a fund with no row fails.
                            foreach (var fundGroup in invoiceForValidate.Distributions.GroupBy(x => x.Fund))
                            {
                                if (invoiceForValidate.ApTransByFund.FirstOrDefault(x => x.Fund == fundGroup.Key)
                                    is { } trans && trans.Amount * -1 == fundGroup.Sum(x => x.Amount ?? 0))
                                {
                                    continue;
                                }

                                WpfMessageBox.Show(WpfWindow, "A payment or prepayment exists for this invoice. Cannot redistribute amount between funds.",
                                    "Cannot Amount Between Funds", MessageBoxButton.OK, MessageBoxImage.Error);
                                HideBusy();
                                return false;
                            }
                        }

                        // The duplicate lookup runs only when the warning is enabled and the
                        // invoice is new or its number or vendor differs from a stored payable
                        // row. An unchanged existing invoice is not queried again.
                        if (_showDuplicateInvoiceWarning && (invoiceForValidate.WahooModified.HasFlag(WahooRecordStatus.Untracked) ||
                                                             invoiceForValidate.ApTransByFund.Any(x => x.InvoiceNbr != invoiceForValidate.InvoiceNbr ||
                                                                                                       x.VendorCode != invoiceForValidate.VendorCode)))
                        {
                            // The query searches GLTrans and POST for the same SOE, invoice number
                            // and vendor. It excludes rows whose SOEControlNbr divided by 100
                            // equals this invoice's base, so its own rows do not count: with
                            // integer division, 123402 / 100 gives base 1234. A null base is
                            // written as 0.
                            var sql = "SELECT TransactionId FROM GLTrans WHERE SOE='" + EscapeSqlLiteral(invoiceForValidate.SOE) + "' AND InvoiceNbr='" +
                                      EscapeSqlLiteral(invoiceForValidate.InvoiceNbr) + "' " +
                                      "AND VendorCode = '" + EscapeSqlLiteral(invoiceForValidate.VendorCode) + "' AND (SOEControlNbr / 100) <> " +
                                      invoiceForValidate.BaseSoeControlNbr.GetValueOrDefault()
                                      + "UNION SELECT TransactionId FROM POST" +
                                      " WHERE SOE='" + EscapeSqlLiteral(invoiceForValidate.SOE) + "' AND InvoiceNbr='" + EscapeSqlLiteral(invoiceForValidate.InvoiceNbr) + "'" +
                                      "AND VendorCode = '" + EscapeSqlLiteral(invoiceForValidate.VendorCode) + "' AND (SOEControlNbr / 100) <> " +
                                      invoiceForValidate.BaseSoeControlNbr.GetValueOrDefault();
                            // Any non-null scalar means a matching row was found. The user must
                            // answer Yes to keep saving.
                            if (await WahooConnection!.ExecuteScalerAsync(sql, 0, false) != null)
                            {
                                if (WpfMessageBox.Show(WpfWindow,
                                        "This invoice number already exists for this vendor. Do you wish to duplicate invoice numbers?",
                                        "Duplicate Invoice Number",
                                        MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
                                {
                                    HideBusy();
                                    return false;
                                }
                            }
                        }

                        // For each distribution, the walk climbs the account's Parent chain until
                        // it meets a level tagged for equipment ("DEE", "ECO", "DFE") or inventory
                        // ("INV"). The first tagged level ends the walk.
                        foreach (var invoiceDistribution in invoiceForValidate.Distributions)
                        {
                            // When _glAcctData is null, this is null, so the walk is skipped and
                            // only the inventory checks below can apply.
                            var glAcctsFromId = _glAcctData?.GetGlAcctsFromId(invoiceDistribution.AcctId);
                            // The equipment code is derived once from the distribution's own
                            // account, not from the ancestor where the tag is found.
                            var equipTransContent = GetEquipmentCodeFromAccount(glAcctsFromId);
                            while (glAcctsFromId != null)
                            {
                                if (string.Equals(glAcctsFromId.AcctContent, "DEE", StringComparison.OrdinalIgnoreCase) ||
                                    string.Equals(glAcctsFromId.AcctContent, "ECO", StringComparison.OrdinalIgnoreCase) ||
                                    string.Equals(glAcctsFromId.AcctContent, "DFE", StringComparison.OrdinalIgnoreCase))
                                {
                                    var equipId =
                                        await WahooConnection.ExecuteScalerAsync("SELECT EquipmenId FROM Equipmen WHERE Code='" + EscapeSqlLiteral(equipTransContent) +
                                                                                 "'", 0, false);
                                    // A missing equipment code only warns. The title shown depends
                                    // on which tag matched, and the save continues.
                                    if (equipId is null)
                                    {
                                        var earliestDistContent = "Direct Equipment Expense";
                                        if (string.Equals(glAcctsFromId.AcctContent, "DFE", StringComparison.OrdinalIgnoreCase))
                                        {
                                            earliestDistContent = "Direct Fuel Expense";
                                        }
                                        else if (string.Equals(glAcctsFromId.AcctContent, "ECO", StringComparison.OrdinalIgnoreCase))
                                        {
                                            earliestDistContent = "Equipment Capital Outlay";
                                        }

                                        WpfMessageBox.Show(WpfWindow, "Equipment number " + equipTransContent + " not found for the " +
                                            earliestDistContent + " account in the distributions.", "Equipment Number Not Found",
                                            MessageBoxButton.OK, MessageBoxImage.Warning);
                                    }

                                    // A separate query reads the equipment's disposal date. A
                                    // non-null date only warns.
                                    if (await WahooConnection.ExecuteScalerAsync<DateTime?>("SELECT DisposalDate FROM Equipmen WHERE Code='" + EscapeSqlLiteral(equipTransContent) +
                                                                                            "'", 0, false) != null)
                                    {
                                        WpfMessageBox.Show(WpfWindow, "Equipment number " + equipTransContent +
                                            " has a disposal date and may be inactive.", "Equipment May Be Inactive",
                                            MessageBoxButton.OK, MessageBoxImage.Warning);
                                    }

                                    // Equipment-tagged accounts end the walk without checking for
                                    // inventory.
                                    break;
                                }

                                // An inventory-tagged account must have an inventory item chosen.
                                // This is the only check in the walk that stops the save.
                                if (string.Equals(glAcctsFromId.AcctContent, "INV", StringComparison.OrdinalIgnoreCase))
                                {
                                    if (invoiceDistribution.SelectedInventory == null)
                                    {
                                        WpfMessageBox.Show(WpfWindow, "A distribution with an inventory account has no inventory selected." +
                                            Environment.NewLine + "Select an inventory item for the distribution and try again..",
                                            "Inventory Distribution Without Inventory", MessageBoxButton.OK, MessageBoxImage.Error);
                                        HideBusy();
                                        return false;
                                    }

                                    break;
                                }

                                // The walk moves up one level and ends when an account has no
                                // parent.
                                glAcctsFromId = glAcctsFromId.Parent;
                            }

                            // The inventory checks run for any distribution with an item selected,
                            // whatever tag its account has.
                            if (invoiceDistribution.SelectedInventory != null)
                            {
                                // This uses the view model's own EffDate, not the invoice's. The
                                // prompt appears only when both dates are present and EffDate is
                                // on or before the item's start date. Answering No cancels the
                                // save.
                                if (EffDate is not null &&
                                    invoiceDistribution.SelectedInventory.OrigStartDate is not null &&
                                    EffDate <= invoiceDistribution.SelectedInventory.OrigStartDate &&
                                    WpfMessageBox.Show(WpfWindow,
                                        "Inventory " + invoiceDistribution.SelectedInventory.Code + "'s start date is on or after the effective date of the invoice." +
                                        Environment.NewLine + "This invoice will not effect the inventory's quantity or value on hand." +
                                        Environment.NewLine + "Would you like to continue?",
                                        "Inventory Start Date", MessageBoxButton.YesNo, MessageBoxImage.Warning) !=
                                    MessageBoxResult.Yes)
                                {
                                    HideBusy();
                                    return false;
                                }

                                // A zero or null quantity only warns, and the price check below
                                // still runs.
                                if ((invoiceDistribution.Quantity ?? 0M) == 0M)
                                {
                                    WpfMessageBox.Show(WpfWindow, "Inventory " + invoiceDistribution.SelectedInventory.Code + "'s quantity is zero.",
                                        "Inventory Quantity Zero", MessageBoxButton.OK, MessageBoxImage.Warning);
                                }

                                // When no on-hand figures come back, the price change check is
                                // skipped for this item.
                                var inventoryOnHand = await CogMsdbHelpers.GetInventoryOnHand(WahooConnection, null,
                                    invoiceDistribution.SelectedInventory.InventorId, true, true, false);
                                if (inventoryOnHand is not null)
                                {
                                    var inventoryBaseQty = inventoryOnHand.BaseQty ?? 0;
                                    var inventoryBaseAmt = inventoryOnHand.BaseAmt ?? 0;
                                    decimal priceEachChange = 0;
                                    var priceEachPreTransBase = 0M;
                                    // The current price each is the on-hand amount divided by the
                                    // on-hand quantity, rounded to 2 places. For example, 1000 /
                                    // 40 gives 25.00. A zero quantity leaves it at 0.
                                    if (inventoryBaseQty != 0)
                                    {
                                        priceEachPreTransBase = Math.Round(inventoryBaseAmt / inventoryBaseQty, 2,
                                            MidpointRounding.AwayFromZero);
                                    }

                                    var priceEachPostTransBase = 0M;
                                    // The zero guard tests the same divisor used by the division
                                    // below. A result of 0 here stands for "no price".
                                    if ((invoiceDistribution.InventoryAtLoad?.InventorId == invoiceDistribution.SelectedInventory.InventorId
                                            ? inventoryBaseQty + ((invoiceDistribution.Quantity ?? 0) - (invoiceDistribution.QuantityAtLoad ?? 0))
                                            : inventoryBaseQty + (invoiceDistribution.Quantity ?? 0M)) != 0)
                                    {
                                        // If the selected item is the one loaded with the
                                        // distribution, only the change since load is added. For
                                        // example, on hand 40 for 1000 with the loaded 10 for 250
                                        // now 12 for 320 gives 1070 / 42, which is 25.48. For a
                                        // different item, the full quantity and amount are added.
                                        priceEachPostTransBase = invoiceDistribution.InventoryAtLoad?.InventorId ==
                                                                 invoiceDistribution.SelectedInventory.InventorId
                                            ? Math.Round((inventoryBaseAmt +
                                                         ((invoiceDistribution.Amount ?? 0) - (invoiceDistribution.AmountAtLoad ?? 0)))
                                                 / (inventoryBaseQty + ((invoiceDistribution.Quantity ?? 0) - (invoiceDistribution.QuantityAtLoad ?? 0))),
                                                2, MidpointRounding.AwayFromZero)
                                            : Math.Round((inventoryBaseAmt + (invoiceDistribution.Amount ?? 0M))
                                                / (inventoryBaseQty + (invoiceDistribution.Quantity ?? 0M)), 2, MidpointRounding.AwayFromZero);
                                    }

                                    // The change is a percentage of the old price. For example,
                                    // 25.00 to 25.48 gives 0.48 * 100 / 25, which is 1.92. A zero
                                    // old price leaves the change at 0, so no prompt is shown.
                                    if (priceEachPreTransBase != 0)
                                    {
                                        priceEachChange = Math.Abs((priceEachPreTransBase - priceEachPostTransBase) * 100 / priceEachPreTransBase);
                                    }

                                    // Only a change strictly above _invPctChangeLimit prompts.
                                    // Answering No cancels the save.
                                    if (priceEachChange > _invPctChangeLimit)
                                    {
                                        if (WpfMessageBox.Show(WpfWindow,
                                                "This post will change Inventory " + invoiceDistribution.SelectedInventory.Code + "'s price each by more than " + _invPctChangeLimit + " percent." +
                                                Environment.NewLine +
                                                "Price each prior to this post was " + Math.Round(priceEachPreTransBase, 2, MidpointRounding.AwayFromZero) + "." + Environment.NewLine +
                                                "Price each after this post will be " + Math.Round(priceEachPostTransBase, 2, MidpointRounding.AwayFromZero) + "." + Environment.NewLine +
                                                "Note: Additional transactions in this journal may adjust the price each further." + Environment.NewLine +
                                                "Would you like to continue?",
                                                "Inventory Price Each", MessageBoxButton.YesNo, MessageBoxImage.Warning) !=
                                            MessageBoxResult.Yes)
                                        {
                                            HideBusy();
                                            return false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // This runs for both interactive saves and loads, so the rows always reflect the
                // current invoice and distributions.
                if (item is PayablesPostInvoice invoice)
                {
                    if (IsAdding)
                    {
                        // The ??= keeps a base number that is already assigned, so saving again
                        // while adding does not fetch a new one.
                        invoice.BaseSoeControlNbr ??= await CogMsdbHelpers.GetNextSoeControlUpdateLocked(WahooConnection!, invoice.SOE!);
                    }

                    // The header date is taken from SelectedInvoiceDate before it is stamped onto
                    // every payable row below.
                    invoice.InvoiceDate = invoice.SelectedInvoiceDate;
                    var jrnlLine = !PostingJournal.PostJournalTable.Rows.Any() ? 1
                        : PostingJournal.PostJournalTable.Rows.Max(x => x.JrnlLine) + 1;
                    foreach (var distribution in invoice.Distributions)
                    {
                        // A distribution without a row gets a new "DST" row. One that has a row is
                        // updated in place by UpdateTransaction(null, invoice).
                        var trans = distribution.DistTrans;
                        if (trans == null)
                        {
                            trans = PostingJournal.PostJournalTable.NewRow(true);
                            trans.EffDate = invoice.EffDate;
                            trans.SOE = invoice.SOE;
                            trans.SOEType = "DST";
                            trans.JrnlNbr = invoice.JrnlNbr;
                            trans.JrnlLine = jrnlLine;
                            trans.PostDate = DateTime.Today;
                            trans.PostBy = StaticData.GaltezaUserName;

                            // This is called before the fund lookup below, which reads trans.Fund.
                            distribution.UpdateTransaction(trans, invoice);
                            // The extension of the first distribution in the same fund is reused
                            // when it has one. Otherwise the next one is the highest extension
                            // plus 1, for example 1 and 2 give 3. When all extensions are null,
                            // the null result falls back to 1.
                            if (invoice.Distributions.FirstOrDefault(x => x.Fund == trans.Fund)?.FundSoeControlNbrExt is not { } fundSoeControlNbrExt)
                            {
                                fundSoeControlNbrExt = invoice.Distributions.Max(x => x.FundSoeControlNbrExt) + 1 ?? 1;
                                // The extension fills the last two digits of SOEControlNbr, so 100
                                // would run into the base number.
                                if (fundSoeControlNbrExt >= 100)
                                {
                                    WpfMessageBox.Show(WpfWindow, "Cannot distribute invoice to more than 99 funds. Cannot save invoice.",
                                        "Too Many Funds", MessageBoxButton.OK, MessageBoxImage.Error);
                                    HideBusy();
                                    return false;
                                }
                            }

                            distribution.FundSoeControlNbrExt = fundSoeControlNbrExt;
                            // For example, base 1234 with extension 3 gives control number 123403.
                            trans.SOEControlNbr = (invoice.BaseSoeControlNbr * 100) + distribution.FundSoeControlNbrExt;
                            jrnlLine++;
                        }
                        else
                        {
                            distribution.UpdateTransaction(null, invoice);
                        }
                    }

                    // The list is built once, so the same grouping drives the payable row updates
                    // and the deletion check below.
                    var fundGroups = invoice.Distributions.GroupBy(x => x.Fund).ToList();

                    foreach (var fundGroup in fundGroups)
                    {
                        var fundApTrans = invoice.ApTransByFund.FirstOrDefault(x => x.Fund == fundGroup.Key);
                        // A fund without a payable row gets a new "INV" row. Its account is taken
                        // from the fund's AccountsPayableLink, and a missing link stops the save.
                        if (fundApTrans is null)
                        {
                            var fund = FundsTable.Rows.FirstOrDefault(x => x.FundNumber == fundGroup.Key);
                            var accountsPayableLink = _glAcctData?.GetGlAcctsFromId(fund?.AccountsPayableLink);
                            if (accountsPayableLink == null)
                            {
                                WpfMessageBox.Show(WpfWindow, "No Accounts Payable account fund link was found for fund " + fundGroup.Key + ". Cannot save invoice."
                                    , "Missing Accounts Payable Fund Link", MessageBoxButton.OK, MessageBoxImage.Error);
                                HideBusy();
                                return false;
                            }

                            fundApTrans = PostingJournal.PostJournalTable.NewRow(true);
                            invoice.ApTransByFund.Add(fundApTrans);
                            fundApTrans.Acct1 = accountsPayableLink.Acct1;
                            fundApTrans.Acct2 = accountsPayableLink.Acct2;
                            fundApTrans.Acct3 = accountsPayableLink.Acct3;
                            fundApTrans.Acct4 = accountsPayableLink.Acct4;
                            fundApTrans.Acct5 = accountsPayableLink.Acct5;
                            fundApTrans.Acct6 = accountsPayableLink.Acct6;
                            fundApTrans.Acct7 = accountsPayableLink.Acct7;
                            fundApTrans.Acct8 = accountsPayableLink.Acct8;
                            fundApTrans.AcctId = accountsPayableLink.AutoIncrementID;
                            fundApTrans.PostDate = DateTime.Today;
                            fundApTrans.PostBy = StaticData.GaltezaUserName;
                            fundApTrans.JrnlNbr = invoice.JrnlNbr;
                            fundApTrans.JrnlLine = jrnlLine;
                            fundApTrans.SOE = invoice.SOE;
                            fundApTrans.SOEType = "INV";
                            // The row uses the first distribution's extension in this fund, so its
                            // control number matches that fund's "DST" rows.
                            fundApTrans.SOEControlNbr = (invoice.BaseSoeControlNbr * 100) +
                                                        fundGroup.FirstOrDefault()?.FundSoeControlNbrExt;
                            fundApTrans.DocumentLink = invoice.DocumentLink;
                            jrnlLine++;
                        }

                        // The header fields are copied onto every payable row on each pass,
                        // including loads. That keeps them in line with the locks checked above on
                        // the next save.
                        fundApTrans.Amount = fundGroup.Sum(x => x.Amount ?? 0) * -1;
                        fundApTrans.InvoiceNbr = invoice.InvoiceNbr;
                        fundApTrans.InvoiceDate = invoice.InvoiceDate;
                        fundApTrans.EffDate = invoice.EffDate;
                        fundApTrans.Description = invoice.Description;
                        fundApTrans.Memo = invoice.Memo;
                        fundApTrans.VendorCode = invoice.VendorCode;
                        fundApTrans.VendorId = invoice.VendorId;
                        fundApTrans.DiscountDate = invoice.DiscountDate;
                        fundApTrans.NetDate = invoice.NetDate;
                        // When the discount is spread again, this value is overwritten just below.
                        // Otherwise the stored per-fund discount is kept.
                        if (isLoad == false && transactionsExist == false)
                        {
                            fundApTrans.DiscAmount = invoice.DiscAmount;
                        }
                        fundApTrans.PONbr = invoice.PONbr;
                        fundApTrans.POId = invoice.POId;
                        if (isLoad == false && transactionsExist == false)
                        {
                            // This reset means a zero or null invoice amount leaves this fund's
                            // share at 0. The remainder step below then puts the whole discount on
                            // the last row.
                            fundApTrans.DiscAmount = 0M;
                        }
                        if (isLoad == false && transactionsExist == false && invoice.Amount != null && invoice.Amount != 0)
                        {
                            // The invoice discount is split across funds in proportion to amount,
                            // for example 1000 invoice, 30 discount, fund share 400 gives 12.00.
                            // When the invoice is paid or being loaded, the stored per-fund
                            // discount is kept, and those were already required to match.
                            fundApTrans.DiscAmount = Math.Round((fundGroup.Sum(x => x.Amount ?? 0) / invoice.Amount.Value) *
                                invoice.DiscAmount.GetValueOrDefault(), 2, MidpointRounding.AwayFromZero);
                        }
                    }

                    // Payable rows for funds no longer in the distributions are deleted from the
                    // journal table here. They are taken off the invoice's list only after this
                    // loop, so the list is not changed while it is being enumerated.
                    var fundsToDelete = new List<Post>();
                    foreach (var fundApTrans in invoice.ApTransByFund)
                    {
                        if (fundGroups.FirstOrDefault(x => x.Key == fundApTrans.Fund) is null)
                        {
                            fundsToDelete.Add(fundApTrans);
                            PostingJournal.PostJournalTable.DeleteRow(fundApTrans);
                        }
                    }

                    foreach (var fundToDelete in fundsToDelete)
                    {
                        invoice.ApTransByFund.Remove(fundToDelete);
                    }

                    // Rounding is evened out on the last remaining payable row. For example, a
                    // discount of 10 over three equal funds gives 3.33 each, totalling 9.99, so
                    // the last row becomes 3.34. This runs after deletion, so the remainder never
                    // lands on a removed row.
                    if (isLoad == false && transactionsExist == false)
                    {
                        var discAmountDifference = invoice.DiscAmount - invoice.ApTransByFund.Sum(x => x.DiscAmount ?? 0);
                        if (invoice.ApTransByFund.LastOrDefault() is { } lastApTrans)
                        {
                            lastApTrans.DiscAmount += discAmountDifference;
                        }
                    }

                    // Distributions removed in the editor only need their journal rows deleted.
                    // Those that never got a row are skipped.
                    foreach (var distToDelete in _distributionsToDelete)
                    {
                        if (distToDelete.DistTrans != null)
                        {
                            PostingJournal.PostJournalTable.DeleteRow(distToDelete.DistTrans);
                        }
                    }

                    // When adding, the vendor is remembered and the invoice takes the first
                    // distribution's account.
                    if (IsAdding)
                    {
                        _lastUsedVendorCode = invoice.VendorCode;
                        invoice.AcctId = invoice.Distributions.FirstOrDefault()?.AcctId;
                    }
                }

                // Existing rows that were edited get ChangedBy and ChangedDate. New rows were
                // already stamped with PostBy and PostDate when they were created.
                if (isLoad == false)
                {
                    foreach (var trans in PostingJournal.PostJournalTable.Rows)
                    {
                        if (!trans.IsNewRecord() && trans.WahooModified.HasFlag(WahooRecordStatus.Modified))
                        {
                            trans.ChangedBy = StaticData.GaltezaUserName;
                            trans.ChangedDate = DateTime.Today;
                        }
                    }
                }

                // The base save writes the changes. If it fails, this method reports failure
                // without its own message.
                if (!await base.OnSaveChangesAsync(item, showSuccessMessage, stayOnRecord, isLoad))
                {
                    HideBusy();
                    return false;
                }

                // After a successful save, the item is marked Owned so it is no longer treated as
                // new or modified.
                if (item is not null)
                {
                    item.WahooModified = WahooRecordStatus.Owned;
                }

                if (item is PayablesPostInvoice invoiceLocal)
                {
                    foreach (var dist in invoiceLocal.Distributions)
                    {
                        dist.WahooModified = WahooRecordStatus.Owned;
                    }
                }

                // The confirmation appears only on an interactive save. Loads finish silently.
                if (isLoad == false)
                {
                    WpfMessageBox.Show(WpfWindow, "The transaction has saved successfully.", "Save Successful", MessageBoxButton.OK, MessageBoxImage.Information);
                }

                HideBusy();
                return true;
            }
            catch (Exception ex)
            {
                // The failure is logged only when a logger exists. The exception is passed to the
                // message box along with the text.
                HideBusy(true);
                _logger?.LogError(ex, "There was an issue saving the journal.");
                WpfMessageBox.Show(WpfWindow, "There was an issue saving the journal. Please try again.",
                    "Save Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
                return false;
            }
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside the quoted SQL literals built
        /// above. A null value stays null.
        /// </summary>
        private static string? EscapeSqlLiteral(string? value) => value?.Replace("'", "''");
    }
}
