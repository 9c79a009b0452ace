using CogUiFramework.CogUiBase.WpfMessageBox;
using CogUiFramework.Services;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Galteza.Data;
using Galteza.Data.Enums;
using Galteza.Data.Tables;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using WelraBex.Common;
using WelraBex.Controls.AccountControls;
using WelraBex.Modules.Equipment;
using WelraBex.Modules.GeneralLedger;
using WelraBex.Modules.Inventory;
using WahooORM;
using Microsoft.Extensions.Logging;

namespace WelraBex.Modules.Payables;

public partial class PayablesPostViewModel : CogPostBaseViewModel
{
    [RelayCommand]
    public async Task OpenWorkOrdersAsync(WoLinesForPayablesPost woLine)
    {
        try
        {
            if (!CanOpenEquipment)
            {
                WpfMessageBox.Show(WpfWindow, "You do not have permission to open Equipment." + Environment.NewLine +
                    "Please contact your administrator.",
                    "Permission Denied", MessageBoxButton.OK,
                    MessageBoxImage.Error);
                return;
            }

            //v0.6.7 - this form needs to set the form result to something other
            //than null, even if it doesn't return a value. We don't want to cause
            //the table to refresh if the cancel button is clicked. Also, we have to
            //log Equipment's form id to the form_result table which is 177 from tblForms.


            GaltezaWindowService.CogShowDialog<WorkOrderWindow>(WpfWindow, woLine?.WONbr, (int)MenuId.WorkOrders);
            // The table is reloaded after the dialog closes so edits made in the other window show
            // here.
            await WorkOrderLinesTable.RefreshTable();
        }
        catch (Exception e)
        {
            HideBusy(true);
            _logger?.LogError(e, "There was an issue loading Equipment.");
            WpfMessageBox.Show(WpfWindow,
                 "There was an issue loading Equipment.", "Unable To Load Equipment",
                 MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK,
                 MessageBoxOptions.None, 0, e);

            return;
        }
    }

    //1.21.2
    [RelayCommand]
    public async Task OpenJobTypesMaintAsync(JobTypes jobType)
    {
        try
        {
            if (!CanOpenJobTypes)
            {
                WpfMessageBox.Show(WpfWindow, "You do not have permission to open Job Types." + Environment.NewLine +
                    "Please contact your administrator.",
                    "Permission Denied", MessageBoxButton.OK,
                    MessageBoxImage.Error);
                return;
            }
            GaltezaWindowService.CogShowDialog<JobTypesWindow>(WpfWindow, jobType?.JobTypeCode, (int)MenuId.JobTypesMaintenance);
            // Job types are reloaded after the dialog so new or changed codes are available.
            await JobTypesTable.RefreshTable();
        }
        catch (Exception e)
        {
            HideBusy(true);
            _logger?.LogError(e, "There was an issue loading Job Types.");
            WpfMessageBox.Show(WpfWindow,
                 "There was an issue loading Job Types.", "Unable To Load Job Types",
                 MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK,
                 MessageBoxOptions.None, 0, e);

            return;
        }
    }

    //1.21.5
    [RelayCommand]
    public async Task OpenPurchaseOrdersAsync(POHeader purchaseOrder)
    {
        try
        {
            if (!CanOpenPurchaseOrders)
            {
                WpfMessageBox.Show(WpfWindow, "You do not have permission to open PurchaseOrders." + Environment.NewLine +
                    "Please contact your administrator.",
                    "Permission Denied", MessageBoxButton.OK,
                    MessageBoxImage.Error);
                return;
            }

            //v0.6.7 - this form needs to set the form result to something other
            //than null, even if it doesn't return a value. We don't want to cause
            //the table to refresh if the cancel button is clicked. Also, we have to
            //log PurchaseOrders's form id to the form_result table which is 51 from tblForms.
            GaltezaWindowService.CogShowDialog<PurchaseOrdersWindow>(WpfWindow, purchaseOrder?.PONumber, (int)MenuId.PurchaseOrderPost);
            // Purchase orders are reloaded after the dialog closes so changes made there appear in
            // this table.
            await PurchaseOrderTable.RefreshTable();
        }
        catch (Exception e)
        {
            HideBusy(true);
            _logger?.LogError(e, "There was an issue loading Purchase Orders.");
            WpfMessageBox.Show(WpfWindow,
                 "There was an issue loading Purchase Orders.", "Unable To Load Purchase Orders",
                 MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK,
                 MessageBoxOptions.None, 0, e);

            return;
        }
    }


    [RelayCommand]
    public async Task PrintVendorHistoryAsync()
    {
        //save changes
        if (await DoCheckIfWahooRecordHasPendingChanges(CurrentItem))
            return;

        // A null current item gives an empty vendor code in the report argument.
        string args = "p_VendorCode=" + CurrentItem?.VendorCode;
        try
        {
            ReportLoader.LoadReportAutomatically(22, WpfWindow, args);
        }
        catch (Exception e)
        {
            _logger?.LogError(e, "There was an issue loading the report.");
            WpfMessageBox.Show(WpfWindow, "There was an issue loading the report. Please try again.", 
                "Report Load Error", MessageBoxButton.OK, MessageBoxImage.Error, 
                MessageBoxResult.OK, MessageBoxOptions.None, 0, e);
        }
        // The base print step runs even when loading the report failed and the error was shown.
        await base.OnPrintReportAsync();
    }

    // Left out of the build: a repeat of AutoCalcDistributionsAsync; the built copy is in .AutoCalcAndCancelAdd.cs, and this one calls GenerateInvoiceDistributions, which exists nowhere in the program.
#if REPEATED_COPY
    //starting = v0.4.9
    [RelayCommand]
    public async Task AutoCalcDistributionsAsync()
    {
        if (CurrentItem is not PayablesPostInvoice invoice)
            return;

        // New records and records marked deleted skip the pending-changes check. Only existing,
        // live invoices must be saved before distributions are regenerated.
        if ((invoice.WahooModified != WahooRecordStatus.Deleted) && !invoice.IsNewRecord)
        {
            if (await DoCheckIfWahooRecordHasPendingChanges(invoice))
                return;
        }

        // Confirmation is asked only when there are lines that would be replaced. Answering
        // anything but Yes leaves the distributions as they are.
        if (invoice.Distributions.Count > 0)
        {
            if (WpfMessageBox.Show(WpfWindow, "Existing Distribution lines will be cleared. Are you sure you wish to continue?",
                "Clear Distribution Lines",
                MessageBoxButton.YesNo, MessageBoxImage.Error, MessageBoxResult.No) != MessageBoxResult.Yes)
                return;
        }

        await invoice.GenerateInvoiceDistributions(false, false);
    }
#endif

    [RelayCommand]
    public async Task GetLastInvoiceNbrAsync()
    {
        try
        {
            if (CurrentItem is PayablesPostInvoice invoice)
            {
                if (string.IsNullOrEmpty(invoice.VendorCode))
                {
                    WpfMessageBox.Show(this.WpfWindow, "No vendor selected. Select a vendor and try again.", "No Vendor Selected", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Single quotes are doubled because both values are placed inside quoted SQL
                // literals. A null SOE stays null and is inserted as an empty literal.
                var soe = invoice.SOE?.Replace("'", "''");
                var vendorCode = invoice.VendorCode.Replace("'", "''");

                // Lines whose control number divided by 100 equals this invoice's base number are
                // excluded, so the number returned comes from a different invoice. For example, a
                // base of 123 excludes a line with control number 12345. When the base is null, 0
                // is used in its place. Only 'INV' lines for the same SOE and vendor are
                // considered, and the most recent invoice date wins.
                var sql = $@"SELECT TOP 1 InvoiceNbr FROM GLTrans WHERE SOE = '{soe}' AND SOEType = 'INV' AND VendorCode = '{vendorCode}' " +
                          $@"AND SOEControlNbr / 100 <> {invoice.BaseSoeControlNbr ?? 0} ORDER BY InvoiceDate DESC";

                var result = await WahooConnection.ExecuteScalerAsync<string>(sql);

                if (!string.IsNullOrEmpty(result))
                {
                    invoice.InvoiceNbr = result;
                    return;
                }
                else
                {
                    WpfMessageBox.Show(this.WpfWindow, "No committed prior invoice number found for this vendor.", "No Invoice Number Found", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
        }
        catch (Exception e)
        {
            _logger?.LogError(e, "There was an issue getting the last invoice number.");
            WpfMessageBox.Show(WpfWindow,
                "There was an issue getting the last invoice number.", "Unable To Get Invoice Number",
                 MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK,
                 MessageBoxOptions.None, 0, e);
        }
    }

    //v1.0.1
    [RelayCommand]
    public void GetBalance(PayablesPostDistribution selectedDistribution)
    {
        if (CurrentItem is PayablesPostInvoice invoice)
        {
            // The selected line receives whatever is still unassigned, so the distributions total
            // the invoice amount. Its own current amount is added back because the sum already
            // includes it. For example, an invoice of 500 with lines totalling 350, 100 of which
            // is on the selected line, sets that line to 500 - 350 + 100 = 250. A null amount on
            // the invoice or on any line counts as zero.
            selectedDistribution.Amount = (invoice.Amount ?? 0) - invoice.Distributions.Sum(s => s.Amount ?? 0) + (selectedDistribution.Amount ?? 0);
        }
    }

    [RelayCommand]
    public void KeyboardShortcut(string command)
    {
        // A focused account control may still hold typed text that has not reached the record.
        // Forcing the update first lets save, commit and navigation act on what the user sees.
        if (FocusManager.GetFocusedElement(WpfWindow) is FrameworkElement element
            && element.TemplatedParent is GaltezaAccountControl account)
            account.ForceRecordUpdate();

        // Keys not listed fall through and do nothing.
        switch (command.ToUpper())
        {
            case "ALT+I":
                CommitCommand?.Execute(null);
                break;
            case "ALT+S":
                SaveChangesCommand?.Execute(null);
                break;
            case "ALT+N":
                AddCommand?.Execute(null);
                break;
            case "ALT+C":
                CancelAddCommand?.Execute(null);
                break;
            case "ALT+D":
                DeleteCommand?.Execute(null);
                break;
            case "ALT+U":
                UnloadJournalCommand?.Execute(null);
                break;
            case "ALT+P":
                PrintReportCommand?.Execute(null);
                break;
            case "ALT+T":
                DeleteAllCommand?.Execute(null);
                break;
            case "ALT+O":
                DocManagementCommand?.Execute(null);
                break;
            case "ALT+HOME":
                FirstCommand?.Execute(null);
                break;
            case "ALT+LEFT":
                PreviousCommand?.Execute(null);
                break;
            case "ALT+RIGHT":
                NextCommand?.Execute(null);
                break;
            case "ALT+END":
                LastCommand?.Execute(null);
                break;
            case "CTRL+N":
                AddInvoiceLineCommand?.Execute(null);
                break;
            case "ALT+A":
                AutoCalcDistributionsCommand?.Execute(null);
                break;
        }
    }

    public void UpdateTotals()
    {
        //there seems to be an internal app error that calling UpdateNetAmount (named this way to
        //distinct)  from the InvoiceTotal property causes unhandled exceptions. Putting this
        //method out here and calling it from the columns datachanged event on the transdata
        //control.
        (CurrentItem as PayablesPostInvoice)?.UpdateNetAmount();

        // Both totals are re-raised after the net amount update so bound fields pick up the new
        // values.
        OnPropertyChanged(nameof(InvoiceTotal));
        OnPropertyChanged(nameof(JournalTotal));
    }

    private string? GetEquipmentCodeFromAccount(GLAccts? acct)
    {
        string? val = string.Empty;
        // A level outside 1 to 8 returns an empty string, and a null account returns null.
        switch (AppSettings.SysEquipmentLevel)
        {
            case 1:
                val = acct?.Acct1;
                break;
            case 2:
                val = acct?.Acct2;
                break;
            case 3:
                val = acct?.Acct3;
                break;
            case 4:
                val = acct?.Acct4;
                break;
            case 5:
                val = acct?.Acct5;
                break;
            case 6:
                val = acct?.Acct6;
                break;
            case 7:
                val = acct?.Acct7;
                break;
            case 8:
                val = acct?.Acct8;
                break;
        }

        return val;
    }

    #region Journals

    public override async Task<bool> OnLoadJournalAsync(bool isDuplicate, bool isPending, string? soeToLoad)
    {
        try
        {
            // The permission flags are read only after the base load reports success. A failed
            // load leaves the previous flag values in place.
            var result = await CreateNewJournal(soeToLoad!, isDuplicate, isPending);

            if (result)
            {


                var sql = $@"SELECT Amount FROM SysSecurity where KeyNbr = {GlobalUserKeyNbr} AND Amount = 911";
                var check = await WahooConnection.ExecuteScalerAsync<decimal?>(sql) ?? 0m;
                CanOpenEquipment = check == 911;

                string sqlString = $@"SELECT Amount FROM SysSecurity WHERE KeyNbr = {GlobalUserKeyNbr} AND Amount = 913";

                // The flag changes only when the scalar comes back as a decimal. Otherwise it
                // keeps its earlier value.
                object? obj = await WahooConnection.ExecuteScalerAsync<decimal>(sqlString);
                if (obj is decimal jobCheck)
                    CanOpenJobTypes = jobCheck == 913;

                string sqlString2 = $@"SELECT Amount FROM SysSecurity WHERE KeyNbr = {GlobalUserKeyNbr} AND Amount = 914";

                object? obj2 = await WahooConnection.ExecuteScalerAsync<decimal>(sqlString2);
                if (obj2 is decimal poCheck)
                    CanOpenPurchaseOrders = poCheck == 914;
            }

            return result;
        }
        catch (Exception e)
        {
            _logger?.LogError(e, "There was an issue loading the journal.");
            WpfMessageBox.Show(WpfWindow, "There was an issue loading the journal.", "Journal Load Error",
                MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, 0, e);

            return false;
        }
    }
    #endregion

    #region DataHandlers
    public override async Task OnCurrentItemChangedAsync(Post? oldValue, Post? newValue)
    {
        if (newValue is PayablesPostInvoice invoice)
        {
            // Fields stay editable only while no payment or prepay row belongs to this invoice.
            // Rows are matched by control number / 100 against the base number, the same grouping
            // used for the last-invoice lookup.
            CanUpdateFields = CanChangeItem && PaymentTransactions.Rows.All(a => a.SOEControlNbr / 100 != invoice.BaseSoeControlNbr) && ApPrepayTable.Rows.All(a => (a.SOEControlNbr / 100) != invoice.BaseSoeControlNbr);

            // AmountPaid sums only the payment rows grouped under this invoice, treating null
            // amounts as zero.
            AmountPaid = PaymentTransactions.Rows.Where(wh => wh.SOEControlNbr / 100 == invoice.BaseSoeControlNbr).Sum(s => s.Amount ?? 0);
            HasPrepay = ApPrepayTable.Rows.Any(an => (an.SOEControlNbr / 100) == invoice.BaseSoeControlNbr);
        }
        else
        {
            // Without an invoice selected, nothing can be edited and the paid and prepay
            // indicators reset, so values from the previous invoice do not remain on screen.
            CanUpdateFields = false;
            AmountPaid = 0;
            HasPrepay = false;
        }

        UpdateTotals();
        OnPropertyChanged(nameof(DocManagementButtonEnabled));
        // The document indicator is refreshed for every selection change, including a change to no
        // item.
        IsDocAvailable = await CheckIfDocumentExists("AP", DocumentRefTypes.Unknown, newValue?.DocumentLink);
        await base.OnCurrentItemChangedAsync(oldValue, newValue);
    }

    public override async Task OnAddAsync()
    {
        try
        {
            await AddInvoiceAsync();
        }
        catch (Exception e)
        {
            _logger?.LogError(e, "There was an issue adding a new invoice.");
            WpfMessageBox.Show(WpfWindow,
                "There was an issue adding a new record. Please try again.", "Add New Error",
                 MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK,
                 MessageBoxOptions.None, 0, e);
        }
    }

    public override async Task<bool> DoCancelAddAsync(Post item)
    {
        try
        {
            // Cancelling an add discards any distribution deletions queued while editing.
            _distributionsToDelete?.Clear();
            await base.DoCancelAddAsync(item);
            return true;
        }
        catch (Exception e)
        {
            _logger?.LogError(e, "There was an issue unloading the post.");
            WpfMessageBox.Show(WpfWindow,
                 "There was an issue updating the database record. Please try again.", "Update Error",
                 MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK,
                 MessageBoxOptions.None, 0, e);
        }

        return false;
    }

    public override async Task<bool> OnSaveChangesAsync(Post item, bool showSuccessMessage, bool stayOnRecord, bool isLoad = false)
    {
        try
        {
            // The net amount is recomputed before the base save, so the stored record reflects the
            // current distributions.
            if (CurrentItem is PayablesPostInvoice invoice)
                invoice.UpdateNetAmount();

            // The queued lines are taken before CustomSave (.6) runs.
            var queuedDeletes = _distributionsToDelete.ToList();
            var result = await CustomSave(item, showSuccessMessage, false, isLoad);

            // Distribution rows queued for deletion are removed from the database only after the
            // base save succeeds. Otherwise they are left untouched.
            if (result)
            {
                foreach (var child in queuedDeletes)
                {
                    string? sql = $@"DELETE FROM PostingDistribution WHERE RecordID = '{child.RecordID}'";

                    await WahooConnection.ExecuteNonQueryAsync(sql);
                }
            }

            // The queue is emptied only when the save succeeded, so a failed save retries those
            // deletes later.
            if (result)
                _distributionsToDelete?.Clear();
            OnPropertyChanged(nameof(InvoiceTotal));
            return result;
        }
        catch (Exception e)
        {
            _logger?.LogError(e, "There was an issue saving changes on an invoice.");
            WpfMessageBox.Show(WpfWindow,
                 "There was an issue updating the database record. Please try again.", "Save Error",
                 MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK,
                 MessageBoxOptions.None, 0, e);

        }

        return false;
    }

    public override async Task<bool> OnCommitAsync(bool showSuccessMessage, bool reloadJrnlNbrs = true)
    {
        if (PostingJournal == null) return false;
        try
        {
            ShowBusy("Committing Journal");
            if (string.IsNullOrEmpty(LoadedJournalSoe))
                return false;
            if (LoadedJournalNumber == null)
                return false;


            // A journal without a description gets the SOE followed by a date. The date is the
            // latest row effective date, or the screen's EffDate when the journal has no rows.
            if (string.IsNullOrEmpty(LoadedJournalDescription))
            {
                var date = !PostingJournal.PostJournalTable.Rows.Any() ?
                    EffDate?.ToString("d") : PostingJournal.PostJournalTable.Rows.Max(mx => mx.EffDate).ToShortDateString();

                LoadedJournalDescription = LoadedJournalSoe + " " + date;
            }

            // Check if any invoice is marked for pending changes
            foreach (var invoice in Invoices)
            {
                // Commit stops at the first invoice whose pending changes are not resolved,
                // leaving the journal loaded.
                if (await DoCheckIfWahooRecordHasPendingChanges(invoice))
                {
                    HideBusy(false);
                    return false;
                }
            }

            // An empty journal is rejected before the balance check, so the user is pointed to
            // Unload instead.
            if (!PostingJournal.PostJournalTable.Rows.Any())
            {
                WpfMessageBox.Show(WpfWindow, "No transactions entered. Enter one or more transactions to commit this journal, otherwise click Unload.",
                    "No Transactions", MessageBoxButton.OK, MessageBoxImage.Error);
                HideBusy(false);
                return false;
            }

            //check for journal balance errors before save
            var status = PostingJournal?.VerifyPostJournalBalance();

            // Journal balance is checked before fund balance. Any other status, including null,
            // lets the commit proceed.
            if (status == (int)ApostJournalBalanceStatus.JournalOutOfBalance)
            {
                WpfMessageBox.Show(WpfWindow, "Unable to commit the journal because it is out of balance. Adjust the journal to balance and try again.",
                    "Journal Out of Balance", MessageBoxButton.OK, MessageBoxImage.Error);
                HideBusy(false);
                return false;
            }
            else if (status == (int)ApostJournalBalanceStatus.FundOutOfBalance)
            {
                WpfMessageBox.Show(WpfWindow, "Unable to commit the journal because one or more funds are out of balance." +
                    " Ensure all funds referenced in the journal balance and try again.",
                    "Fund Out of Balance", MessageBoxButton.OK, MessageBoxImage.Error);
                HideBusy(false);
                return false;
            }

            bool result = await CommitJournal(LoadedJournalSoe, LoadedJournalNumber.Value, LoadedJournalDescription, LoadedJournalPayrollId);

            if (!result)
            {
                HideBusy(false);
                return false;
            }

            if (showSuccessMessage)
                WpfMessageBox.Show(WpfWindow, "The journal has been committed successfully.", "Journal committed successfully", MessageBoxButton.OK, MessageBoxImage.Information);

            //unload the journal
            await OnUnloadJournalAsync(false, reloadJrnlNbrs);

            if (!await base.OnCommitAsync(showSuccessMessage, reloadJrnlNbrs))
            {
                HideBusy(false);
                return false;
            }

            HideBusy(false);
            return true;
        }
        catch (Exception e)
        {
            _logger?.LogError(e, "There was an issue committing the journal.");
            WpfMessageBox.Show(WpfWindow,
                "There was an issue committing the journal. Please try again.", "Commit Error",
                 MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK,
                 MessageBoxOptions.None, 0, e);
            HideBusy(true);
            return false;
        }
    }

    public override async Task OnUnloadJournalAsync(bool showDialog, bool reloadJrnlNbrs = true, bool isPending = false)
    {
        try
        {
            if (showDialog)
            {
                //let user know changes will be lost
                if (WpfMessageBox.Show(WpfWindow, "Unloading the journal will cause any changes to be lost. Would you like to continue unloading the journal?",
                    "Unload Journal Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
                    return;
            }

            //remove references for all invoices and distributions
            foreach (var invoice in Invoices)
            {
                // Children are cleared and each invoice is marked DirtyNotValidYet before the
                // collection is emptied, so released invoices no longer carry their distributions
                // or fund totals.
                invoice.Distributions.Clear();
                invoice.ApTransByFund.Clear();
                invoice.WahooModified = WahooRecordStatus.DirtyNotValidYet;
            }

            Invoices.Clear();
            // Pending distribution deletions belong to the loaded journal and must not carry over
            // to the next one.
            _distributionsToDelete.Clear();

            //properly clear image
            IsDocAvailable = false;

            await base.OnUnloadJournalAsync(showDialog, reloadJrnlNbrs, isPending);
        }
        catch (Exception e)
        {
            _logger?.LogError(e, "There was an issue unloading the journal");
            WpfMessageBox.Show(WpfWindow,
               "There was an issue unloading the journal. Please try again.", "Unload Error",
                MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK,
                MessageBoxOptions.None, 0, e);
        }
    }
    #endregion
}
