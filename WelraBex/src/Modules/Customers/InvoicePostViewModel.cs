/*
 * Runs the invoice posting screen for receivable journals, built on a base view model that loads,
 * saves, commits and unloads journals. After a journal loads, its Post rows are split into invoice
 * headers (SOEType "INV") and line items, each built from one "AR" row (debit side) and one "REV"
 * row (credit side), paired through a shared Flag5 value. AllLineItems holds the lines of every
 * invoice, and LineItemsForInvoice holds those of CurrentItem, rebuilt whenever CurrentItem
 * changes. Saving checks the invoice, removes queued line deletions, writes each line back into
 * its rows and recalculates the state sales tax line before the base class persists. OnLoadedAsync
 * fills the customer, bill code and account data that loading and saving read.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.Input;
using CogUiFramework.CogUiBase.WpfMessageBox;
using Galteza.Data.Common;
using Galteza.Data.Tables;
using WelraBex.Common;
using CommunityToolkit.Mvvm.ComponentModel;
using Syncfusion.UI.Xaml.Grid;
using SharedCode;
using WahooORM;
using System.Windows;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Converters;
using Galteza.Data.Extensions;
using CogUiFramework.Services;

namespace WelraBex.Modules.Customers
{
    public partial class InvoicePostViewModel: CogPostBaseViewModel
    {
        /// <summary>
        /// The parameterless constructor runs first and hides the document management button.
        /// _glAcctData may be null; the methods that need it then return early or leave account
        /// objects null.
        /// </summary>
        public InvoicePostViewModel(ILogger<InvoicePostViewModel> logger, GlAcctData? pglAcctData):this()
        {
            _logger = logger;
            _glAcctData = pglAcctData;
        }

        /// <summary>
        /// Only receivable customers with five columns, read in OnLoadedAsync. It supplies the
        /// default customer of a new invoice, the due-date days used when a journal is duplicated,
        /// and the status and taxable checks made on save.
        /// </summary>
        public WahooTable<Galteza.Data.Tables.Customers> CustomersTable { get; } = new WahooTable<Galteza.Data.Tables.Customers>();
        /// <summary>
        /// "Accts Receivable" and "Sales Tax" bill codes, with DebitAccount and CreditAccount
        /// resolved from their ids after every read. Lines are matched to these rows by id after
        /// bill code maintenance and by code text (the rows' JobTypeCode) on load and reload.
        /// </summary>
        public WahooTable<BillingCodes> BillCodesTable { get; } = new WahooTable<BillingCodes>();

        /// <summary>
        /// Payment rows (SOE "ARP", SOEType "AR") for the invoices of the loaded journal. Any row
        /// with an invoice's control number blocks deleting that invoice or its lines, and their
        /// sum sets AmountPaid and CanUpdateFields.
        /// </summary>
        public WahooTable<GLTrans> PaymentTransactions { get; } = new WahooTable<GLTrans>();

        /// <summary>
        /// Lines of every invoice in the loaded journal, tied to their invoice by SoeControlNbr.
        /// Save, the journal total and the pending-change check read this list; it is cleared on
        /// unload.
        /// </summary>
        public List<InvoicePostLineItem> AllLineItems { get; } = [];

        /// <summary>
        /// Lines removed from the grid that already had an AR or REV row. Their rows are deleted
        /// from the journal table only on the next save, and OnReloadRecordAsync puts the lines
        /// back instead.
        /// </summary>
        public List<InvoicePostLineItem> LineItemsToDelete { get; } = [];

        /// <summary>
        /// Set by OnCurrentItemChangedAsync to true only when the item can be changed and the
        /// invoice's payments sum to zero, and forced true for a new invoice in OnAddAsync.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(CanChangeLineItem))]
        private bool canUpdateFields;

        /// <summary>
        /// Holds payment amounts negated, so payment rows of -40 and -60 show as 100.
        /// </summary>
        [ObservableProperty]
        private decimal amountPaid;

        /// <summary>
        /// Sum of Amount over AllLineItems, set by UpdateInvoiceAndJournalTotal; InvoiceTotal below
        /// is the same sum over the current invoice's lines only. Null amounts count as nothing.
        /// </summary>
        [ObservableProperty]
        private decimal journalTotal;

        [ObservableProperty]
        private decimal invoiceTotal;

        /// <summary>
        /// The "INV" header rows of the loaded journal, used as the navigable records. OnAddAsync
        /// inserts new invoices at index 0, and unload sets this to null.
        /// </summary>
        [ObservableProperty]
        private SynchronizedObservableCollection<Post>? invoices;

        /// <summary>
        /// Replaced by a new collection on each current item change. Other methods append to it
        /// only when its first line has the invoice's control number, so a line is never shown
        /// under another invoice.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<InvoicePostLineItem>? lineItemsForInvoice;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(CanChangeLineItem))]
        private InvoicePostLineItem? selectedLineItem;

        /// <summary>
        /// The first entry is a blank code with an empty description, so the picker can show no tax
        /// selected; the rest are the "Sales Tax" bill codes.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<BillingCodes> salesTaxCodes = [];

        public bool CanChangeLineItem => CanUpdateFields && SelectedLineItem != null;

        [ObservableProperty]
        private AccountControlSettings accountControlSet;

        /// <summary>
        /// Handed to both account pickers in EditAccounts, so retired accounts are left out and
        /// only the account types in this string are offered.
        /// </summary>
        public FilterSettings FilteredSettings { get; } = new FilterSettings { ExcludeRetired = true, ValidAccountTypes = "RELAXF" };

        /// <summary>
        /// Set in OnLoadedAsync from the user's rights on the bill code maintenance menu.
        /// </summary>
        [ObservableProperty]
        private bool canOpenBillCodes;
        
        /// <summary>
        /// Next Flag5 value used to pair a new AR row with its REV row. After a load it is one
        /// above the highest Flag5 in the journal (1 when there is none), and unload resets it to
        /// 1.
        /// </summary>
        private int _lineItemControl;
        
        private readonly ILogger<InvoicePostViewModel>? _logger;

        public InvoicePostViewModel()
        {
            ShowDocManagementButton = false;
        }

        [RelayCommand]
        private async Task OpenBillCodeMaint()
        {
            // Without the bill code rights the window is never shown and nothing is refreshed.
            if (!CanOpenBillCodes)
            {
                WpfMessageBox.Show(WpfWindow, $"You do not have permission to open Bill Codes.{Environment.NewLine}Please contact your administrator.", "Permission Denied",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            ShowBusy("Viewing Bill Codes");
            // The dialog blocks until closed; the table is read again afterwards so codes edited
            // there are used here.
            GaltezaWindowService.CogShowDialog<BillCodesWindow>(WpfWindow);
            await BillCodesTable.RefreshTable();
            // The debit and credit account objects are not query columns, so they are resolved
            // again from their ids for each refreshed row, as in OnLoadedAsync.
            foreach (var code in BillCodesTable.Rows)
            {
                code.DebitAccount = _glAcctData?.GetGlAcctsFromId(code.DebitAccountId);
                code.CreditAccount = _glAcctData?.GetGlAcctsFromId(code.CreditAccountId);
            }

            // Rebuilt with the same blank first entry as in OnLoadedAsync, so the sales tax picker
            // still offers no tax.
            var codes = new ObservableCollection<BillingCodes>
            {
                new() { Description = string.Empty }
            };
            foreach (var code in BillCodesTable.Rows.Where(wh =>
                         string.Equals(wh.BillCodeType, "Sales Tax", StringComparison.OrdinalIgnoreCase)))
                codes.Add(code);

            SalesTaxCodes = codes;
            
            // Every line, including those queued for deletion, is pointed at the refreshed row
            // with its original bill code id; a line whose code no longer exists gets a null
            // BillCode.
            foreach (var lineItem in AllLineItems) 
                lineItem.BillCode = BillCodesTable.Rows.FirstOrDefault(fd => fd.BillingCodesId == lineItem.OrigBillCodeId);
            
            foreach (var lineItem in LineItemsToDelete) 
                lineItem.BillCode = BillCodesTable.Rows.FirstOrDefault(fd => fd.BillingCodesId == lineItem.OrigBillCodeId);
            
            HideBusy(false);
        }

        [RelayCommand]
        private void AddInvoiceLine()
        {
            // A new line needs a current invoice and editable fields; otherwise the command does
            // nothing.
            if (CurrentItem == null)
                return;

            if (!CanUpdateFields)
                return;

            // The line has no AR or REV row yet; SaveInvoiceLine creates both when the invoice is
            // saved.
            var lineItem = new InvoicePostLineItem
            {
                InvoiceNbr = CurrentItem.InvoiceNbr,
                SoeControlNbr = CurrentItem.SOEControlNbr,
                UserCanEdit = UserCanEdit,
                InvoiceHasPayments = false
            };

            // Added to both lists so totals and the grid see it, then selected and scrolled into
            // view.
            AllLineItems.Add(lineItem);
            LineItemsForInvoice?.Add(lineItem);
            SelectedLineItem = lineItem;
            ((InvoicePostWindow)WpfWindow).InvoiceLinesGrid.ExpandAndScrollToRecord(lineItem);
        }

        [RelayCommand]
        private async Task DeleteInvoiceLineAsync(InvoicePostLineItem? invoiceLineToDelete)
        {
            // Nothing happens without a line, a journal, or the user's confirmation.
            if (invoiceLineToDelete == null || PostingJournal == null ||
                !await GaltezaBaseViewModel.ShowDeleteConfirmationAsync(WpfWindow, "Are you sure you want to delete the selected line item?", "WelraBex", MenuId.InvoicePost))
                return;

            // Any payment with the line's control number blocks the delete, even if the payment
            // rows sum to zero.
            if (PaymentTransactions.Rows.Any(an => an.SOEControlNbr == invoiceLineToDelete.SoeControlNbr))
            {
                WpfMessageBox.Show(WpfWindow, "A payment exists for the selected invoice and cannot be edited.", "Invoice Has Payment",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            try
            {
                // A line that already has rows is queued so its rows are deleted on save; the
                // invoice is flagged as modified and updated so it counts as changed. A line with
                // no rows is simply dropped.
                if (invoiceLineToDelete.ArTransaction != null || invoiceLineToDelete.RevTransaction != null)
                {
                    LineItemsToDelete.Add(invoiceLineToDelete);
                    if (CurrentItem is { } item)
                        item.WahooModified |= WahooRecordStatus.Modified | WahooRecordStatus.Updated;
                }

                LineItemsForInvoice?.Remove(invoiceLineToDelete);
                AllLineItems.Remove(invoiceLineToDelete);
                SelectedLineItem = null;
                // Totals are recalculated because the line leaves both lists.
                UpdateInvoiceAndJournalTotal();
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "There was an issue deleting the selected invoice line.");
                WpfMessageBox.Show(WpfWindow, "There was an issue deleting the selected invoice line.", "Unable to Delete",
                    MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);
            }
        }

        /// <summary>
        /// Edits the debit and credit accounts of the selected invoice line in the accounts
        /// window (shared with cash receipting, whose OK button validates the pair through
        /// ValidateAccountsById); the line takes the accounts only when the window is confirmed.
        /// </summary>
        [RelayCommand]
        public void EditAccounts()
        {
            if (SelectedLineItem == null || _glAcctData == null)
                return;

            try
            {
                // The window is resolved from the service container; if it cannot be resolved
                // nothing is shown.
                if (App.GetIoC().GetService(typeof(CashReceiptingAccountsWindow)) is CashReceiptingAccountsWindow window)
                {
                    window.DataContext = this;
                    // The pickers get placeholder accounts holding only the id, or -1 when the
                    // line has no account yet.
                    window.DebitAcctControl.DataRecord = new GLAccts { AutoIncrementID = SelectedLineItem.DrAcct?.AutoIncrementID ?? -1 };
                    window.CreditAcctControl.DataRecord = new GLAccts { AutoIncrementID = SelectedLineItem.CrAcct?.AutoIncrementID ?? -1 };
                    window.DebitAcctControl.Settings = _glAcctData.AccountCtrlSettings;
                    window.CreditAcctControl.Settings = _glAcctData.AccountCtrlSettings;
                    window.DebitAcctControl.Filters = FilteredSettings;
                    window.CreditAcctControl.Filters = FilteredSettings;
                    window.ShowMainWindowButton = Visibility.Collapsed;
                    window.Owner = WpfWindow;
                    window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    window.SaveWindowPosition = false;
                    window.ShowMinimizeButton = false;
                    // The chosen ids are resolved back to full accounts only when the window
                    // returns true; cancelling leaves the line unchanged.
                    if (window.ShowDialog() == true)
                    {
                        SelectedLineItem.DrAcct = _glAcctData.GetGlAcctsFromId((window.DebitAcctControl.DataRecord as GLAccts)?.AutoIncrementID);
                        SelectedLineItem.CrAcct = _glAcctData.GetGlAcctsFromId((window.CreditAcctControl.DataRecord as GLAccts)?.AutoIncrementID);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "There was an issue loading the accounts window.");
                WpfMessageBox.Show(WpfWindow, "There was an issue loading the accounts window.", "Load Error",
                    MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);
            }
        }

        /// <summary>
        /// Runs the checks in order and stops at the first failure, showing a warning and returning
        /// false: credit id 0, no credit account, wrong credit level, then, unless the debit id is
        /// -999, no debit account, wrong debit level, differing funds and the same account on both
        /// sides. A debit id of -999 skips every debit check. A null _glAcctData makes every lookup
        /// null, so the credit check fails.
        /// </summary>
        public bool ValidateAccountsById(int? debitAccountId, int? creditAccountId, bool isSaveLineValidation = false)
        {
            // Both accounts must have exactly this many levels; with 3 levels used, an account at
            // level 2 is rejected as partial.
            var levelsUsed = AppSettings.SysNumberOfAccountLevelsUsed;
            // The suffixes are added to the messages only for save-time validation of lines;
            // otherwise they are empty.
            var lineItemSaveMessage = isSaveLineValidation ? " for one or more receipt lines" : string.Empty;
            var lineItemSaveMessage2 = isSaveLineValidation ? " for each receipt line" : string.Empty;

            // A credit id of 0 is rejected before any lookup.
            if (creditAccountId == 0)
            {
                WpfMessageBox.Show(WpfWindow, $"Invalid Credit Account.", "Cannot save",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            // A null id skips the lookup, so it fails the same way as an id that finds no account.
            var creditAccount = creditAccountId == null ? null : _glAcctData?.GetGlAcctsFromId(creditAccountId);
            if (creditAccount == null)
            {
                WpfMessageBox.Show($"No valid credit account was selected{lineItemSaveMessage}.", "Invalid credit account", MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return false;
            }

            if (creditAccount.AcctLevel != levelsUsed)
            {
                WpfMessageBox.Show(WpfWindow, $"The credit account{lineItemSaveMessage2} must have {levelsUsed} levels.",
                    "Partial credit account", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            if (debitAccountId != -999)
            {
                var debitAccount = debitAccountId == null ? null : _glAcctData?.GetGlAcctsFromId(debitAccountId);

                if (debitAccount == null)
                {
                    WpfMessageBox.Show($"No valid debit account was selected{lineItemSaveMessage}.", "Invalid debit account", MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                    return false;
                }

                if (debitAccount.AcctLevel != levelsUsed)
                {
                    WpfMessageBox.Show(WpfWindow, $"The debit account{lineItemSaveMessage2} must have {levelsUsed} levels.",
                        "Partial debit account", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }

                // Verify debit and credit funds match.
                if (debitAccount.Acct1 != creditAccount.Acct1)
                {
                    WpfMessageBox.Show($"The debit and credit accounts{lineItemSaveMessage2} must have the same fund number.", "Funds do not match",
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }

                // The same-account prompt appears only outside save-time validation; answering Yes
                // lets the pair pass.
                if (!isSaveLineValidation)
                {
                    // Verify they did not enter the same account number twice.
                    if (debitAccountId == creditAccountId && WpfMessageBox.Show(WpfWindow,
                            $"You have specified the same account number for both the credit and debit accounts.{Environment.NewLine}Do you wish to proceed?",
                            "Same debit and credit account number", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                        return false;
                }
            }

            return true;
        }

        [RelayCommand]
        public void KeyboardShortcut(string command)
        {
            // Upper-casing makes matching case-insensitive, so "alt+s" saves. A string with no
            // matching case does nothing. "CTRL+N" adds a line to the current invoice, while
            // "ALT+N" adds a new invoice.
            switch (command.ToUpper())
            {
                case "ALT+I":
                    CommitCommand.Execute(null);
                    break;
                case "ALT+S":
                    SaveChangesCommand.Execute(null);
                    break;
                case "ALT+N":
                    AddCommand.Execute(null);
                    break;
                case "ALT+C":
                    CancelAddCommand.Execute(null);
                    break;
                case "ALT+D":
                    DeleteCommand.Execute(null);
                    break;
                case "ALT+U":
                    UnloadJournalCommand.Execute(null);
                    break;
                case "ALT+P":
                    PrintReportCommand.Execute(null);
                    break;
                case "ALT+T":
                    DeleteAllCommand.Execute(null);
                    break;
                case "ALT+O":
                    DocManagementCommand.Execute(null);
                    break;
                case "ALT+HOME":
                    FirstCommand.Execute(null);
                    break;
                case "ALT+LEFT":
                    PreviousCommand.Execute(null);
                    break;
                case "ALT+RIGHT":
                    NextCommand.Execute(null);
                    break;
                case "ALT+END":
                    LastCommand.Execute(null);
                    break;
                case "CTRL+N":
                    AddInvoiceLineCommand.Execute(null);
                    break;
            }
        }

        /// <summary>
        /// Writes a line's values into its AR and REV rows, creating either row when it is missing.
        /// Each field is compared with the AR row and copied into both rows only when it differs,
        /// so unchanged fields are not assigned. The debit account goes only to the AR row and the
        /// credit account only to the REV row, and the REV amount is negated, so each pair nets to
        /// zero.
        /// </summary>
        private void SaveInvoiceLine(InvoicePostLineItem invoiceLineToSave, Post invoice, bool isCalcedSalesTax = false)
        {
            var reversalSign = -1;
            
            // If the line, journal, invoice or account data is missing, nothing is written.
            if (invoiceLineToSave == null || PostingJournal == null || invoice == null || _glAcctData == null)
                return;

            // A new AR row takes the invoice's header values and the next journal line number;
            // with a highest JrnlLine of 7 it gets 8.
            if (invoiceLineToSave.ArTransaction == null)
            {
                var newRow = PostingJournal.PostJournalTable.NewRow(true);
                newRow.SOE = "ARI";
                newRow.SOEType = "AR";
                newRow.JrnlNbr = PostingJournal.JournalNbr;
                newRow.JrnlLine = PostingJournal.PostJournalTable.Rows.Max(m => m.JrnlLine) + 1;
                newRow.SOEControlNbr = invoice.SOEControlNbr;
                newRow.InvoiceNbr = invoice.InvoiceNbr;
                newRow.InvoiceDate = invoice.InvoiceDate;
                newRow.EffDate = invoice.EffDate;
                newRow.PostDate = DateTime.Now;
                newRow.PostBy = StaticData.GaltezaUserName;
                newRow.NetDate = invoice.NetDate;
                newRow.CustomerCode = invoice.CustomerCode;
                // The AR row takes the current counter value and the counter moves on; the REV row
                // copies this value, which is how OnLoadJournalAsync pairs the two rows again.
                newRow.Flag5 = _lineItemControl;
                invoiceLineToSave.ArTransaction = newRow;
                ++_lineItemControl;
            }

            // The REV row is built like the AR row but with SOEType "REV" and the AR row's Flag5,
            // so both rows of the line share one pairing value.
            if (invoiceLineToSave.RevTransaction == null)
            {
                var newRow = PostingJournal.PostJournalTable.NewRow(true);
                newRow.SOE = "ARI";
                newRow.SOEType = "REV";
                newRow.JrnlNbr = PostingJournal.JournalNbr;
                newRow.JrnlLine = PostingJournal.PostJournalTable.Rows.Max(m => m.JrnlLine) + 1;
                newRow.SOEControlNbr = invoice.SOEControlNbr;
                newRow.InvoiceNbr = invoice.InvoiceNbr;
                newRow.InvoiceDate = invoice.InvoiceDate;
                newRow.EffDate = invoice.EffDate;
                newRow.PostDate = DateTime.Now;
                newRow.PostBy = StaticData.GaltezaUserName;
                newRow.NetDate = invoice.NetDate;
                newRow.CustomerCode = invoice.CustomerCode;
                newRow.Flag5 = invoiceLineToSave.ArTransaction.Flag5;
                invoiceLineToSave.RevTransaction = newRow;
            }
            // The bill code row is found by the id of the line's code; it is null when the line
            // has no code or the id is not in the table.
            var billCode = BillCodesTable.Rows.FirstOrDefault(fd => fd.BillingCodesId == invoiceLineToSave.BillCode?.BillingCodesId);
            
            // The header fields on both rows follow the invoice. These string checks ignore case,
            // so a change of case alone is not copied.
            if (!string.Equals(invoice.PONbr, invoiceLineToSave.ArTransaction.PONbr, StringComparison.OrdinalIgnoreCase))
            {
                invoiceLineToSave.ArTransaction.PONbr = invoice.PONbr;
                // Both rows exist at this point because they are created above when missing.
                invoiceLineToSave.RevTransaction!.PONbr = invoice.PONbr;
            }

            if (!string.Equals(invoice.CustomerCode, invoiceLineToSave.ArTransaction.CustomerCode, StringComparison.OrdinalIgnoreCase))
            {
                invoiceLineToSave.ArTransaction.CustomerCode = invoice.CustomerCode;
                invoiceLineToSave.RevTransaction.CustomerCode = invoice.CustomerCode;
            }

            if (invoice.NetDate != invoiceLineToSave.ArTransaction.NetDate)
            {
                invoiceLineToSave.ArTransaction.NetDate = invoice.NetDate;
                invoiceLineToSave.RevTransaction.NetDate = invoice.NetDate;
            }

            if (invoice.InvoiceDate != invoiceLineToSave.ArTransaction.InvoiceDate)
            {
                invoiceLineToSave.ArTransaction.InvoiceDate = invoice.InvoiceDate;
                invoiceLineToSave.RevTransaction.InvoiceDate = invoice.InvoiceDate;
            }

            if (invoice.EffDate != invoiceLineToSave.ArTransaction.EffDate)
            {
                invoiceLineToSave.ArTransaction.EffDate = invoice.EffDate;
                invoiceLineToSave.RevTransaction.EffDate = invoice.EffDate;
            }

            // When the debit account differs from the AR row's AcctId, all eight segments and the
            // id are copied. A null DrAcct gives an empty Acct1 and null for the other segments
            // and the id.
            if (invoiceLineToSave.DrAcct?.AutoIncrementID != invoiceLineToSave.ArTransaction.AcctId)
            {
                invoiceLineToSave.ArTransaction.Acct1 = invoiceLineToSave.DrAcct?.Acct1 ?? string.Empty;
                invoiceLineToSave.ArTransaction.Acct2 = invoiceLineToSave.DrAcct?.Acct2;
                invoiceLineToSave.ArTransaction.Acct3 = invoiceLineToSave.DrAcct?.Acct3;
                invoiceLineToSave.ArTransaction.Acct4 = invoiceLineToSave.DrAcct?.Acct4;
                invoiceLineToSave.ArTransaction.Acct5 = invoiceLineToSave.DrAcct?.Acct5;
                invoiceLineToSave.ArTransaction.Acct6 = invoiceLineToSave.DrAcct?.Acct6;
                invoiceLineToSave.ArTransaction.Acct7 = invoiceLineToSave.DrAcct?.Acct7;
                invoiceLineToSave.ArTransaction.Acct8 = invoiceLineToSave.DrAcct?.Acct8;
                invoiceLineToSave.ArTransaction.AcctId = invoiceLineToSave.DrAcct?.AutoIncrementID;
            }

            // The same copy for the credit account, which is written only to the REV row.
            if (invoiceLineToSave.CrAcct?.AutoIncrementID != invoiceLineToSave.RevTransaction.AcctId)
            {
                invoiceLineToSave.RevTransaction.Acct1 = invoiceLineToSave.CrAcct?.Acct1 ?? string.Empty;
                invoiceLineToSave.RevTransaction.Acct2 = invoiceLineToSave.CrAcct?.Acct2;
                invoiceLineToSave.RevTransaction.Acct3 = invoiceLineToSave.CrAcct?.Acct3;
                invoiceLineToSave.RevTransaction.Acct4 = invoiceLineToSave.CrAcct?.Acct4;
                invoiceLineToSave.RevTransaction.Acct5 = invoiceLineToSave.CrAcct?.Acct5;
                invoiceLineToSave.RevTransaction.Acct6 = invoiceLineToSave.CrAcct?.Acct6;
                invoiceLineToSave.RevTransaction.Acct7 = invoiceLineToSave.CrAcct?.Acct7;
                invoiceLineToSave.RevTransaction.Acct8 = invoiceLineToSave.CrAcct?.Acct8;
                invoiceLineToSave.RevTransaction.AcctId = invoiceLineToSave.CrAcct?.AutoIncrementID;
            }

            // Quantity and price are copied with the same sign to both rows; only the amount is
            // reversed.
            if (invoiceLineToSave.Quantity != invoiceLineToSave.ArTransaction.Qty)
            {
                invoiceLineToSave.ArTransaction.Qty = invoiceLineToSave.Quantity;
                invoiceLineToSave.RevTransaction.Qty = invoiceLineToSave.Quantity;
            }

            if (invoiceLineToSave.PriceEach != invoiceLineToSave.ArTransaction.Rate)
            {
                invoiceLineToSave.ArTransaction.Rate = invoiceLineToSave.PriceEach;
                invoiceLineToSave.RevTransaction.Rate = invoiceLineToSave.PriceEach;
            }

            // The REV amount is the line amount times -1, so a line of 50.00 writes 50.00 to AR
            // and -50.00 to REV.
            if (invoiceLineToSave.Amount != invoiceLineToSave.ArTransaction.Amount)
            {
                invoiceLineToSave.ArTransaction.Amount = invoiceLineToSave.Amount;
                invoiceLineToSave.RevTransaction.Amount = invoiceLineToSave.Amount * reversalSign;
            }

            // A null line description falls back to the bill code's description on both rows.
            if (!string.Equals(invoiceLineToSave.Description, invoiceLineToSave.ArTransaction.Description, StringComparison.OrdinalIgnoreCase))
            {
                invoiceLineToSave.ArTransaction.Description = invoiceLineToSave.Description ?? billCode?.Description;
                invoiceLineToSave.RevTransaction.Description = invoiceLineToSave.Description ?? billCode?.Description;
            }

            // The bill code text is stored in JobTypeCode, which load and reload match against
            // BillCodesTable to find the line's code again.
            if (!string.Equals(billCode?.BillCode, invoiceLineToSave.ArTransaction.JobTypeCode, StringComparison.OrdinalIgnoreCase))
            {
                invoiceLineToSave.ArTransaction.JobTypeCode = billCode?.BillCode;
                invoiceLineToSave.RevTransaction.JobTypeCode = billCode?.BillCode;
            }
        }

        /// <summary>
        /// The invoice's Flag6 holds the id of the chosen state sales tax bill code. The line with
        /// that code is found, or created with the code's accounts and added to AllLineItems, to
        /// the caller's list and to the grid when the grid shows this invoice. Its amount is the
        /// taxable total times the code's PriceEach as a percent, rounded to cents, and the line is
        /// then written to its rows.
        /// </summary>
        private void UpdateStateTaxLineItem(List<InvoicePostLineItem> invoiceLineItems, Post invoice)
        {
            // Dividing by 100 turns a percent price such as 8.25 into the rate 0.0825.
            var valueIfCalcedSalesTax = 100;
            
            // Get the lines items that are attached to the sales state code selected.
            var stateTaxLine = invoiceLineItems.FirstOrDefault(fd => fd.BillCode?.BillingCodesId == invoice.Flag6);
            // Without an existing tax line a new one is built; if Flag6 matches no bill code, the
            // line has no code, description or accounts.
            if (stateTaxLine == null)
            {
                var stateCode = BillCodesTable.Rows.FirstOrDefault(fd => invoice.Flag6 == fd.BillingCodesId);
                stateTaxLine = new InvoicePostLineItem
                {
                    InvoiceNbr = invoice.InvoiceNbr,
                    SoeControlNbr = invoice.SOEControlNbr,
                    BillCode = stateCode,
                    Description = stateCode?.Description,
                    DrAcct = _glAcctData?.GetGlAcctsFromId(stateCode?.DebitAccountId),
                    CrAcct = _glAcctData?.GetGlAcctsFromId(stateCode?.CreditAccountId),
                    UserCanEdit = UserCanEdit!,
                    InvoiceHasPayments = PaymentTransactions.Rows.Any(wh => wh.SOEControlNbr == invoice.SOEControlNbr)
                };
                // The new line also goes into the caller's list, so later steps of the save see
                // it.
                AllLineItems.Add(stateTaxLine);
                invoiceLineItems.Add(stateTaxLine);
                // The grid list is extended only when it already shows lines of this invoice.
                if (LineItemsForInvoice?.FirstOrDefault()?.SoeControlNbr == invoice.SOEControlNbr)
                    LineItemsForInvoice?.Add(stateTaxLine);
            }

            // Calculate the sum from all the line items that are marked as Taxable from the selected customer. 
            var taxableTotal = invoiceLineItems.Where(wh => wh.BillCode?.Taxable == true && !string.Equals(wh.BillCode.BillCodeType, "Sales Tax", StringComparison.OrdinalIgnoreCase)).Sum(s => s.Amount);

            // Get percent using the percent value (ex. 8.25)
            var calcedPercent = stateTaxLine.BillCode?.PriceEach / valueIfCalcedSalesTax;

            // Multiple the taxableTotal by the percent for sales tax amount.
            stateTaxLine.Amount = Math.Round((taxableTotal ?? 0) * (calcedPercent ?? 0), 2, MidpointRounding.AwayFromZero);
            // The tax line carries only an amount. For example, a taxable total of 123.45 at 8.25
            // gives 10.184625, rounded to 10.18; with no code the rate is null and the amount 0.
            // The cleared quantity and price are then written to both rows as nulls.
            stateTaxLine.Quantity = null;
            stateTaxLine.PriceEach = null;
            // Written like any other line, so its REV row gets the negated tax amount.
            SaveInvoiceLine(stateTaxLine, invoice, true);
        }

        /// <summary>
        /// Sets the due date to the given number of days after the invoice date, or to one calendar
        /// month after it when no days are given. AddMonths keeps the day of month, or moves it to
        /// the last day when the next month is shorter. Nothing happens when there is no current
        /// invoice date.
        /// </summary>
        public void UpdateInvoiceDueDate(int? daysAfterInvoiceDate)
        {
            if (CurrentItem?.InvoiceDate == null)
                return;

            CurrentItem.NetDate = daysAfterInvoiceDate == null
                ? CurrentItem.InvoiceDate.Value.AddMonths(1)
                : CurrentItem.InvoiceDate.Value.AddDays(daysAfterInvoiceDate.Value);
        }

        /// <summary>
        /// Both totals skip null amounts; InvoiceTotal is 0 when no lines are shown.
        /// </summary>
        public void UpdateInvoiceAndJournalTotal()
        {
            InvoiceTotal = LineItemsForInvoice?.Sum(s => s.Amount) ?? 0;
            JournalTotal = AllLineItems.Sum(s => s.Amount) ?? 0;
        }

        /// <summary>
        /// Checks the journal number, sequence rules, duplication target and permissions before
        /// calling the base load. A duplicated journal is then renumbered and saved. The header
        /// rows become Invoices, payments for those invoices are read, and a line item is rebuilt
        /// from each AR row and its REV row.
        /// </summary>
        public override async Task<bool> OnLoadJournalAsync(bool isDuplicate, bool isPending, string soeToLoad)
        {
            try
            {
                // An empty journal number or SOE fails without a message.
                if (string.IsNullOrEmpty(SelectedJournalNumber) || string.IsNullOrEmpty(soeToLoad))
                    return false;

                // Only "Next Journal" or a number made of digits is accepted; "12A" is rejected.
                if (!string.Equals(SelectedJournalNumber, "Next Journal", StringComparison.OrdinalIgnoreCase) &&
                    SelectedJournalNumber.Any(c => !char.IsDigit(c)))
                {
                    WpfMessageBox.Show(WpfWindow, "The journal number given is not valid. Enter a valid journal number and try again.",
                        "Journal Number Invalid", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }

                // When journals must be sequential, the next number is one above the highest
                // JrnlNbr for the SOE. With a highest of 41, 42 is accepted, 43 is rejected, and
                // 40 is accepted only if it is in JournalNumberTable.
                if (!AppSettings.SysAllowNonSequentialJournals)
                {
                    var nextControlNbr =
                        await WahooConnection.ExecuteScalerAsync<int>($"SELECT MAX(JrnlNbr) + 1 FROM GLTrans WHERE SOE='{soeToLoad}'");
                    var journalNbr = SafeConverters.SafeConvertStringToInt(SelectedJournalNumber);
                    if (!string.Equals(SelectedJournalNumber, "Next Journal", StringComparison.OrdinalIgnoreCase) && journalNbr != nextControlNbr &&
                        (journalNbr > nextControlNbr ||
                         (journalNbr < nextControlNbr && JournalNumberTable.Rows.All(al => !string.Equals(al.DisplayJournalNbr, SelectedJournalNumber, StringComparison.OrdinalIgnoreCase)))))
                    {
                        WpfMessageBox.Show(WpfWindow,
                            "You have entered a new journal number that is not next sequentially. Enter a valid journal number and try again.",
                            "Journal Number Invalid", MessageBoxButton.OK, MessageBoxImage.Error);
                        return false;
                    }
                }

                // Duplication needs a source journal, a target number with no GLTrans rows, and an
                // effective date that passes the fiscal date check.
                if (isDuplicate)
                {
                    if (string.IsNullOrEmpty(SelectedSourceJournal))
                    {
                        WpfMessageBox.Show(WpfWindow,
                            "No journal number selected to duplicate. Enter a valid journal number and try again.",
                            "No Source Journal Number", MessageBoxButton.OK, MessageBoxImage.Error);
                        return false;
                    }

                    if (!string.Equals(SelectedJournalNumber, "Next Journal", StringComparison.OrdinalIgnoreCase))
                    {
                        // Any GLTrans row with this SOE and journal number means the target number
                        // is already used.
                        var activeJournalCheck = await WahooConnection.ExecuteScalerAsync<int?>(
                            $"SELECT TOP 1 TransactionId FROM {nameof(GLTrans)} WHERE SOE='{SelectedSoe}' AND JrnlNbr={SelectedJournalNumber}");

                        if (activeJournalCheck != null)
                        {
                            WpfMessageBox.Show(WpfWindow,
                                "The duplicate journal number already exists. Enter a valid journal number that is not in use and try again.",
                                "Duplicate Journal Number In Use", MessageBoxButton.OK, MessageBoxImage.Error);
                            return false;
                        }
                    }

                    // All three failing date results show the same fiscal start message; other
                    // results let the load continue.
                    if (EffDate is { } effDate)
                    {
                        switch (StaticCode.ValidateEffDate(effDate))
                        {
                            case StaticCode.DateCheckResult.BeforeFiscalYear:
                            case StaticCode.DateCheckResult.BeforeLastReconciliation:
                            case StaticCode.DateCheckResult.Error:
                                WpfMessageBox.Show(WpfWindow,
                                    "The given effective date is set before the current fiscal start date. New journals must be dated after the fiscal start date.",
                                    "Before Fiscal Start Date", MessageBoxButton.OK, MessageBoxImage.Error);
                                HideBusy(false);
                                return false;
                        }
                    }
                }

                // A user without edit rights can only open journals that already appear in
                // JournalNumberTable, never "Next Journal".
                if (!UserCanEdit)
                {
                    if (string.Equals(SelectedJournalNumber, "Next Journal", StringComparison.OrdinalIgnoreCase) ||
                        JournalNumberTable.Rows.All(al => !string.Equals(al.DisplayJournalNbr, SelectedJournalNumber, StringComparison.OrdinalIgnoreCase)))
                    {
                        WpfMessageBox.Show(WpfWindow,
                            "You do not have permission to create a new journal. You may only view existing journals.",
                            "Missing Permissions", MessageBoxButton.OK, MessageBoxImage.Error);
                        return false;
                    }
                }
                
                if (!await base.OnLoadJournalAsync(isDuplicate, isPending, soeToLoad))
                    return false;

                // Rows are grouped by control number, so the header and lines of one source
                // invoice all get the same new control number. The invoice number becomes the
                // control number text. Dates restart from EffDate or today, and the due date adds
                // the customer's DaysBeforeDue or one month.
                if (isDuplicate)
                {
                    var lines = from a in PostingJournal?.PostJournalTable.Rows
                        group a by a.SOEControlNbr;

                    if (lines != null)
                    {
                        foreach (var line in lines)
                        {
                            var soeControlNbr =
                                await CogMsdbHelpers.GetNextSoeControlUpdateLocked(WahooConnection, soeToLoad);

                            foreach (var trans in line)
                            {
                                var customer =
                                    CustomersTable.Rows.FirstOrDefault(fd => string.Equals(fd.CustomerCode,
                                        trans.CustomerCode));

                                trans.InvoiceNbr = soeControlNbr.ToString();
                                trans.SOEControlNbr = soeControlNbr;
                                trans.EffDate = EffDate ?? DateTime.Today;
                                trans.InvoiceDate = trans.EffDate;
                                trans.NetDate = customer?.DaysBeforeDue != null
                                    ? trans.EffDate.AddDays(customer.DaysBeforeDue.Value)
                                    : trans.EffDate.AddMonths(1);
                            }
                        }

                        // The save runs with isLoad true, so invoice validation, change stamping
                        // and the success message are skipped.
                        await OnSaveChangesAsync(null, false, false, true);
                    }
                }

                // The counter starts one above the highest Flag5; with a highest of 12 it starts
                // at 13. With no journal, no rows or only null Flag5 values, Max yields null, so
                // the counter is 1.
                _lineItemControl = PostingJournal?.PostJournalTable.Rows.Max(m => m.Flag5) + 1 ?? 1;
                
                Invoices = PostingJournal?.PostJournalTable.Rows.Where(wh => string.Equals(wh.SOEType, "INV", StringComparison.OrdinalIgnoreCase)).ToWahooObservableCollection();
                var invoiceControlNbrs = Invoices?.Select(sel => sel.SOEControlNbr).ToList();
                // Payments are read only when there are invoices; their control numbers form the
                // IN list, for example 101,102.
                if (invoiceControlNbrs is { Count: > 0})
                {
                    await PaymentTransactions.PrepareWahooQueryAndReadResults(
                        $"SELECT * FROM {nameof(GLTrans)} WHERE SOE='ARP' AND SOEType='AR' AND SOEControlNbr IN ({string.Join(',', invoiceControlNbrs)})");
                }
                CurrentItem = Invoices?.FirstOrDefault();

                // Each AR row becomes one line. REV rows are the candidates for its credit side,
                // and a matched REV row is removed from the candidates so two identical lines
                // cannot share one.
                var arRecords = PostingJournal?.PostJournalTable.Rows.Where(wh => string.Equals(wh.SOEType, "AR", StringComparison.OrdinalIgnoreCase)).ToList();
                var revRecords = PostingJournal?.PostJournalTable.Rows.Where(wh => string.Equals(wh.SOEType, "REV", StringComparison.OrdinalIgnoreCase)).ToList();
                if (arRecords != null && revRecords != null)
                {
                    foreach (var arRec in arRecords)
                    {
                        // The bill code is matched by the AR row's JobTypeCode text, and the debit
                        // account by its AcctId.
                        var lineItem = new InvoicePostLineItem
                        {
                            InvoiceNbr = arRec.InvoiceNbr,
                            SoeControlNbr = arRec.SOEControlNbr,
                            BillCode =
                                BillCodesTable.Rows.FirstOrDefault(
                                    fd => string.Equals(fd.BillCode, arRec.JobTypeCode, StringComparison.OrdinalIgnoreCase)),
                            DrAcct = _glAcctData?.GetGlAcctsFromId(arRec.AcctId),
                            Description = arRec.Description,
                            Quantity = arRec.Qty,
                            PriceEach = arRec.Rate,
                            Amount = arRec.Amount,
                            ArTransaction = arRec,
                            UserCanEdit = UserCanEdit,
                            
                            InvoiceHasPayments = PaymentTransactions.Rows.Any(wh => wh.SOEControlNbr == arRec.SOEControlNbr)
                        };

                        // With a Flag5, the REV row must have the same control number and Flag5.
                        // Without one, the first REV row matching invoice number, code, rate,
                        // quantity, both dates and description is taken.
                        var revRec = arRec.Flag5 != null ? revRecords.FirstOrDefault(fd => fd.SOEControlNbr == arRec.SOEControlNbr && fd.Flag5 == arRec.Flag5) : revRecords.FirstOrDefault(fd => fd.SOEControlNbr == arRec.SOEControlNbr && string.Equals(fd.InvoiceNbr, arRec.InvoiceNbr, StringComparison.OrdinalIgnoreCase) && string.Equals(fd.JobTypeCode, arRec.JobTypeCode, StringComparison.OrdinalIgnoreCase) && fd.Rate == arRec.Rate && fd.Qty == arRec.Qty && fd.InvoiceDate == arRec.InvoiceDate && fd.EffDate == arRec.EffDate && string.Equals(fd.Description, arRec.Description, StringComparison.OrdinalIgnoreCase));
                        
                        // Rows loaded without a pairing value get the next Flag5 here, on both AR
                        // and REV. They are then marked as modified so the stamped value is
                        // written on the next save.
                        if (arRec.Flag5 == null)
                        {
                            arRec.Flag5 = _lineItemControl;
                            if (revRec != null)
                                revRec.Flag5 = _lineItemControl;
                            ++_lineItemControl;

                            arRec.WahooModified |= WahooRecordStatus.Modified;
                            if (revRec != null)
                                revRec.WahooModified |= WahooRecordStatus.Modified;
                        }

                        // A line without a REV row keeps a null credit account, so save refuses
                        // the invoice until a credit account is set; SaveInvoiceLine then creates
                        // the missing REV row.
                        if (revRec != null)
                        {
                            lineItem.RevTransaction = revRec;
                            lineItem.CrAcct = _glAcctData?.GetGlAcctsFromId(revRec.AcctId);
                            revRecords.Remove(revRec);
                        }

                        AllLineItems.Add(lineItem);
                    }
                }
                
                UpdateInvoiceAndJournalTotal();

                // Marks the journal as loaded once every line has been built and the totals set.
                IsJournalLoaded = true;
                return true;
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "There was an issue loading the selected journal.");
                WpfMessageBox.Show(WpfWindow, "There was an issue loading the selected journal. Please try again.", "Journal Load Error",
                    MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);
                // The error path calls HideBusy(true), while the other paths in this class use
                // false.
                HideBusy(true);
                return false;
            }
        }

        /// <summary>
        /// Rebuilds the invoice's visible lines, decides whether its fields can be edited,
        /// recalculates totals and AmountPaid, then lets the base class finish the change.
        /// </summary>
        public override async Task OnCurrentItemChangedAsync(Post? oldValue, Post? newValue)
        {
            LineItemsForInvoice = AllLineItems.Where(wh => wh.SoeControlNbr == newValue?.SOEControlNbr).ToObservableCollection();
            var paymentRecord = PaymentTransactions.Rows.Where(wh => wh.SOEControlNbr == newValue?.SOEControlNbr);
            // Editing needs the item to be changeable and the payments to sum to exactly zero, so
            // a payment of -50 with a reversal of 50 still allows edits.
            CanUpdateFields = CanChangeItem && paymentRecord.Sum(s => s.Amount) == 0;
            UpdateInvoiceAndJournalTotal();
            // Payment rows carry negative amounts, so the sum is negated; null amounts count as 0.
            AmountPaid = PaymentTransactions.Rows.Where(wh => wh.SOEControlNbr == newValue?.SOEControlNbr)
                .Sum(s => s.Amount ?? 0) * -1;
            await base.OnCurrentItemChangedAsync(oldValue, newValue);
        }

        /// <summary>
        /// Adds a new invoice header with the next control number as its number, the first
        /// customer, the journal's effective date or today, and a due date one month after the
        /// invoice date.
        /// </summary>
        public override async Task OnAddAsync()
        {
            // A locked journal the user may not access is reloaded instead of extended.
            if (PostingJournal?.IsLocked == true && !await PostingJournal.CanAccessLockedJournal(LoadedJournalSoe))
            {
                IsJournalLoaded = false;
                await ReloadJournalCommand.ExecuteAsync(null);
                HideBusy(false);
                return;
            }

            // There must be a loaded journal with a number.
            if (PostingJournal?.JournalNbr == null)
                return;

            await base.OnAddAsync();

            // The count is checked after the base add runs, and a journal without rows gets no
            // invoice.
            if (PostingJournal.PostJournalTable.Rows.Count <= 0)
            {
                WpfMessageBox.Show(WpfWindow, "You may not add an invoice to an empty journal.", "Empty Journal", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // The control number comes from the database, and its text is also used as the invoice
            // number.
            var soeControlNbr = await CogMsdbHelpers.GetNextSoeControlUpdateLocked(WahooConnection, SelectedSoe);
            var newInvoice = CogBeaconTableService.AddNewRecordInTable<Post>(PostingJournal.PostJournalTable, 0, SelectedSoe, "INV");
            newInvoice.InvoiceNbr = soeControlNbr.ToString();
            newInvoice.SOEControlNbr = soeControlNbr;
            newInvoice.CustomerCode = CustomersTable.Rows.FirstOrDefault()?.CustomerCode;
            newInvoice.EffDate = EffDate ?? DateTime.Today;
            newInvoice.InvoiceDate = newInvoice.EffDate;
            newInvoice.NetDate = newInvoice.InvoiceDate.Value.AddMonths(1);

            CanUpdateFields = true; //Mark as true so the customer field is clickable on new records.
            Invoices?.Insert(0, newInvoice);
            CurrentItem = newInvoice;
        }

        /// <summary>
        /// Undoes the rows of the lines currently shown, which belong to the invoice being
        /// cancelled, removes those lines from AllLineItems, and removes the invoice from Invoices.
        /// It returns false when no journal or line list exists.
        /// </summary>
        public override async Task<bool> DoCancelAddAsync(Post? item)
        {
            try
            {
                if (PostingJournal == null || LineItemsForInvoice == null)
                    return false;

                await base.DoCancelAddAsync(item);
                foreach (var line in LineItemsForInvoice)
                {
                    if (line.ArTransaction != null)
                        this.UndoTableChanges(PostingJournal.PostJournalTable, line.ArTransaction, true);
                    if (line.RevTransaction != null)
                        this.UndoTableChanges(PostingJournal.PostJournalTable, line.RevTransaction, true);
                    AllLineItems.Remove(line);
                }

                LineItemsForInvoice.Clear();

                if (item != null)
                    Invoices?.Remove(item);

                return true;
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "There was an issue with canceling the new invoice.");
                WpfMessageBox.Show(WpfWindow, "There was an issue with canceling the new invoice.", "Cancel Error", MessageBoxButton.OK,
                    MessageBoxImage.Error, ex: ex);
                return false;
            }
        }

        /// <summary>
        /// Unless isLoad is true, checks the invoice and its lines in order and stops at the first
        /// failure with a message. It then applies queued deletions, writes the lines and the tax
        /// line into rows, copies the first line's debit account onto the header, stamps changed
        /// rows, and calls the base save.
        /// </summary>
        public override async Task<bool> OnSaveChangesAsync(Post? item, bool showSuccessMessage, bool stayOnRecord, bool isLoad = false)
        {
            ShowBusy("Saving Invoice");

            try
            {
                if (!isLoad)
                {
                    // For an existing invoice the original effective date is checked, so an
                    // invoice first dated before the fiscal start cannot be edited even after its
                    // date is moved forward.
                    if (item?.IsNewRecord() == false)
                    {
                        // Check the original effective date of an existing record.
                        if (PostingJournal?.PostJournalTable.GetColumnOriginalValue(item, nameof(item.EffDate)) is DateTime dt)
                        {
                            switch (StaticCode.ValidateEffDate(dt))
                            {
                                case StaticCode.DateCheckResult.BeforeFiscalYear:
                                case StaticCode.DateCheckResult.BeforeLastReconciliation:
                                case StaticCode.DateCheckResult.Error:
                                    WpfMessageBox.Show(WpfWindow,
                                        "The original effective date of the selected transaction is before the current fiscal start date and cannot be modified.",
                                        "Before Fiscal Start Date", MessageBoxButton.OK, MessageBoxImage.Error);
                                    HideBusy(false);
                                    return false;
                            }
                        }
                    }

                    // The current effective date is checked too, with different wording for new
                    // and existing invoices.
                    if (item != null)
                    {
                        switch (StaticCode.ValidateEffDate(item.EffDate))
                        {
                            case StaticCode.DateCheckResult.BeforeFiscalYear:
                            case StaticCode.DateCheckResult.BeforeLastReconciliation:
                            case StaticCode.DateCheckResult.Error:
                                if (item?.IsNewRecord() ?? false)
                                    WpfMessageBox.Show(WpfWindow,
                                        "You may not add an invoice with an effective date before your fiscal year start date.", "Before Fiscal Start Date",
                                        MessageBoxButton.OK, MessageBoxImage.Error);
                                else
                                    WpfMessageBox.Show(WpfWindow,
                                        "The effective date of the selected invoice is before the current fiscal start date and cannot be modified.",
                                        "Before Fiscal Start Date", MessageBoxButton.OK, MessageBoxImage.Error);

                                HideBusy(false);
                                return false;
                        }
                    }

                    if (string.IsNullOrEmpty(item?.CustomerCode))
                    {
                        WpfMessageBox.Show(WpfWindow, "No customer is assigned to the invoice. Assign a customer and try again.", "Customer Missing",
                            MessageBoxButton.OK, MessageBoxImage.Error);
                        HideBusy(false);
                        return false;
                    }

                    if (item?.InvoiceDate == null)
                    {
                        WpfMessageBox.Show(WpfWindow, "No invoice date entered. Enter an invoice date and try again.", "Invoice Date Missing",
                            MessageBoxButton.OK, MessageBoxImage.Error);
                        HideBusy(false);
                        return false;
                    }

                    if (item.NetDate == null)
                    {
                        WpfMessageBox.Show(WpfWindow, "No invoice due date entered. Enter an invoice due date and try again.", "Invoice Due Date Missing",
                            MessageBoxButton.OK, MessageBoxImage.Error);
                        HideBusy(false);
                        return false;
                    }

                    // Get the line items that belong to the invoice.
                    var invoiceLineItems = AllLineItems.Where(wh => wh.SoeControlNbr == item.SOEControlNbr).ToList();
                    // An invoice must have at least one line, so the header account copy below
                    // always has a first line.
                    if (invoiceLineItems.Count == 0)
                    {
                        WpfMessageBox.Show(WpfWindow, "No line items added to invoice. Add at least one line item and try again.", "Line Item Missing",
                            MessageBoxButton.OK, MessageBoxImage.Error);
                        HideBusy(false);
                        return false;
                    }

                    // Every line needs both a debit and a credit account, including lines built
                    // from an AR row with no matching REV row.
                    if (invoiceLineItems.Any(an => an.DrAcct == null || an.CrAcct == null))
                    {
                        WpfMessageBox.Show(WpfWindow,
                            $"One or more line items are missing either a debit or credit account. {Environment.NewLine}Review your bill codes and ensure they all have valid debit and credit accounts and try again.",
                            "Debit Or Credit Account Missing", MessageBoxButton.OK, MessageBoxImage.Error);
                        HideBusy(false);
                        return false;
                    }

                    // The message names the bill code of the first line with a retired account.
                    if (invoiceLineItems.Any(an => an.DrAcct?.RetiredAccount == true || an.CrAcct?.RetiredAccount == true))
                    {
                        var lineWithRetiredAcct = invoiceLineItems.FirstOrDefault(fd => fd.DrAcct?.RetiredAccount == true || fd.CrAcct?.RetiredAccount == true);
                        WpfMessageBox.Show(WpfWindow,
                            $"The bill code {lineWithRetiredAcct?.BillCode?.BillCode} has a retired debit or credit account. {Environment.NewLine}Review your bill codes and ensure they all have valid debit and credit accounts and try again.",
                            "Debit Or Credit Account Retired", MessageBoxButton.OK, MessageBoxImage.Error);
                        HideBusy(false);
                        return false;
                    }

                    if (invoiceLineItems.Any(an => an.Amount == null))
                    {
                        WpfMessageBox.Show(WpfWindow,
                            $"One or more line items are missing an amount. {Environment.NewLine}Review your line items and ensure they all have valid amounts and try again.", 
                            "Line Item Amount Missing", MessageBoxButton.OK, MessageBoxImage.Error);
                        HideBusy(false);
                        return false;
                    }

                    // An inactive bill code ("I") fails only when it differs from the AR row's
                    // original JobTypeCode. A line already saved with that code passes, while a
                    // new line with no row compares against an empty string and fails.
                    foreach (var line in invoiceLineItems)
                    {
                        var origBillCodeValue = string.Empty;
                        if (line.ArTransaction != null)
                            origBillCodeValue = PostingJournal?.PostJournalTable.GetColumnOriginalValue(line.ArTransaction, nameof(Post.JobTypeCode)) as string;

                        if (string.Equals(line.BillCode?.ActiveStatus, "I", StringComparison.OrdinalIgnoreCase) &&
                            !string.Equals(line.BillCode?.BillCode, origBillCodeValue, StringComparison.OrdinalIgnoreCase))
                        {
                            WpfMessageBox.Show(WpfWindow,
                                $"One or more line items has been changed to an inactive bill code. {Environment.NewLine}Review your line items and ensure they all have valid bill codes and try again.",
                                "Line Item Bill Code Invalid", MessageBoxButton.OK, MessageBoxImage.Error);
                            HideBusy(false);
                            return false;
                        }
                    }

                    // An inactive customer is refused only if the customer code was changed from
                    // the value originally stored on the row.
                    var selectedCustomer = CustomersTable.Rows.FirstOrDefault(fd =>
                        string.Equals(item.CustomerCode, fd.CustomerCode, StringComparison.OrdinalIgnoreCase));
                    if (string.Equals(selectedCustomer?.CustomerStatus, "I", StringComparison.OrdinalIgnoreCase))
                    {
                        var origCustomerValue = PostingJournal?.PostJournalTable.GetColumnOriginalValue(item, nameof(item.CustomerCode)) as string;
                        if (!string.Equals(item.CustomerCode, origCustomerValue, StringComparison.OrdinalIgnoreCase))
                        {
                            WpfMessageBox.Show(WpfWindow,
                                $"The selected customer is inactive. {Environment.NewLine}Select an active customer and try again.", "Customer Inactive",
                                MessageBoxButton.OK, MessageBoxImage.Error);
                            HideBusy(false);
                            return false;
                        }
                    }

                    // A taxable customer with no tax code selected (Flag6 null or -1) gets a
                    // prompt only when some line is taxable; No cancels the save.
                    var cusIsTaxable = selectedCustomer?.TaxableFlag;
                    if (cusIsTaxable == true)
                    {
                        if (item.Flag6 == null || item.Flag6 == -1)
                        {
                            if (invoiceLineItems.Any(an => an.BillCode?.Taxable == true) &&
                                WpfMessageBox.Show(WpfWindow,
                                    $"One or more line items are taxable, but no state sales tax has been selected. {Environment.NewLine}Would you like to continue?",
                                    "No State Sales Tax", MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
                            {
                                HideBusy(false);
                                return false;
                            }
                        }
                    }

                    // A non-taxable customer with a tax code selected gets a prompt; a null
                    // TaxableFlag skips both checks.
                    if (selectedCustomer?.TaxableFlag == false)
                    {
                        if (item.Flag6 > -1 &&
                            WpfMessageBox.Show(WpfWindow,
                                $"The selected customer is not taxable, but a state sales tax has been selected. {Environment.NewLine}Would you like to continue?",
                                "State Sales Tax On Nontaxable Customer", MessageBoxButton.YesNo,
                                MessageBoxImage.Warning) != MessageBoxResult.Yes)
                        {
                            HideBusy(false);
                            return false;
                        }
                    }
                    
                    // Rows of queued deletions are removed from the journal table before the
                    // remaining lines are written.
                    foreach (var line in LineItemsToDelete)
                    {
                        if (line.ArTransaction != null)
                            PostingJournal?.PostJournalTable.DeleteRow(line.ArTransaction);

                        if (line.RevTransaction != null)
                            PostingJournal?.PostJournalTable.DeleteRow(line.RevTransaction);
                    }

                    // The line with the selected tax code is skipped here because
                    // UpdateStateTaxLineItem recalculates and writes it afterwards.
                    foreach (var lineItem in invoiceLineItems)
                    {
                        if (lineItem.BillCode?.BillingCodesId != item.Flag6)
                            SaveInvoiceLine(lineItem, item);
                    }

                    LineItemsToDelete.Clear();
                    // The tax line is recalculated only when a tax code is selected, from the
                    // taxable lines written above.
                    if (item.Flag6 != null && item.Flag6 != -1)
                        UpdateStateTaxLineItem(invoiceLineItems, item);

                    // The header row takes the debit account of the first line, copying all
                    // segments only when the id differs.
                    var firstInvoiceLine = invoiceLineItems.First();
                    if (firstInvoiceLine.DrAcct?.AutoIncrementID != item.AcctId)
                    {
                        item.Acct1 = firstInvoiceLine.DrAcct?.Acct1 ?? string.Empty;
                        item.Acct2 = firstInvoiceLine.DrAcct?.Acct2;
                        item.Acct3 = firstInvoiceLine.DrAcct?.Acct3;
                        item.Acct4 = firstInvoiceLine.DrAcct?.Acct4;
                        item.Acct5 = firstInvoiceLine.DrAcct?.Acct5;
                        item.Acct6 = firstInvoiceLine.DrAcct?.Acct6;
                        item.Acct7 = firstInvoiceLine.DrAcct?.Acct7;
                        item.Acct8 = firstInvoiceLine.DrAcct?.Acct8;
                        item.AcctId = firstInvoiceLine.DrAcct?.AutoIncrementID;
                    }
                }

                // Every modified row in the journal, not only this invoice's rows, gets the
                // current user and time.
                if (!isLoad && PostingJournal != null)
                {
                    foreach (var newRow in PostingJournal.PostJournalTable.Rows)
                    {
                        if (newRow.WahooModified.HasFlag(WahooRecordStatus.Modified))
                        {
                            newRow.ChangedBy = StaticData.GaltezaUserName;
                            newRow.ChangedDate = DateTime.Now;
                        }
                    }
                }

                // If the base save fails, false is returned and the totals are not recalculated.
                if (!await base.OnSaveChangesAsync(item, showSuccessMessage, stayOnRecord, isLoad))
                {
                    HideBusy(false);
                    return false;
                }
                
                UpdateInvoiceAndJournalTotal();

                // A load-time save of a duplicated journal shows no success message.
                if(!isLoad)
                    WpfMessageBox.Show(WpfWindow, "The transaction has saved successfully.", "Save Successful", MessageBoxButton.OK, MessageBoxImage.Information);

                HideBusy(false);
                return true;
            }
            catch (Exception ex)
            {
                HideBusy(true);
                _logger?.LogError(ex, "There was an issue saving the invoice.");
                WpfMessageBox.Show(WpfWindow, "There was an issue saving the invoice. Please try again.", "Save Error", MessageBoxButton.OK,
                    MessageBoxImage.Error, ex: ex);
                return false;
            }
        }

        /// <summary>
        /// Commits only a balanced journal whose invoices have no pending changes, then unloads it
        /// and lets the base class finish.
        /// </summary>
        public override async Task<bool> OnCommitAsync(bool showSuccessMessage, bool reloadJrnlNbrs = true)
        {
            if (PostingJournal == null)
                return false;

            try
            {
                ShowBusy("Committing Journal");
                
                if (string.IsNullOrEmpty(LoadedJournalSoe) || LoadedJournalNumber == null)
                    return false;

                // A missing description becomes the SOE and the latest effective date among the
                // rows, or EffDate when there are none, for example "ARI" followed by a short
                // date.
                if (string.IsNullOrEmpty(LoadedJournalDescription))
                    LoadedJournalDescription =
                        $"{LoadedJournalSoe} {(!PostingJournal.PostJournalTable.Rows.Any() ? EffDate?.ToString("d") : PostingJournal.PostJournalTable.Rows.Max(mx => mx.EffDate).ToShortDateString())}";
                
                if (Invoices != null)
                {
                    // The first invoice for which the pending-change check returns true stops the
                    // commit.
                    foreach (var inv in Invoices)
                    {
                        if (await DoCheckIfWahooRecordHasPendingChanges(inv))
                        {
                            HideBusy(false);
                            return false;
                        }
                    }
                }
                
                if (!PostingJournal.PostJournalTable.Rows.Any())
                {
                    WpfMessageBox.Show(WpfWindow,
                        "No transactions entered. Enter one or more transactions to commit this journal, otherwise click Unload.", "No Transactions",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    HideBusy(false);
                    return false;
                }
                
                // A result of 1 means the journal is out of balance and 2 means a fund is; any
                // other value lets the commit go on.
                var journalValid = PostingJournal?.VerifyPostJournalBalance();
                if (journalValid == 1)
                {
                    WpfMessageBox.Show(WpfWindow,
                        "Unable to commit the journal because it is out of balance. Adjust the journal to balance and try again.",
                        "Journal Out of Balance", MessageBoxButton.OK, MessageBoxImage.Error);
                    HideBusy(false);
                    return false;
                }

                if (journalValid == 2)
                {
                    WpfMessageBox.Show(WpfWindow,
                        "Unable to commit the journal because one or more funds are out of balance. Ensure all funds referenced in the journal balance and try again.",
                        "Fund Out of Balance", MessageBoxButton.OK, MessageBoxImage.Error);
                    HideBusy(false);
                    return false;
                }
                
                if (!await CommitJournal(LoadedJournalSoe!, LoadedJournalNumber!.Value, LoadedJournalDescription,
                        LoadedJournalPayrollId))
                {
                    HideBusy(false);
                    return false;
                }
                
                if (showSuccessMessage)
                    WpfMessageBox.Show(WpfWindow, "The journal has been committed successfully.", "Journal committed successfully",
                        MessageBoxButton.OK, MessageBoxImage.Information);

                // The journal is unloaded without a confirmation before the base commit runs.
                await OnUnloadJournalAsync(false, reloadJrnlNbrs);
                
                if (!await base.OnCommitAsync(showSuccessMessage, reloadJrnlNbrs))
                {
                    HideBusy(false);
                    return false;
                }
                
                HideBusy(false);
                return true;
            }
            catch (Exception ex)
            {
                _logger?.Log(LogLevel.Error, ex, "There was an issue committing the journal.");
                WpfMessageBox.Show(WpfWindow, "There was an issue committing the journal. Please try again.", "Commit Error", MessageBoxButton.OK,
                    MessageBoxImage.Error, ex: ex);
                HideBusy(true);
                return false;
            }
        }
        
        public override async Task OnUnloadJournalAsync(bool showDialog, bool reloadJrnlNbrs = true, bool isPending = false)
        {
            try
            {
                // The confirmation is asked only when showDialog is true; any answer other than
                // Yes leaves the journal loaded.
                if (showDialog && WpfMessageBox.Show(WpfWindow,
                        "Unloading the journal will cause any changes to be lost. Would you like to continue unloading the journal?",
                        "Unload Journal Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                    return;

                // Invoices are re-marked as unchanged on unload. Their change state then no
                // longer counts as pending edits, and the journal's unload still removes their
                // saved header rows from Post with the lines.
                if (Invoices != null)
                {
                    foreach (var inv in Invoices)
                    {
                        inv.WahooModified = WahooRecordStatus.Unchanged;
                    }
                }
                
                // All line state is cleared and the Flag5 counter goes back to 1 before the base
                // unload.
                LineItemsToDelete.Clear();
                AllLineItems.Clear();
                Invoices = null;
                LineItemsForInvoice = null;
                SelectedLineItem = null;
                _lineItemControl = 1;
                
                await base.OnUnloadJournalAsync(showDialog, reloadJrnlNbrs, isPending);
                
                // Grid filters are cleared so the next journal shows all its rows.
                if(WpfWindow is InvoicePostWindow ipw)
                    ipw.TransactionsGrid.ClearFilters();
            }
            catch (Exception ex)
            {
                _logger?.Log(LogLevel.Error, ex, "There was an issue unloading the journal");
                WpfMessageBox.Show(WpfWindow, "There was an issue unloading the journal. Please try again.", "Unload Error", MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);
            }
        }

        /// <summary>
        /// For an invoice with no pending change in the base check, each of its lines, including
        /// the tax line, is first written into its rows with SaveInvoiceLine. Lines without rows
        /// get new ones at that point. The invoice counts as changed if any AR or REV row is new or
        /// has pending changes.
        /// </summary>
        public override bool CheckIfWahooRecordHasPendingChanges(WahooRecord record)
        {
            if (base.CheckIfWahooRecordHasPendingChanges(record))
                return true;
            
            if (record is Post invoice)
            {
                //Make sure to save any pending or changed on child records.
                var childItems = AllLineItems.Where(wh => wh.SoeControlNbr == invoice.SOEControlNbr).ToList();
                foreach (var lineItem in childItems)
                {
                    SaveInvoiceLine(lineItem, invoice);
                }
                return childItems.Any(line => line.ArTransaction?.HasPendingChanges() == true || 
                                              line.ArTransaction?.IsNewRecord() == true ||
                                              line.RevTransaction?.HasPendingChanges() == true ||
                                              line.RevTransaction?.IsNewRecord() == true);
            }

            return false;
            
        }

        /// <summary>
        /// Reloads an invoice and its rows and rebuilds its lines from the reloaded AR rows. Rows
        /// of the invoice that were never saved are dropped, saved ones are read again, and lines
        /// queued for deletion come back.
        /// </summary>
        public override async Task OnReloadRecordAsync(Post? item)
        {
            if(PostingJournal == null) return;
            await base.OnReloadRecordAsync(item);

            // Every row with the invoice's control number except the header row itself.
            var recordsToReload =  PostingJournal.PostJournalTable.Rows.Where(wh => wh.SOEControlNbr == item?.SOEControlNbr && wh.PostTransactionId != item?.PostTransactionId).ToList();
            foreach (var record in recordsToReload)
            {
                if (record.IsNewRecord())
                {
                    PostingJournal.PostJournalTable.Rows.Remove(record);
                    continue;
                }
                await PostingJournal.PostJournalTable.RefreshRow(record, "SELECT * FROM Post"); 
            }

            // Lines queued for deletion are restored; they appear in the grid only when the grid
            // shows lines of their invoice.
            foreach (var lineToDelete in LineItemsToDelete)
            {
                AllLineItems.Add(lineToDelete);
                if (LineItemsForInvoice?.FirstOrDefault()?.SoeControlNbr == lineToDelete.SoeControlNbr)
                    LineItemsForInvoice?.Add(lineToDelete);
            }

            var documentItems = AllLineItems.Where(wh=>wh.SoeControlNbr == item?.SOEControlNbr).ToList();
            // A line is dropped when each of its rows is new or missing; IsNewRecord() != false is
            // true for both cases.
            foreach (var lineItem in documentItems.Where(wh => wh.ArTransaction?.IsNewRecord() != false && wh.RevTransaction?.IsNewRecord() != false)
                         .ToList())
            {
                AllLineItems.Remove(lineItem);
                LineItemsForInvoice?.Remove(lineItem);
                documentItems.Remove(lineItem);
            }

            // The remaining lines take their bill code, amount, quantity, price and description
            // back from the reloaded AR row.
            foreach (var lineItem in documentItems)
            {
                lineItem.BillCode = BillCodesTable.Rows.FirstOrDefault(fd =>
                    string.Equals(fd.BillCode, lineItem.ArTransaction?.JobTypeCode, StringComparison.OrdinalIgnoreCase));
                lineItem.InvoiceNbr = item?.InvoiceNbr;
                lineItem.Amount = lineItem.ArTransaction?.Amount;
                lineItem.Quantity = lineItem.ArTransaction?.Qty;
                lineItem.PriceEach = lineItem.ArTransaction?.Rate;
                lineItem.Description = lineItem.ArTransaction?.Description;
            }
            LineItemsToDelete.Clear();
        }

        /// <summary>
        /// Refuses invoices with payments. Otherwise it opens a database transaction, runs the base
        /// delete in it, deletes the rows of the shown lines, writes the table in the same
        /// transaction and commits. If the base delete fails, the transaction is rolled back and
        /// nothing is removed from the lists.
        /// </summary>
        public override async Task<bool> OnDeleteAsync(Post? item, int transId = 0)
        {
            if (item == null || PostingJournal == null)
                return false;

            if (PaymentTransactions.Rows.Any(an => an.SOEControlNbr == item.SOEControlNbr))
            {
                WpfMessageBox.Show(WpfWindow, "A payment exists for the selected invoice and cannot be deleted.", "Invoice Has Payment",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            
            var transaction = await WahooConnection.TransactionMaintAsync(0, TransactionActionEnum.Begin);
            if (await base.OnDeleteAsync(item, transaction))
            {
                try
                {
                    if (LineItemsForInvoice != null)
                    {
                        // The shown lines are taken as those of the deleted invoice; their rows
                        // are deleted and the lines removed from AllLineItems.
                        foreach (var line in LineItemsForInvoice)
                        {
                            if (line.ArTransaction != null)
                                PostingJournal.PostJournalTable.DeleteRow(line.ArTransaction);

                            if (line.RevTransaction != null)
                                PostingJournal.PostJournalTable.DeleteRow(line.RevTransaction);
                            AllLineItems.Remove(line);
                        }

                        LineItemsForInvoice.Clear();
                    }

                    Invoices?.Remove(item);
                    await PostingJournal.PostJournalTable.UpdateAsync(transaction);
                    await WahooConnection.TransactionMaintAsync(transaction, TransactionActionEnum.Commit);
                }
                catch(Exception ex)
                {
                    _logger?.LogError(ex, "An error occurred while trying to delete the transaction. Please try again.");
                    WpfMessageBox.Show(WpfWindow, "An error occurred while trying to delete the transaction. Please try again.", "Unable to Delete Transaction", MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);
                    return false;
                }
            }
            else
            {
                await WahooConnection.TransactionMaintAsync(transaction, TransactionActionEnum.Rollback);
                return false;
            }

            UpdateInvoiceAndJournalTotal();
            return true;

        }

        /// <summary>
        /// Any payment row at all, for any invoice in the journal, blocks deleting everything.
        /// </summary>
        public override Task OnDeleteAllAsync()
        {
            if (PaymentTransactions.Rows.Count != 0)
            {
                WpfMessageBox.Show(WpfWindow, "A payment exists for one or more invoice in the journal and cannot be deleted.", "Invoice Has Payment", MessageBoxButton.OK, MessageBoxImage.Error);
                return Task.CompletedTask;
            }

            return base.OnDeleteAllAsync();
        }

        /// <summary>
        /// Creates the posting journal, loads account data and security rights, reads customers and
        /// bill codes, builds the sales tax list, and sets up the grids.
        /// </summary>
        public override async Task OnLoadedAsync(object? passed)
        {
            try
            {
                ShowBusy("Loading Invoice Post");
                await base.OnLoadedAsync(passed);
                PostingJournal = new PostJournal(StaticData.GaltezaUserId, WahooConnection, WpfWindow, MenuId.InvoicePost);
                
                // Widths scale with the system message font; at size 12 they are 78 and 96.
                WpfWindow.Resources["TextHeaderWidth"] = SystemFonts.MessageFontSize * 6.5;
                WpfWindow.Resources["JLGButtonWidth"] = SystemFonts.MessageFontSize * 8;
              
                if (_glAcctData != null)
                {
                    await _glAcctData.LoadDataAsync(WahooConnection);
                    AccountControlSet = _glAcctData.AccountCtrlSettings;
                }

                RefreshUserSecurityRights(MenuId.InvoicePost);
                OnPropertyChanged(nameof(CanDeleteAllItems));
                // Only the permission result is kept; both out values are discarded.
                CanOpenBillCodes = SecurityRepository.GetUserSecurityRightsForMenuItem(out _,out  _, MenuId.BillCodesMaint);

                // Each table is configured before its first query is run.
                WahooTableConfiguration(CustomersTable);
                WahooTableConfiguration(BillCodesTable);
                WahooTableConfiguration(PaymentTransactions);
                await CustomersTable.PrepareWahooQueryAndReadResults("SELECT CustomerCode, CustomerName, CustomerStatus, DaysBeforeDue, TaxableFlag FROM Customers WHERE CustomerType='Accts Receivable'");
                await BillCodesTable.PrepareWahooQueryAndReadResults("SELECT * FROM BillingCodes WHERE BillCodeType IN ('Accts Receivable', 'Sales Tax')");
                
                // Bill code account objects are resolved from their ids; with no account data they
                // stay null.
                foreach (var rec in BillCodesTable.Rows)
                {
                    rec.DebitAccount = _glAcctData?.GetGlAcctsFromId(rec.DebitAccountId);
                    rec.CreditAccount = _glAcctData?.GetGlAcctsFromId(rec.CreditAccountId);
                }

                SalesTaxCodes = BillCodesTable.Rows.Where(wh =>
                        string.Equals(wh.BillCodeType, "Sales Tax", StringComparison.OrdinalIgnoreCase))
                    .ToObservableCollection();
                SalesTaxCodes.Insert(0, new BillingCodes
                {
                    Description = string.Empty
                });

                // "ARI" is added to the SOE list and then selected as its first entry.
                SoeList.Add("ARI");
                SelectedSoe = SoeList.FirstOrDefault();

                if (WpfWindow is InvoicePostWindow ipw)
                {
                    // The transactions grid is handed to the base class, and the invoice line
                    // columns get a negative side margin of 3.
                    TransactionGrid = ipw.TransactionsGrid;
                    foreach (var column in ipw.InvoiceLinesGrid.Columns)
                    {
                        ColumnSizerBase<SfDataGrid>.SetMargin(column, new Thickness(-3, 0, -3, 0));
                    }
                }
                
                HideBusy(false);
            }
            catch (Exception ex)
            {
                HideBusy(true);
                _logger?.LogError(ex, "Unable to load Invoice Post.");
                WpfMessageBox.Show(WpfWindow, "Unable to load Invoice Post.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error,
                    ex: ex);
            }
        }
    }
}
