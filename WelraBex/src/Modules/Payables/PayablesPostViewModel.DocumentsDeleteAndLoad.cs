using System.Data;
using CommunityToolkit.Mvvm.Input;
using CogUiFramework.CogUiBase.WpfMessageBox;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Controllers;
using Galteza.Data.CustomData;
using Galteza.Data.Extensions;
using Galteza.Data.Tables;
using WelraBex.Common;
// Left out of the build: the usings for the repeated commands below; these namespaces and types exist nowhere in the program.
#if REPEATED_COPY
using WelraBex.Modules.Post;
#endif
using Application = System.Windows.Application;
using Clipboard = System.Windows.Clipboard;
using static WelraBex.Common.StaticCode;
#if REPEATED_COPY
using static Galteza.Data.Common.CommonCodeLogic;
#endif
using MenuId = Galteza.Data.Tables.MenuId;
using System.Windows;
using WahooORM;
#if REPEATED_COPY
using Wahoo = WahooORM.Wahoo;
#endif

namespace WelraBex.Modules.Payables;

public partial class PayablesPostViewModel : CogPostBaseViewModel
{
    public override async Task OnDocManagementAsync()
    {
        if (CurrentItem is not null)
        {
            try
            {
                if (!SecurityRepository.GetUserSecurityRightsForMenuItem(out var userEdit, out var userDelete, MenuId.PayablesDocManagement))
                {
                    WpfMessageBox.Show(WpfWindow, "You do not have permission to open Document Management for Payables." + Environment.NewLine + "Please contact your administrator.",
                        "Permission Denied", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                
                // Any pending edit stops document management, because the invoice is saved below
                // and that save would commit the user's unsaved changes.
                if (await DoCheckIfWahooRecordHasPendingChanges(CurrentItem))
                    return;
                
                // The first time documents are opened for an invoice, it gets a document link
                // number taken from the "BF" control counter under a lock. Every AP-by-fund row
                // then shares that link, and the save below makes it permanent before the document
                // window uses it.
                if (CurrentItem.DocumentLink == null)
                    CurrentItem.DocumentLink = await CogMsdbHelpers.GetNextSoeControlUpdateLocked(WahooConnection, "BF");

                if (CurrentItem is PayablesPostInvoice invoice)
                    foreach (var payablesPost in invoice.ApTransByFund)
                        payablesPost.DocumentLink = CurrentItem.DocumentLink;

                await OnSaveChangesAsync(null, false, false, true);

                ShowBusy("Loading Document Management");
                
                IsDocAvailable = true;
                _documentDataForIpc.RefType1 = (byte)Galteza.Data.Enums.DocumentRefTypes.Transaction;
                _documentDataForIpc.RefInt1 = CurrentItem.DocumentLink;
                _documentDataForIpc.RefType2 = (byte)Galteza.Data.Enums.DocumentRefTypes.Vendor;
                // When the invoice has no vendor id, the vendor is matched by code, ignoring case.
                // If that match also fails, RefInt2 is null.
                _documentDataForIpc.RefInt2 = CurrentItem.VendorId ?? (VendorsTable.Rows
                    .FirstOrDefault(fd => string.Equals(CurrentItem.VendorCode, fd.VndCode, StringComparison.OrdinalIgnoreCase)))?.VendFileId;
                _documentDataForIpc.Soe = CurrentItem.SOE;
                _documentDataForIpc.UserCanEdit = userEdit;
                _documentDataForIpc.UserCanDelete = userDelete;
                _documentDataForIpc.Command = DocumentCommands.Open;
                await SendCallIpcToDocumentWindow(_documentDataForIpc, true);
                
                await base.OnDocManagementAsync();
                
                HideBusy();
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "There was an issue with loading document management.");
                WpfMessageBox.Show(WpfWindow,
                    "There was an issue with loading document management.", "Load Error",
                    MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);

                // HideBusy(true) here is the error path, while the success path calls HideBusy()
                // with no argument.
                HideBusy(true);
            }
        }
        else
        {
            WpfMessageBox.Show(WpfWindow,
                "No invoice was selected.", "No Invoice Selected", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
    
    public override bool CheckIfWahooRecordHasPendingChanges(WahooRecord record)
    {
        if (base.CheckIfWahooRecordHasPendingChanges(record))
            return true;

        // Distribution lines are tracked apart from the base record, so new or edited lines must
        // be checked separately. Otherwise, adding a line alone would not count as a pending
        // change.
        return record is PayablesPostInvoice invoice && 
                invoice.Distributions.Any(an => an.HasPendingChanges() || an.IsNewRecord());
    }
    
    public override Task OnReloadRecordAsync(Post item)
    {
        if (PostingJournal is null)
            return Task.CompletedTask;
        
        if (item is PayablesPostInvoice invoice)
        {
            // Lines with no backing transaction were never saved, so a reload drops them. Saved
            // lines are reloaded from their transactions.
            var distToDelete = new List<PayablesPostDistribution>();
            foreach (var dist in invoice.Distributions)
            {
                if (dist.DistTrans is null)
                    distToDelete.Add(dist);
                else
                    dist.LoadFromTransaction(JobTypesTable);
            }

            foreach (var payablesPostDistribution in distToDelete)
                invoice.Distributions.Remove(payablesPostDistribution);

            // Lines deleted since the last save are put back, because a reload restores the saved
            // state. The pending-delete list is then emptied so they are not restored twice.
            foreach (var payablesPostDistribution in _distributionsToDelete)
                invoice.Distributions.Add(payablesPostDistribution);
            
            _distributionsToDelete.Clear();

            invoice.ReloadInvoice(VendorsTable);
        }

        return Task.CompletedTask;
    }

    public override async Task<bool> OnDeleteAsync(Post? item, int transId = 0)
    {
        if (item is null) return false;
        if (PostingJournal is null) return false;
        
        if (item is PayablesPostInvoice invoice)
        {
            // The payment table is refreshed right before the check so payments posted by another
            // user since load also block the delete.
            await PaymentTransactions.RefreshTable();
            // A payment belongs to this invoice when its SOE control number divided by 100 equals
            // the invoice's base number, so the last two digits are a per-line suffix. For
            // example, 123405 / 100 = 1234 matches base 1234.
            if (PaymentTransactions.Rows.Any(an => an.SOEControlNbr / 100 == invoice.BaseSoeControlNbr))
            {
                WpfMessageBox.Show(WpfWindow,
                    "A payment exists for the selected invoice and cannot be deleted.", "Invoice Has Payment", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            // Prepayments use the same base-number rule as payments, and the table is refreshed
            // first for the same reason.
            await ApPrepayTable.RefreshTable();
            if (ApPrepayTable.Rows.Any(an => an.SOEControlNbr / 100 == invoice.BaseSoeControlNbr))
            {
                WpfMessageBox.Show(WpfWindow,
                    "A prepayment exists for the selected invoice and cannot be deleted.", "Invoice Has Prepayment", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            
            // An invoice that was already saved is checked against the effective date stored on
            // its first AP row, not the edited value, so moving the date forward cannot unlock
            // deletion of a closed-period invoice. A newly inserted invoice has no stored date, so
            // this check is skipped for it.
            if (!invoice.WahooModified.HasFlag(WahooRecordStatus.Inserted) &&
                ValidateEffDate((PostingJournal.PostJournalTable.GetColumnOriginalValue(invoice.ApTransByFund.FirstOrDefault(), nameof(TransData.EffDate)) as DateTime?).GetValueOrDefault()) is DateCheckResult.BeforeFiscalYear or DateCheckResult.BeforeLastReconciliation or DateCheckResult.Error)
            {
                WpfMessageBox.Show(WpfWindow,
                    "The original effective date of the selected invoice is before the current fiscal start date and cannot be deleted.", "Before Fiscal Start Date", MessageBoxButton.OK, MessageBoxImage.Error);
                HideBusy();
                return false;
            }

            // The current effective date is checked as well, so an invoice is kept whenever either
            // its stored date or its edited date falls before the fiscal start or the last
            // reconciliation, or the date check fails.
            var eDateCheck = ValidateEffDate(invoice.EffDate);

            if (eDateCheck is DateCheckResult.BeforeFiscalYear or DateCheckResult.BeforeLastReconciliation or DateCheckResult.Error)
            {
                WpfMessageBox.Show(WpfWindow,
                    "This invoice's effdate is in a prior fiscal year and cannot be deleted.", "Prior Year Invoice", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            
            if (!GaltezaBaseViewModel.ShowDeleteConfirmation(WpfWindow, "Are you sure you want to delete the selected item?", "WelraBex"))
            {
                HideBusy();
                return false;
            }
            
            // The delete is refused while the invoice or any distribution has unsaved edits or new
            // lines. Deleting here would throw those edits away along with the saved rows.
            if (CheckIfWahooRecordHasPendingChanges(invoice))
            {
                HideBusy();
                WpfMessageBox.Show(WpfWindow,
                    "Unable to delete, the invoice you are deleting has been modified.", "Issue Deleting Invoice", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            
            // The grid position is captured before the invoice leaves the collection so the
            // selection can be put back after a delete, whether it succeeds or fails.
            var holdIndex = TransactionGrid?.SelectedIndex;
            try
            {
                // Distribution rows are removed before the AP-by-fund rows, and both collections
                // are cleared, so nothing points at deleted rows. All removals go to the database
                // in a single UpdateAsync call.
                foreach (var distribution in invoice.Distributions)
                {
                    if (distribution.DistTrans is not null)
                        PostingJournal.PostJournalTable.DeleteRow(distribution.DistTrans);
                }

                foreach (var transaction in invoice.ApTransByFund)
                {
                    PostingJournal.PostJournalTable.DeleteRow(transaction);
                }
        
                await PostingJournal.PostJournalTable.UpdateAsync(transId);

                invoice.Distributions.Clear();
                invoice.ApTransByFund.Clear();
                
                // The invoice leaves the list only after the database update succeeds. If the
                // update throws, the invoice stays visible.
                Invoices.Remove(invoice);
                SetDataGridIndex(holdIndex);
            }
            catch (Exception ex)
            {
                // Rows whose delete was not written go back into the journal as they were read, so
                // the invoice that stays listed keeps them and a later save does not delete them.
                foreach (var row in invoice.Distributions.Select(d => d.DistTrans).OfType<Post>().Concat(invoice.ApTransByFund))
                    if (PostingJournal.PostJournalTable.DelRows.Remove(row))
                        PostingJournal.PostJournalTable.Rows.Add(PostingJournal.PostJournalTable.UndoRow(row));

                WpfMessageBox.Show(WpfWindow,
                    "An error occurred while trying to delete the invoice. Please try again.", "Unable to Delete Invoice", MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);
                SetDataGridIndex(holdIndex);
                return false;
            }
            
            UpdateJournalBalance();
            UpdateFundTotals();
            
            OnPropertyChanged("CanPrint");
            return true;
        }

        return false;
    }

    public override async Task OnDeleteAllAsync()
    {
        await PaymentTransactions.RefreshTable();
        // The journal-wide delete is blocked by any payment or prepayment row at all, not only by
        // rows tied to a particular invoice.
        if (PaymentTransactions.Rows.Any())
        {
            WpfMessageBox.Show(WpfWindow,
                "A payment exists for one or more invoice in the journal and cannot be deleted.", "Invoice Has Payment", MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }

        await ApPrepayTable.RefreshTable();
        if (ApPrepayTable.Rows.Any())
        {
            WpfMessageBox.Show(WpfWindow,
                "A prepayment exists for one or more invoice in the journal and cannot be deleted.", "Invoice Has Prepayment", MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }

        await base.OnDeleteAllAsync();
    }

    // Left out of the build: a repeat of these 12 commands; the built copies are in PayablesPostViewModel.cs, .CommandsAndJournal.cs and .AutoCalcAndCancelAdd.cs, and these name members that exist nowhere in the program.
#if REPEATED_COPY
    [RelayCommand]
    private void AddInvoiceLine()
    {
        if (CurrentItem is PayablesPostInvoice item)
            item.AddLine();
    }

    [RelayCommand]
    private async Task DeleteDistributionAsync(PayablesPostDistribution? dist)
    {
        if (PostingJournal is null)
            return;
        
        if (CurrentItem is PayablesPostInvoice item)
        {
            // With no argument, the last line is deleted. This throws when the invoice has no
            // distributions.
            if (dist is null)
                dist = item.Distributions.Last();
            
            // Only saved lines are handled here, and their row delete is committed right away. An
            // unsaved line with no transaction is left as it is.
            if (dist.DistTrans is not null)
            {
                PostingJournal.PostJournalTable.DeleteRow(dist.DistTrans);
                await PostingJournal.PostJournalTable.UpdateAsync();
                // The row delete is already committed, so a reload must not put the line back.
                item.DeleteDistribution(dist);
                
                UpdateJournalBalance();
                UpdateFundTotals();
            }
        }
    }

    [RelayCommand]
    private async Task OpenVendorMaint(VendFile? selectedVendor)
    {
        if (SecurityRepository.GetUserSecurityRightsForMenuItem(out var userEdit, out var userDelete, MenuId.VendMant))
            if (ServiceProvider?.GetRequiredService<VendorManagement.VendorManagementWindow>() is { } window)
            {
                if (window.ViewModel is { } vm)
                {
                    window.DataContext = vm;
                    window.Owner = WpfWindow;
                    window.Top = WpfWindow!.Top + 25;
                    window.Left = WpfWindow.Left + 25;
                    
                    window.ViewModel.WpfWindow = window;
                    await window.ViewModel.OnLoadedAsync(StaticData.GaltezaUserId, selectedVendor);
                    window.ViewModel.RefreshUserSecurityRights(MenuId.VendMant);

                    if (userEdit)
                        window.ViewModel.OnEditAsync(selectedVendor);

                    window.Show();
                }
            }
            
        // After the vendor window opens, the invoice is linked to the chosen vendor by matching
        // its code, ignoring case. This runs even when the user cannot open the vendor screen.
        if (CurrentItem is PayablesPostInvoice invoice && 
            VendorsTable.Rows.FirstOrDefault(fd => string.Equals(selectedVendor?.VndCode, fd.VndCode, StringComparison.OrdinalIgnoreCase)) is { VendFileId: {}} vf)
            invoice.VendorId = vf.VendFileId;
    }

    [RelayCommand]
    private async Task OpenInventoryMaintAsync(Inventor? selectedInventory)
    {
        if (SecurityRepository.GetUserSecurityRightsForMenuItem(out var userEdit, out var userDelete, MenuId.Inventory))
            if (ServiceProvider?.GetService<Inventory.InventoryManagementWindow>() is { } window)
            {
                if (window.ViewModel is { } vm)
                {
                    window.DataContext = vm;
                    window.Owner = WpfWindow;
                    await window.ViewModel.OnLoadedAsync(StaticData.GaltezaUserId);
                    if (window.ViewModel.ActiveInventory.FirstOrDefault(fd => fd.Code == selectedInventory?.Code) is { } inv)
                        window.ViewModel.CurrentInventory = inv;

                    window.ViewModel.RefreshUserSecurityRights(MenuId.Inventory);

                    if (userEdit)
                        await window.ViewModel.OnEditAsync(window);

                    window.Show();
                }
            }
    }
    
    [RelayCommand]
    private async Task OpenWorkOrdersAsync(WoLinesForPayablesPost? selectedWorkOrder)
    {
        if (SecurityRepository.GetUserSecurityRightsForMenuItem(out var userEdit, out var userDelete, MenuId.Payables))
            if (ServiceProvider?.GetService<WorkOrders.WorkOrderManagementWindow>() is { } window)
            {
                if (window.ViewModel is { } vm)
                {
                    window.DataContext = vm;
                    window.Owner = WpfWindow;
                    await window.ViewModel.OnLoadedAsync(StaticData.GaltezaUserId);
                    if (window.ViewModel.ActiveWorkOrders.FirstOrDefault(fd => fd.WONbr == selectedWorkOrder?.WONbr && fd.WOLineNbr == selectedWorkOrder.WOLineNbr) is { } wol)
                        window.ViewModel.SelectedLine = wol;

                    window.ViewModel.RefreshUserSecurityRights(MenuId.Payables);

                    if (userEdit)
                        await window.ViewModel.OnEditAsync(window);

                    window.Show();
                }
            }
    }

    [RelayCommand]
    private async Task OpenJobTypesMaintAsync(JobTypes? selectedJobTypes)
    {
        if (SecurityRepository.GetUserSecurityRightsForMenuItem(out var userEdit, out var userDelete, MenuId.JobTypes))
            if (ServiceProvider?.GetService<JobTypesMaint.JobTypesManagementWindow>() is { } window)
            {
                if (window.ViewModel is { } vm)
                {
                    window.DataContext = vm;
                    window.Owner = WpfWindow;
                    await window.ViewModel.OnLoadedAsync(StaticData.GaltezaUserId);
                    if (window.ViewModel.ActiveJobTypes.FirstOrDefault(fd => fd.Code == selectedJobTypes?.Code) is { } jtp)
                        window.ViewModel.CurrentJobType = jtp;

                    window.ViewModel.RefreshUserSecurityRights(MenuId.JobTypes);

                    if (userEdit)
                        window.ViewModel.OnEdit();

                    window.Show();
                }
            }
    }
    
    [RelayCommand]
    private async Task OpenPurchaseOrdersAsync(POHeader? selectedPurchaseOrders)
    {
        if (SecurityRepository.GetUserSecurityRightsForMenuItem(out var userEdit, out var userDelete, MenuId.PurchaseOrders))
            if (ServiceProvider?.GetService<PurchaseOrders.PurchaseOrderManagementWindow>() is { } window)
            {
                if (window.ViewModel is { } vm)
                {
                    window.DataContext = vm;
                    window.Owner = WpfWindow;
                    await window.ViewModel.OnLoadedAsync(StaticData.GaltezaUserId);
                    if (window.ViewModel.ActivePurchaseOrders.FirstOrDefault(fd => fd.PONumber == selectedPurchaseOrders?.PONumber) is { } po)
                        window.ViewModel.CurrentPurchaseOrder = po;

                    window.ViewModel.RefreshUserSecurityRights(MenuId.PurchaseOrders);

                    if (userEdit)
                        window.ViewModel.OnEdit();

                    window.Show();
                }
            }
    }

    [RelayCommand]
    private async Task PrintVendorHistoryAsync()
    {
        try
        {
            var vendorIds = new List<int>();
            if (CurrentItem is PayablesPostInvoice item && item.VendorId != null)
            {
                vendorIds.Add(item.VendorId.Value);
            }
            else
            {
                WpfMessageBox.Show(WpfWindow,
                    "Selected invoice has no linked vendor.", "Vendor Required", MessageBoxButton.OK, MessageBoxImage.Error);

                HideBusy();
                return;
            }

            ShowBusy("Printing Vendor History Report");

            const int reportIndex = 5;
            var parameters = new Dictionary<string, object>
            {
                { "fmpsUserID", StaticData.GaltezaUserId },
                { "RunType", reportIndex },
                { "DateType", 2 },
                { "paramMonthPeriod", 3 },
                { "paramStarttDt", null! }, 
                { "paramEndDt", null! }, 
                { "VndKeyId", JsonUtils.ConvertListToJson(vendorIds) },
                { "paramShowInvoiceBalances", true }
            };

            await ShowReportPreviewWindow("Vendor History", "Payables", parameters);

            HideBusy();
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "There was an issue with printing a ledger report.");
            HideBusy();
            WpfMessageBox.Show(WpfWindow,
                "There was an issue with printing a vendor report.", "Preview Error", MessageBoxButton.OK, MessageBoxImage.Error, ex:ex);
        }
    }

    [RelayCommand]
    private async Task AutoCalcDistributionsAsync()
    {
        if (PostingJournal is null)
            return;
        
        if (CurrentItem is PayablesPostInvoice item)
        {
            var distList = item.Distributions.ToList();
            foreach (var dist in distList)
            {
                // The last AP-by-fund row decides the fund, and Acct1 holds that row's fund. This
                // throws when the invoice has no AP rows.
                var glIndex = item.ApTransByFund.Count - 1;
                var glFund = item.ApTransByFund[glIndex].Acct1;
                var glAcct = StaticData.GlAcctData!.GetGlAcctsFromId(dist.SelectedGlAccountId);
                
                // A line counts as retainage-payable when its retention percent is zero or it
                // posts to the system retainage payable account.
                var retainage = dist.DistRetentionPercent == 0 || AppSettings.SysRetainagePayableAccountId == dist.SelectedGlAccountId;

                // A retainage line carrying an account outside the invoice fund gets a separate
                // retainage distribution added ahead of the auto-calculation. The loop walks a
                // copy of the list, so lines added here are not walked again.
                if (dist.HasRetainage && glAcct?.Acct1 != glFund && retainage)
                {
                    var retainageDistribution = new PayablesPostDistribution();
                    retainageDistribution.LoadFromRetainage(item, AccountControlSet);
                    retainageDistribution.DistributionsParent = item.Distributions;
                    item.Distributions.Add(retainageDistribution);
                    continue;
                }
            }
            
            await item.AutoCalcDistributions();
            UpdateAmountToDistribute(item, Array.Empty<byte>());
        }
    }
    
    [RelayCommand]
    private async Task GetLastInvoiceNbrAsync()
    {
        if (PostingJournal is null)
            return;
        
        if (CurrentItem is PayablesPostInvoice invoice)
        {
            // The query reads the vendor's 50 newest AP rows whose invoice number differs from the
            // current one, then picks the first whose index column matches the vendor code, ignoring case.
            var returnList = await Wahoo.Query(nameof(ApTrans))
                .Where("InvoiceNbr", "<>", invoice.InvoiceNbr)
                .Where("IdxCol", "=", invoice.VendorCode)
                .OrderByDesc("EntryDate")
                .PagingTake(50)
                .FillListAsync<ApTrans>(WahooConnection);

            var returnInvoice = returnList.FirstOrDefault(
                fd => fd.IdxCol!.Equals(invoice.VendorCode, StringComparison.OrdinalIgnoreCase));

            if (returnInvoice is not null && !string.IsNullOrEmpty(returnInvoice.InvoiceNbr) && invoice.InvoiceNbr != returnInvoice.InvoiceNbr)
            {
                invoice.InvoiceNbr = returnInvoice.InvoiceNbr;
                OnPropertyChanged("CurrentItem");
            }
            else
            {
                WpfMessageBox.Show(WpfWindow, "No matching invoice was found.", "Last Invoice Not Found", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }

    [RelayCommand]
    private void GetBalance(PayablesPostDistribution? dist)
    {
        if (PostingJournal is null)
            return;
        
        if (dist is not null && CurrentItem is PayablesPostInvoice invoice)
        {
            AddMissingApTrans();

            // The journal imbalance has its sign flipped, so the line receives what it takes to
            // balance the journal. For example, debits of 100 and credits of 150 give -50, which
            // becomes 50.
            var difference = PostingJournal.PostJournalTable.Rows.Sum(an => an.DebitAmount) - PostingJournal.PostJournalTable.Rows.Sum(an => an.CreditAmount);
            difference = difference * -1;
            var retAmt = 0.0m;
            if (dist.HasRetainage)
            {
                retAmt = dist.DistRetentionPercent == 0 || AppSettings.SysRetainagePayableAccountId == dist.SelectedGlAccountId ? 
                    Math.Abs(dist.RetainageAmt ?? 0 * -1) : dist.RetainageAmt ?? 0;
                difference += retAmt;
            }

            if (dist.SelectedItem is VendFile vFile)
            {
                // When the line's account has the same fund as the selected vendor, the balancing
                // amount is set to zero.
                if (new ChargeAccounts(StaticData.GlAcctData!.GetGlAcctsFromId(dist.SelectedGlAccountId))!.Acct1 == vFile.Acct1)
                    difference = 0;
            }
            
            var transDistribution = new PayablesPostDistribution();
            transDistribution.LoadFromApTransDefault(Invoices, difference, invoice.SelectedApAlloc.SoeControlNbr, 
                PostingJournal.PostJournalTable.Rows.First(), retAmt, AccountControlSet);
            
            dist.SelectedGlAccountId = transDistribution.SelectedGlAccountId;
            dist.DistAmountString = transDistribution.DistAmountString;
            dist.DistAmount = transDistribution.DistAmount;
            // The retention percent is forced to 100 or 0 from the computed default, and any
            // percent the user entered is dropped.
            dist.DistRetentionPercent = transDistribution.HasRetainage ? 100 : 0;
            dist.HasRetainage = transDistribution.HasRetainage;
            dist.RetainageAmt = transDistribution.RetainageAmt;
            dist.RetainageAmtString = transDistribution.RetainageAmtString;

            UpdateJournalBalance();
            UpdateFundTotals();
            
            dist.DistCommentList = transDistribution.DistCommentList;
            dist.SelectedItem = transDistribution.SelectedItem;
            dist.DistBarCodeResult = transDistribution.DistBarCodeResult;
            dist.HasSelectedItem = transDistribution.HasSelectedItem;
            dist.BarCodeStatus = transDistribution.BarCodeStatus;
            dist.RetentionString = transDistribution.RetentionString;
            dist.ShowJobTypes = !transDistribution.HidePoBarCode && ShowJobTypes;
            dist.DistRetentionDetailDescription = transDistribution.DistRetentionDetailDescription;
            return;
        }

        // This message is reached only when no line or invoice is selected. It always reports the
        // auto-charge account setting.
        var badChargeAcct = StaticData.GlAcctData!.GetGlAcctsFromId(AppSettings.SysAutoChargeAccount);
        var stringError = badChargeAcct is null ? "an undefined account" : $"account {badChargeAcct.Acct1.FormatToGlString(AccountControlSet)}";
        stringError += StaticData.AccessLevel >= GaltezaUserAccessLevel.Administrator ? " that is specified in System Settings" : " that has been configured for this journal";
        
        WpfMessageBox.Show(WpfWindow, $"System settings is configured to add an invoice distribution line with {stringError}.  " +
                                      "Please have your system administrator check this configuration.", "Invalid GL Account Selected", MessageBoxButton.OK, MessageBoxImage.Error);

    }
    
    [RelayCommand]
    private async void KeyboardShortcut(string cmd)
    {
        switch (cmd)
        {
            case StaticCode.PostShortcutNew:
                await OnNewAsync();
                break;
            case StaticCode.PostShortcutSave:
                await OnSaveAsync();
                break;
            case StaticCode.PostShortcutDelete:
                await OnDeleteAsync(CurrentItem);
                break;
            case StaticCode.PostShortcutRefresh:
                await OnRefreshAsync();
                break;
            case StaticCode.PostShortcutDocs:
                await OnDocManagementAsync();
                break;
            case StaticCode.PostShortcutAddLine:
                AddInvoiceLine();
                break;
            case StaticCode.PostShortcutAutoCalcDist:
                await AutoCalcDistributionsAsync();
                break;
        }
    }
#endif

    public override async Task LoadJournalNumbersForSoe(string? soe)
    {
        try
        {
            ShowBusy("Loading Journal Numbers");
            JournalNumberTable.Rows.Clear();
            
            if (string.IsNullOrEmpty(soe))
            {
                HideBusy();
                return;
            }
            
            // Single quotes in the SOE are doubled so the value stays one SQL string literal.
            await JournalNumberTable.PrepareWahooQueryAndReadResults($"SELECT GLT.JrnlNbr, Convert(varchar,GLT.JrnlNbr) as DisplayJournalNbr, JD.JrnlDescription, MAX(GLT.EffDate) AS EffDate FROM {nameof(GLTrans)} GLT " +
                                                                     $"LEFT JOIN {nameof(JrnlDscr)} JD ON GLT.SOE = JD.SOE AND GLT.JrnlNbr = JD.JrnlNbr WHERE GLT.SOE='{soe.Replace("'", "''")}' AND GLT.SOEType IN ('{string.Join("' , '", _soeTypeList)}') GROUP BY GLT.JrnlNbr, JD.JrnlDescription ORDER BY GLT.JrnlNbr DESC");
            
            SourceJournalNumbers = JournalNumberTable.Rows.ToObservableCollection();
            // The "Next Journal" entry is inserted after SourceJournalNumbers is built, so only
            // the selector list holds it, and it becomes the default selection. It uses JrnlNbr -1
            // so it cannot clash with a real journal number.
            JournalNumberTable.Rows.Insert(0, new JournalRecord { JrnlNbr = -1, DisplayJournalNbr = "Next Journal", JrnlDescription = "Next Journal", IsNextJournal = true});
            SelectedJournalNumber = JournalNumberTable.Rows.First().DisplayJournalNbr;
            
            HideBusy();
        }
        catch (Exception ex)
        {
            WpfMessageBox.Show(WpfWindow,
                "There was an issue loading available journal numbers. Please try again.", "Journal Number Load Error", MessageBoxButton.OK, MessageBoxImage.Error, ex:ex);

            HideBusy();
        }
    }

    public override async Task OnLoadedAsync(object? passed)
    {
        try
        {
            ShowBusy("Loading Post");
            
            await base.OnLoadedAsync(passed);
            
            PostingJournal = new PostJournal(StaticData.GaltezaUserId, WahooConnection!, WpfWindow!, MenuId.Payables);
            WpfWindow!.Resources["TextHeaderWidth"] = SystemFonts.MessageFontSize * 6.5;
            WpfWindow.Resources["JLGButtonWidth"] = SystemFonts.MessageFontSize * 8;
            
            if (_glAcctData is not null)
            {
                await _glAcctData.LoadDataAsync(WahooConnection!, false);
                AccountControlSet = _glAcctData.AccountCtrlSettings;
            }
                
            RefreshUserSecurityRights(MenuId.AccountsPayablePost);
            OnPropertyChanged("CanDeleteAllItems");

            CanOpenVendors = SecurityRepository.GetUserSecurityRightsForMenuItem(out var accEdit, out var accDelete, MenuId.VendMant); //Vendor
            // The out arguments are swapped on some calls. Only the returned access flag is used,
            // so the order does not matter here.
            CanOpenInventory = SecurityRepository.GetUserSecurityRightsForMenuItem(out accDelete, out accEdit, MenuId.InventoryMaintenance); //Inventory
            CanOpenEquipment = SecurityRepository.GetUserSecurityRightsForMenuItem(out accEdit, out accDelete, MenuId.EquipmentMaintenance); //Equipment
            CanOpenJobTypes = SecurityRepository.GetUserSecurityRightsForMenuItem(out accDelete, out accEdit, MenuId.JobTypes); //JobTypes
            CanOpenPurchaseOrders = SecurityRepository.GetUserSecurityRightsForMenuItem(out accEdit, out accDelete, MenuId.PurchaseOrderPost); //Purchase Order

            this.WahooTableConfiguration(VendorsTable);
            this.WahooTableConfiguration(JobTypesTable);
            this.WahooTableConfiguration(InventoryTable);
            this.WahooTableConfiguration(WorkOrderLinesTable);
            this.WahooTableConfiguration(PaymentTransactions);
            this.WahooTableConfiguration(ApPrepayTable);
            this.WahooTableConfiguration(FundsTable);
            this.WahooTableConfiguration(PurchaseOrderTable);

            await VendorsTable.PrepareWahooQueryAndReadResults($"SELECT VendFileId, VndCode, VndName, VndNetDays, VndDiscDays, VndDiscPct, VndStatus, AccountId, Acct1, Acct2, Acct3, Acct4, Acct5, Acct6, Acct7, Acct8 " +
                                                               $"FROM {nameof(VendFile)}");

            await JobTypesTable.PrepareWahooQueryAndReadResults($"SELECT * FROM {nameof(JobTypes)}");
            
            await InventoryTable.PrepareWahooQueryAndReadResults($"SELECT InventorId, Code, Name, Description, Type, FixedSellPrice, OrigQty, OrigValue FROM {nameof(Inventor)}");

            await WorkOrderLinesTable.PrepareWahooQueryAndReadResults($"SELECT WOL.WONbr, WOL.WOLineNbr, WOL.Description, EQU.Code AS EquNbr " +
                                                                      $"FROM {nameof(WOLines)} WOL " +
                                                                      $"LEFT JOIN {nameof(Equipmen)} EQU ON WOL.EquipmenId = EQU.EquipmenId");

            await FundsTable.PrepareWahooQueryAndReadResults($"SELECT AccountLink, AccountsPayableLink FROM {nameof(Funds)}");
            await PurchaseOrderTable.PrepareWahooQueryAndReadResults($"SELECT POHeaderId, PONumber, PODate, VendorCode FROM {nameof(POHeader)}");

            if (_glAcctData is not null)
            {
                // The GL account data is loaded a second time here, after the funds are read, and
                // each fund's number is then filled from Acct1 of its linked account.
                await _glAcctData.LoadDataAsync(WahooConnection!, false);

                foreach (var fund in FundsTable.Rows)
                {
                    var glAcct = _glAcctData.GetGlAcctsFromId(fund.AccountLink);
                    if (glAcct is not null)
                        fund.FundNumber = glAcct.Acct1;
                }
            }
            
            ShowJobTypes = AppSettings.SysUseJobCosting;
            ShowPoDropDown = AppSettings.SysUsePurchaseOrders;
            ShowWorkOrders = AppSettings.SysUseWorkOrders;
            _showDuplicateInvoiceWarning = AppSettings.SysEnableDuplicateInvoiceCheck;
            // The inventory price-change limit defaults to 5 when no value is stored.
            _invPctChangeLimit = await NamedPairController.GetValue<decimal?>("InventoryParams", "PctPriceChangeMax", WahooConnection!) ?? 5;

            SoeList.Add("AP");
            // These SOE types limit the journal number list to invoice and distribution entries.
            _soeTypeList.Add("INV");
            _soeTypeList.Add("DST");
            SelectedSoe = SoeList.FirstOrDefault();
            
            if (WpfWindow is PayablesPostWindow win)
                TransactionGrid = win.TransactionsGrid;
            
            HideBusy();
        }
        catch (Exception ex)
        {
            HideBusy(true);
            _logger?.LogError(ex,"Unable to load Post.");
            WpfMessageBox.Show(WpfWindow, "Unable to load Post.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);
        }
    }
}
