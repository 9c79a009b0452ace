using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.CustomData;
using Galteza.Data.Enums;
using Galteza.Data.Extensions;
using Galteza.Data.Tables;
using WelraBex.Common;
using WelraBex.Controls.AccountControls;
using Syncfusion.Windows.Shared;
using WahooORM;
using SharedCode;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;

namespace WelraBex.Modules.Customers;

/// <summary>
/// Cash Receipting
/// </summary>
public partial class CashReceiptingViewModel : CogMaintBaseViewModel<JournalForCashReceipt>
{
    private readonly ILogger<CashReceiptingViewModel> _logger;

    public CashReceiptingViewModel(ILogger<CashReceiptingViewModel> logger, GlAcctData pglAcctData) : this()
    {
        _logger = logger;
        _glAcctData = pglAcctData;
    }

    /// <summary>
    /// The wahoo table where the Billing Codes will be stored.
    /// </summary>
    public WahooTable<BillingCodes> BillCodesTable { get; } = new();

    /// <summary>
    /// The wahoo table where the Customers will be stored.
    /// </summary>
    public WahooTable<Galteza.Data.Tables.Customers> CustomersTable { get; } = new();

    /// <summary>
    /// The wahoo table used for loading the Cash Receipting screen.
    /// </summary>
    private readonly WahooTable<JournalForCashReceipt> _receiptLoadingTable = new();

    /// <summary>
    /// A list of all the available sales tax codes to use when creating a Cash Receipt.
    /// </summary>
    public SynchronizedObservableCollection<BillingCodes> SalesTaxCodes { get; } = new();

    /// <summary>
    /// Gets or sets the start date of the Cash Receipting screen loading records.
    /// </summary>
    [ObservableProperty]
    private DateTime? _loadStartDate;

    /// <summary>
    /// Gets or sets the end date of the Cash Receipting screen loading records.
    /// </summary>
    [ObservableProperty]
    private DateTime? _loadEndDate;

    /// <summary>
    /// Gets or sets the selected line from the current receipt.
    /// </summary>
    [ObservableProperty]
    private CashReceiptLine _selectedLine;

    /// <summary>
    /// Determines if the current receipt can be voided.
    /// </summary>
    public bool CanVoidItem
    {
        get
        {
            if (CanDeleteItem)
            {
                StaticCode.DateCheckResult result = StaticCode.ValidateEffDate(CurrentItem.EffDate);
                // A void is allowed for dates inside the current fiscal year or after it. Earlier
                // periods and reconciled periods are closed.
                if (result is StaticCode.DateCheckResult.InRange or StaticCode.DateCheckResult.AfterFiscalYear)
                {
                    // Ensure at least one non-zero amount exists
                    if (CurrentItem.ReceiptTransTable.Rows.Any(x => x.Amount.GetValueOrDefault() != 0))
                    {
                        // Ensure no lines have been deposited (Flag2 != null)
                        return CurrentItem.ReceiptTransTable.Rows.All(row => row.Flag2 == null);
                    }
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Determines if the total amount of lines can be edited.
    /// </summary>
    public bool CanEditTotal
    {
        get
        {
            if (SelectedLine == null)
                return false;

            // A total can be typed only while adding, and only for a line that has a quantity but
            // no rate. If a rate is set, Amount is derived from Qty * Rate when saving.
            if (IsAdding && SelectedLine.Qty != null)
                return SelectedLine.Rate == null;

            return false;
        }
    }

    readonly FilterSettings _filterSettings = new() { ExcludeRetired = true };
    readonly GlAcctData? _glAcctData;
    readonly DocumentDataForIpc _documentDataForIpc = new();
    readonly BillingCodes _noSalesTaxCode = new() { Description = "No Sales Tax" };
    readonly MaintToolbarButton _voidButton;
    JournalForCashReceipt _holdPreviousRecord;

    public CashReceiptingViewModel()
    {
        ShowDocManagementButton = StaticData.SysGaltezaDocumentsEnabled;
        AllowPrinting = true;

        _voidButton = new MaintToolbarButton
        {
            Icon = Application.Current.Resources["VoidIcon"] as ImageSource,
            Command = VoidReceiptCommand,
            LabelText = "Void"
        };
        CustomMaintToolbarButtons = [_voidButton];
    }

    /// <summary>
    /// Updates the state of the toolbar buttons to reflect the current selected record.
    /// </summary>
    private void UpdateToolbarButtonStates()
    {
        _voidButton.Enabled = CanVoidItem;
    }

    #region Common Methods

    /// <summary>
    /// Ensure the accounts meet the required account validation logic.
    /// </summary>
    /// <param name="debitAccountId">The database ID of the account number being debited.</param>
    /// <param name="creditAccountId">The database ID of the account number being credited.</param>
    /// <param name="isSaveLineValidation">If true, the debit and credit accounts will not be matched and some messages will be modified.</param>
    /// <returns>True when the account numbers are valid.</returns>
    public bool ValidateAccountsById(int? debitAccountId, int? creditAccountId, bool isSaveLineValidation = false)
    {
        int numberOfAccountLevels = AppSettings.SysNumberOfAccountLevelsUsed;
        string additionalLineMessage = isSaveLineValidation ? " for one or more receipt lines" : string.Empty;
        string additionalLineMessagePost = isSaveLineValidation ? " for each receipt line" : string.Empty;
        if (creditAccountId == 0)
        {
            WpfMessageBox.Show(WpfWindow!, "Invalid Credit Account.", "Cannot save", MessageBoxButton.OK, MessageBoxImage.Warning);
            return false;
        }
        // A null id is treated as no account, without a lookup. An id of 0 was rejected above with
        // its own message.
        GLAccts? creditAccount = creditAccountId == null ? null : _glAcctData?.GetGlAcctsFromId(creditAccountId);
        if (creditAccount == null)
        {
            _ = WpfMessageBox.Show($"No valid credit account was selected{additionalLineMessage}.", "Invalid credit account", MessageBoxButton.OK, MessageBoxImage.Warning);
            return false;
        }
        // Only accounts at the full configured depth can be posted to. A partial account at a
        // higher level is rejected.
        if (creditAccount.AcctLevel != numberOfAccountLevels)
        {
            WpfMessageBox.Show(WpfWindow!, $"The credit account{additionalLineMessagePost} must have {numberOfAccountLevels} levels.",
                "Partial credit account", MessageBoxButton.OK, MessageBoxImage.Warning);
            return false;
        }
        // -999 is the marker placed on lines loaded from the database (see OnReloadRecordAsync).
        // For those lines only the credit account is checked.
        if (debitAccountId != -999)
        {
            GLAccts? debitAccount = debitAccountId == null ? null : _glAcctData?.GetGlAcctsFromId(debitAccountId);
            if (debitAccount == null)
            {
                _ = WpfMessageBox.Show($"No valid debit account was selected{additionalLineMessage}.", "Invalid debit account", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            if (debitAccount.AcctLevel != numberOfAccountLevels)
            {
                WpfMessageBox.Show(WpfWindow!, $"The debit account{additionalLineMessagePost} must have {numberOfAccountLevels} levels.", "Partial debit account", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            // Acct1 is compared as the fund segment. Both sides of an entry must stay within one
            // fund.
            if (debitAccount.Acct1 != creditAccount.Acct1)
            {
                WpfMessageBox.Show($"The debit and credit accounts{additionalLineMessagePost} must have the same fund number.", "Funds do not match", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            // The same-account prompt is skipped during save-line validation, so a bulk save never
            // stops on a Yes/No question for each line.
            if (!isSaveLineValidation && debitAccountId == creditAccountId && WpfMessageBox.Show(WpfWindow!, "You have specified the same account number for both the credit and debit accounts." +
                Environment.NewLine + "Do you wish to proceed?", "Same debit and credit account number",
                MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                return false;
            }
        }

        return true;
    }

    #endregion Common Methods

    #region Commands

    /// <summary>
    /// Adds a new receipt line to an existing receipt.
    /// </summary>
    [RelayCommand]
    private void AddReceiptLine()
    {
        if (CurrentItem == null || !IsAdding)
            return;

        SelectedLine = CurrentItem.ReceiptTransTable.NewRow(true);
        SelectedLine.SOE = "CRJ";
        SelectedLine.SOEType = "BNK";

        ((CashReceiptingWindow)WpfWindow!).CashReceiptLinesGrid.ExpandAndScrollToRecord(SelectedLine);
    }

    /// <summary>
    /// Deletes a receipt line from a receipt.
    /// </summary>
    /// <param name="line">The cash receipt line to delete.</param>
    [RelayCommand]
    private async Task DeleteReceiptLineAsync(CashReceiptLine line)
    {
        if (CurrentItem == null || SelectedLine == null)
            return;

        if (!UserCanDelete)
            return;

        bool deleteLine = await ShowDeleteConfirmationAsync(WpfWindow!, "Are you sure you want to delete the selected line item?", "WelraBex", MenuId.CashReceipting);
        if (!deleteLine)
        {
            HideBusy(false);
            return;
        }

        CurrentItem.ReceiptTransTable.DeleteRow(line);

        SelectedLine = CurrentItem.ReceiptTransTable.Rows.LastOrDefault();
    }

    /// <summary>
    /// Voids a receipt and all lines associated with it.
    /// </summary>
    [RelayCommand]
    private async Task VoidReceiptAsync()
    {
        if (!CanVoidItem || !await ShowDeleteConfirmationAsync(WpfWindow!, "Are you sure you want to void this receipt and all of its line items?", "WelraBex", MenuId.CashReceipting))
            return;

        ShowBusy("Voiding Receipt");
        int transId = 0;

        try
        {
            // Check if any line of the receipt has been deposited
            if (await WahooConnection.ExecuteScalerAsync($"SELECT TOP(1) Flag2 FROM GLTrans WHERE SOE='CRJ' AND JrnlNbr = {CurrentItem!.JrnlNbr} AND Flag2 IS NOT NULL") != null)
            {
                WpfMessageBox.Show(WpfWindow!, "One or more lines of this receipt have been deposited." + Environment.NewLine + "Cannot void a receipt with deposited lines.", "Cannot void",
                    MessageBoxButton.OK, MessageBoxImage.Warning);

                await OnReloadRecordAsync(CurrentItem);
                return;
            }

            transId = await WahooConnection.TransactionMaintAsync(0, TransactionActionEnum.Begin);

            // A void keeps the rows: it zeroes every CRJ line of the journal and prefixes "Voided
            // ". The text is cut to 46 characters, so long descriptions lose their tail.
            string voidQuery =
                "UPDATE GLTrans " +
                "SET Amount = 0, Description = SUBSTRING('Voided ' + ISNULL(Description, ''), 1, 46) " +
                $"WHERE SOE = 'CRJ' AND JrnlNbr = {CurrentItem.JrnlNbr}";

            await WahooConnection.ExecuteNonQueryAsync(voidQuery, transId);

            await WahooConnection.TransactionMaintAsync(transId, TransactionActionEnum.Commit);

            await OnRefreshAsync(true);
        }
        catch (Exception ex)
        {
            // transId is 0 when the failure came before the transaction began. The rollback is
            // then issued with 0.
            await WahooConnection.TransactionMaintAsync(transId, TransactionActionEnum.Rollback);
            _logger?.LogError(ex, "There was an issue voiding the receipt.");
            WpfMessageBox.Show(WpfWindow!, "There was an issue voiding the receipt. Please try again.", "Issue Voiding Receipt", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
        }
        finally
        {
            HideBusy(true);
        }
    }

    /// <summary>
    /// Launches print window reprint the selected Cash Receipt
    /// </summary>
    [RelayCommand]
    private async Task PrintReceiptAsync()
    {
        // Printing waits until pending changes are saved or dropped, because the report reads the
        // saved journal by number.
        if (await DoCheckIfWahooRecordHasPendingChanges(CurrentItem!))
            return;

        ReportLoader.LoadReportAutomatically(43, WpfWindow!, $"p_ReceiptNbr={CurrentItem?.JrnlNbr}");
    }

    /// <summary>
    /// Edit accounts within the current selected line
    /// </summary>
    [RelayCommand]
    private void EditAccounts()
    {
        if (SelectedLine == null || _glAcctData == null)
            return;

        ShowBusy("Editing Accounts");
        try
        {
            if (App.GetIoC().GetService(typeof(CashReceiptingAccountsWindow)) is CashReceiptingAccountsWindow window)
            {
                window.DataContext = this;
                // -1 is passed when the line has no account yet, so the control starts with no
                // account selected.
                window.DebitAcctControl.DataRecord = new GLAccts { AutoIncrementID = SelectedLine.DebitAcctId ?? -1 };
                window.CreditAcctControl.DataRecord = new GLAccts { AutoIncrementID = SelectedLine.CreditAcctId ?? -1 };

                window.DebitAcctControl.Settings = _glAcctData.AccountCtrlSettings;
                window.CreditAcctControl.Settings = _glAcctData.AccountCtrlSettings;
                window.DebitAcctControl.Filters = _filterSettings;
                window.CreditAcctControl.Filters = _filterSettings;
                window.ShowMainWindowButton = Visibility.Collapsed;
                window.Owner = WpfWindow;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                window.SaveWindowPosition = false;
                window.ShowMinimizeButton = false;
                bool? result = window.ShowDialog();
                if (result == true)
                {
                    SelectedLine.CreditAcctId = (window.CreditAcctControl.DataRecord as GLAccts)?.AutoIncrementID;
                    SelectedLine.DebitAcctId = (window.DebitAcctControl.DataRecord as GLAccts)?.AutoIncrementID;
                }
            }
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "There was an issue loading the accounts window.");
            WpfMessageBox.Show(WpfWindow!, "There was an issue loading the accounts window.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
        }
        HideBusy(true);
    }

    #endregion Commands

    #region Overrides

    /// <summary>
    /// Determines if the record has any pending changes or is adding.
    /// </summary>
    /// <param name="record">The record to be validated.</param>
    /// <returns>True when the wahoo record has changes that have not been saved.</returns>
    public override bool CheckIfWahooRecordHasPendingChanges(WahooRecord record)
    {
        if (base.CheckIfWahooRecordHasPendingChanges(record))
            return true;

        return record is JournalForCashReceipt cr && cr.ReceiptTransTable.HasChanges();
    }

    /// <summary>
    /// Uses <see cref="MaintenanceViewModel.OnAddAsync"/>.<br />
    /// Suspends notifications to the customer data grid while a new receipt is being added.
    /// </summary>
    public override async Task OnAddAsync()
    {
        // The current record is held so that cancelling an add can return to it. OnAddAsync leaves
        // the grid update open, and a cancel or a save closes it.
        _holdPreviousRecord = CurrentItem;
        await base.OnAddAsync();
        DataGridBeginUpdate();

        // The new receipt has no journal number until it is saved (-1 shows blank); its lines are
        // written through its own table on this window's connection.
        var receipt = _receiptLoadingTable.NewRow(true);
        receipt.JrnlNbr = -1;
        receipt.EffDate = DateTime.Today;
        receipt.PostBy = StaticData.GaltezaUserName;
        receipt.CustomersList = CustomersTable.Rows;
        receipt.SalesTaxCodesList = SalesTaxCodes;
        this.WahooTableConfiguration(receipt.ReceiptTransTable);
        CurrentItem = receipt;
        IsAdding = true;
    }

    public static string GetInitials(string fullName)
    {
        // Null or whitespace-only input gives an empty string. Otherwise the result is the
        // upper-cased first letter of each space-separated word, so "ann lee smith" gives "ALS".
        if (string.IsNullOrWhiteSpace(fullName))
            return string.Empty;

        // Trim and split by spaces
        fullName = fullName.Trim();
        var parts = fullName.Split(' ', StringSplitOptions.RemoveEmptyEntries);

        if (parts.Length == 0)
            return string.Empty;

        // Build acronym from first letters
        string initials = string.Empty;
        for (int i = 0; i < parts.Length; i++)
        {
            initials += char.ToUpper(parts[i][0]);
        }

        return initials;
    }

    /// <summary>
    /// Uses <see cref = "MaintenanceViewModel.OnCancelAddAsync" />.<br />
    /// If the cancel confirmation was accepted, this method will clear the receipt lines, undo the loading table changes,
    /// restore the hold previous record and resume notifications to the cash receipting grid.
    /// </summary>
    public override async Task OnCancelAddAsync(JournalForCashReceipt? item)
    {
        if (item == null || !await ShowCancelConfirmationAsync(WpfWindow!, "Are you sure you want to cancel?", "WelraBex", MenuId.CashReceipting))
            return;

        // The unsaved lines are cleared before the table changes are undone, so that no orphan
        // line rows remain from the abandoned receipt.
        item.ReceiptTransTable.Rows.Clear();
        UndoTableChanges(_receiptLoadingTable, item, true);
        await SetCurrentItem(_holdPreviousRecord);
        _holdPreviousRecord = null;
        DataGridEndUpdate();
        await base.OnCancelAddAsync(item);
    }

    /// <summary>
    /// Uses <see cref="MaintenanceViewModel.OnCurrentItemChangedAsync"/>.<br />
    /// When the current item is changed, this method will determine if additional logic is required.
    /// </summary>
    public override async Task OnCurrentItemChangedAsync(JournalForCashReceipt? oldValue, JournalForCashReceipt? newValue)
    {
        if (WpfWindow is CashReceiptingWindow window)
            window.CashReceiptLinesGrid.ClearFilters();

        // A receipt without lines has only its summary row from the grouped query. Its lines are
        // fetched on first selection, and that reload also refreshes the toolbar.
        if (newValue?.ReceiptTransTable.Rows.Count == 0)
            await OnReloadRecordAsync(newValue);
        else
            UpdateToolbarButtonStates();

        bool isCheckIfDocExists = await CheckIfDocumentExists("CRJ", DocumentRefTypes.Soe, CurrentItem?.JrnlNbr);
        IsDocAvailable = isCheckIfDocExists;

        await base.OnCurrentItemChangedAsync(oldValue, newValue);
    }

    /// <summary>
    /// Uses <see cref = "MaintenanceViewModel.OnDocManagementAsync" />.<br />
    /// </summary>
    public override async Task OnDocManagementAsync()
    {
        if (CurrentItem != null)
        {
            try
            {
                // The document permission is read from the customers' documents menu entry, and
                // its edit and delete rights are passed on to the document window.
                if (!SecurityRepository.GetUserSecurityRightsForMenuItem(out bool userCanEdit, out bool userCanDelete, MenuId.ListOfTaxExemptCertificateNoSecurity))
                {
                    WpfMessageBox.Show(WpfWindow!, "You do not have permission to open Document Management for Customers." + Environment.NewLine + "Please contact your administrator.",
                        "Permission Denied", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                ShowBusy("Loading Document Management");
                IsDocAvailable = true;
                _documentDataForIpc.RefType1 = (byte)DocumentRefTypes.Soe;
                _documentDataForIpc.RefInt1 = CurrentItem.JrnlNbr;
                _documentDataForIpc.RefType2 = (byte)DocumentRefTypes.Customer;
                // The customer reference is null when the receipt's customer code is not in the
                // loaded customers.
                _documentDataForIpc.RefInt2 = CustomersTable.Rows.FirstOrDefault(fd => fd.CustomerCode == CurrentItem.CustomerCode)?.CustomerID;
                _documentDataForIpc.Soe = "CRJ";
                _documentDataForIpc.UserCanEdit = userCanEdit;
                _documentDataForIpc.UserCanDelete = userCanDelete;
                _documentDataForIpc.Command = DocumentCommands.Search;

                await SendCallIpcToDocumentWindow(_documentDataForIpc, true);
                await base.OnDocManagementAsync();
                HideBusy();
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "There was an issue with loading document management.");
                WpfMessageBox.Show(WpfWindow!, "There was an issue with loading document management.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
                HideBusy(true);
            }
        }
        else
            WpfMessageBox.Show(WpfWindow!, "No receipt was selected.", "No Receipt Selected", MessageBoxButton.OK, MessageBoxImage.Error);
    }

    /// <summary>
    /// Uses <see cref="MaintenanceViewModel.OnRefreshAsync"/>.<br />
    /// Reloads the records for the selected search criteria. Suspends notifications to the main grid and the
    /// previous current record is selected again. Load the collections for Customers, Billing Codes and Sales Tax Codes.
    /// Loads the records from the receipts table.
    /// </summary>
    /// <param name="reload">Pass true from the UI to force the WahooTable to reload from the database even when there are records on the table already.</param>
    public override async Task OnRefreshAsync(bool reload)
    {
        // The journal number is captured before CurrentItem is cleared, so the same receipt can be
        // selected again after the reload. If it is no longer in range, nothing is selected.
        int? currentItemJournalNbr = CurrentItem?.JrnlNbr;
        try
        {
            // The refresh stops if there are unsaved edits. Continuing would discard them when
            // CurrentItem is cleared.
            if (await DoCheckIfWahooRecordHasPendingChanges(CurrentItem!))
            {
                return;
            }

            CurrentItem = null;
            ShowBusy("Loading Receipts");
            await base.OnRefreshAsync(reload);
            DataGridBeginUpdate();

            if (_glAcctData != null)
                await _glAcctData.LoadDataAsync(WahooConnection);

            // The default range starts two years before the fiscal year start, or two years before
            // today if no start date is set. Dates already chosen by the user are kept.
            LoadStartDate ??= (StaticData.SysFiscalYearStartDate ?? DateTime.Today).AddYears(-2);
            LoadEndDate ??= DateTime.Today;

            CustomersTable.Rows.SuppressChangeNotifications = true;
            BillCodesTable.Rows.SuppressChangeNotifications = true;
            SalesTaxCodes.SuppressChangeNotifications = true;
            _receiptLoadingTable.Rows.SuppressChangeNotifications = true;

            await CustomersTable.PrepareWahooQueryAndReadResults("SELECT * FROM Customers");
            await BillCodesTable.PrepareWahooQueryAndReadResults("SELECT * FROM BillingCodes WHERE BillCodeType IN ('Cash Receipting', 'Sales Tax')");
            SalesTaxCodes.Clear();
            // The "No Sales Tax" entry is always first in the list, so the picker can offer an
            // explicit choice of no tax. Saving treats it the same as null.
            SalesTaxCodes.Add(_noSalesTaxCode);
            SalesTaxCodes.AddRange(BillCodesTable.Rows.Where(bc => string.Equals(bc.BillCodeType, "Sales Tax", StringComparison.OrdinalIgnoreCase)));
            // Each receipt is rebuilt as one row per journal by summing the BNK line amounts.
            // Lines that differ in a grouped column, such as Description, split into separate
            // rows.
            string query =
                $"SELECT JrnlNbr, EffDate, SUM(COALESCE(Amount, 0)) AS Amount, CustomerCode, Description, TicketNbr, CheckNbr, Memo, PostBy, Taxable " +
                $"FROM GLTrans WHERE SOE = 'CRJ' AND SOEType = 'BNK' AND EffDate >= '{LoadStartDate:s}' AND EffDate <= '{LoadEndDate:s}' " +
                "GROUP BY JrnlNbr, EffDate, CheckNbr, CustomerCode, Description, TicketNbr, Memo, PostBy, Taxable ORDER BY JrnlNbr DESC";

            await _receiptLoadingTable.PrepareWahooQueryAndReadResults(query, "GLTrans");

            DataGridEndUpdate();
            _receiptLoadingTable.Rows.SuppressChangeNotifications = false;
            SalesTaxCodes.SuppressChangeNotifications = false;
            BillCodesTable.Rows.SuppressChangeNotifications = false;
            CustomersTable.Rows.SuppressChangeNotifications = false;
            await SetCurrentItem(_receiptLoadingTable.Rows.FirstOrDefault(rg => rg.JrnlNbr == currentItemJournalNbr));
            HideBusy();
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "Unable to refresh records.");
            WpfMessageBox.Show(WpfWindow!, "Unable to refresh records.", "Refresh Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
            HideBusy(true);
        }
    }

    /// <summary>
    /// Uses <see cref="MaintenanceViewModel.OnReloadRecordAsync"/>.<br />
    /// When the current receipt is selected from the UI, the GLTran records for the receipt are loaded.
    /// Suspends change notifications for the wahoo table to avoid slow loading times while records are
    /// loaded into the table. <br />
    /// Reloads all of the receipt line accounts and resets the values of the debit and credit account IDs in the receipt lines.
    /// </summary>
    public override async Task OnReloadRecordAsync(JournalForCashReceipt? receipt)
    {
        // A new receipt has no database lines to load. Reloading it would wipe the lines that were
        // entered.
        if (receipt == null || receipt.IsNewRecord())
            return;

        try
        {
            ShowBusy("Refreshing Record");
            this.WahooTableConfiguration(receipt.ReceiptTransTable);
            receipt.ReceiptTransTable.Rows.SuppressChangeNotifications = true;
            string query =
                $"SELECT JrnlNbr, EffDate, Qty, Rate, Amount, JobTypeCode, Description, Memo, Taxable, TransactionId, Flag2, Acct1, Acct2, Acct3, Acct4, Acct5, Acct6, Acct7, Acct8, TicketNbr, CheckNbr, CustomerCode, PostBy, ExtraString1, InvCode2, FACode, DocumentLink " +
                $"FROM GLTrans WHERE JrnlNbr = {receipt.JrnlNbr} AND SOE = 'CRJ' AND SOEType = 'BNK'";
            await receipt.ReceiptTransTable.PrepareWahooQueryAndReadResults(query, "GLTrans");

            if (receipt.Taxable == true)
            {
                // The receipt's sales tax code is recovered by matching a loaded line's
                // JobTypeCode against the known tax codes. If none match, the result is null.
                receipt.SalesTaxCode = SalesTaxCodes.FirstOrDefault(bc => receipt.ReceiptTransTable.Rows.Any(line => string.Equals(bc.BillCode, line.JobTypeCode)))?.BillCode;
            }

            foreach (CashReceiptLine line in receipt.ReceiptTransTable.Rows)
            {
                // Only the stored account segments are mapped back, and they become the credit
                // account. If _glAcctData is null, the account id stays null.
                line.CreditAcctId = _glAcctData?.GetAccountId(line.Acct1, line.Acct2, line.Acct3, line.Acct4, line.Acct5, line.Acct6, line.Acct7, line.Acct8);
                // -999 marks a line as loaded rather than newly entered. ValidateAccountsById then
                // skips the debit checks, and a save treats the receipt as a memo-only update.
                line.DebitAcctId = -999;
                // KeepForUpdate marks the loaded rows as existing, so a later UpdateAsync updates
                // them rather than inserting them again.
                line.WahooModified = WahooRecordStatus.KeepForUpdate;
            }

            receipt.Memo = receipt.ReceiptTransTable.Rows.FirstOrDefault()?.Memo;
            receipt.WahooModified = WahooRecordStatus.KeepForUpdate;
            receipt.ReceiptTransTable.Rows.SuppressChangeNotifications = false;
            UpdateToolbarButtonStates();
            await base.OnReloadRecordAsync(receipt!);
            HideBusy();
        }
        catch (Exception ex)
        {
            State = "Search";
            _logger?.LogError(ex, "Cannot refresh the current record because it was not found.");
            WpfMessageBox.Show(WpfWindow!, "Cannot refresh the current record because it was not found.", "Refresh Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
            HideBusy(true);
        }
    }

    /// <summary>
    /// Uses <see cref="MaintenanceViewModel.OnSaveChangesAsync"/>.<br />
    /// Validates a receipt and all its details before saving to the database.
    /// </summary>
    /// <param name="stayOnRecord">True forces the <see cref="MaintenanceViewModel.CurrentItem"/> to be set to the saved receipt.</param>
    /// <returns>True when the save is successful.</returns>
    public override async Task<bool> OnSaveChangesAsync(JournalForCashReceipt receipt, bool showSuccessMessage = true, bool stayOnRecord = false)
    {
        int newLineEarnOpUnit = 100;
        if (receipt == null)
            return false;

        StaticCode.DateCheckResult resultEffDate = StaticCode.ValidateEffDate(receipt.EffDate);
        if (resultEffDate == StaticCode.DateCheckResult.BeforeFiscalYear || resultEffDate == StaticCode.DateCheckResult.BeforeLastReconciliation || resultEffDate == StaticCode.DateCheckResult.Error)
        {
            WpfMessageBox.Show(WpfWindow!, "The effective date must be on or after the current fiscal year start date.",
                "Effective date before current fiscal year", MessageBoxButton.OK, MessageBoxImage.Error);

            return false;
        }

        if (receipt.ReceiptTransTable.Rows.Count == 0)
        {
            WpfMessageBox.Show(WpfWindow!, "The receipt must have at least one line before saving.",
                "No receipt lines added", MessageBoxButton.OK, MessageBoxImage.Error);
            return false;
        }

        if (string.IsNullOrEmpty(receipt.Description))
        {
            _ = WpfMessageBox.Show(WpfWindow!, "The 'Received From' field must be filled before saving.", "No customer name added", MessageBoxButton.OK, MessageBoxImage.Error);
            return false;
        }

        if (!receipt.ReceiptTransTable.Rows.All(line => ValidateAccountsById(line.DebitAcctId, line.CreditAcctId, true)))
            return false;

        // A receipt whose lines all carry the -999 debit marker was loaded from the database. On
        // such a receipt a save only rewrites the memo: no journal number, no reversing lines and
        // no tax recalculation.
        bool memoUpdate = receipt.ReceiptTransTable.Rows.All(an => an.DebitAcctId == -999);

        if (!memoUpdate)
        {
            if (receipt.SalesTaxBillCode == null || receipt.SalesTaxBillCode == _noSalesTaxCode)
            {
                if (receipt.ReceiptTransTable.Rows.Any(line => line.Taxable == true)
                    && WpfMessageBox.Show(WpfWindow!, "There are taxable line items, but no sales tax is selected for this receipt. Would you like to save anyway without adding sales tax?",
                        "No sales tax selected", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                {
                    return false;
                }
            }
        }

        try
        {
            ShowBusy("Saving Receipt");
            DataGridBeginUpdate();
            receipt.ReceiptTransTable.Rows.SuppressChangeNotifications = true;

            if (!memoUpdate)
            {
                foreach (BillingCodes billCode in BillCodesTable.Rows.Where(bc => string.Equals(bc.BillCodeType, "Sales Tax", StringComparison.OrdinalIgnoreCase)))
                {
                    // Sales tax lines from an earlier save attempt are removed first, so that a
                    // repeated save recomputes the tax instead of stacking a second tax line.
                    receipt.ReceiptTransTable.Rows.RemoveRange(receipt.ReceiptTransTable.Rows.Where(row => billCode.BillCode.Equals(row.JobTypeCode)).ToList());
                }

                foreach (CashReceiptLine line in receipt.ReceiptTransTable.Rows)
                {
                    if (line.Amount == null)
                    {
                        // A line with no Amount is priced as Qty * Rate, with a null Qty or Rate
                        // counted as zero. For example, 3 * 12.345 = 37.035 is rounded away from
                        // zero to 37.04.
                        decimal decimalValue = line.Qty!.GetValueOrDefault() * line.Rate!.GetValueOrDefault();
                        line.Amount = Math.Round(decimalValue, 2, MidpointRounding.AwayFromZero);
                    }
                }
            }

            if (receipt.SalesTaxBillCode != null && receipt.SalesTaxBillCode != _noSalesTaxCode)
            {
                // Sales tax is added only when every line carries a real debit account; lines
                // loaded from the database hold the -999 marker, so a reloaded receipt gets no new
                // tax line here.
                if (receipt.ReceiptTransTable.Rows.All(an => an.DebitAcctId != -999))
                {

                    decimal taxableAmount = receipt.ReceiptTransTable.Rows.Where(row => row.Taxable == true).Sum(row => row.Amount ?? 0);
                    // AddReceiptLine sets SelectedLine to the new row, and the following lines
                    // depend on that. It returns early unless IsAdding, and SelectedLine then
                    // stays on whichever line was selected before.
                    AddReceiptLine();

                    SelectedLine.JobTypeCode = receipt.SalesTaxBillCode.BillCode;
                    SelectedLine.LineDescription = receipt.SalesTaxBillCode.Description ?? string.Empty;
                    // PriceEach is taken as a percentage, divided by newLineEarnOpUnit (100).
                    // Taxable lines totalling 250.00 at a PriceEach of 6 give 250.00 * 6 / 100 =
                    // 15.00. The result is not rounded, unlike the Qty * Rate amounts above.
                    SelectedLine.Amount = receipt.SalesTaxBillCode.PriceEach == null ? null : taxableAmount * receipt.SalesTaxBillCode.PriceEach.Value / newLineEarnOpUnit; // this value should be the total amount of taxable lines multiplied by the sales tax
                    SelectedLine.DebitAcctId = receipt.SalesTaxBillCode.DebitAccountId;
                    SelectedLine.CreditAcctId = receipt.SalesTaxBillCode.CreditAccountId;
                }
            }

            if (!memoUpdate)
            {
                // A new journal number is taken from the locked SOE control for every full save.
                // This happens before the lines are stamped, so the original lines and the
                // reversing lines share one number.
                receipt.JrnlNbr = await CogMsdbHelpers.GetNextSoeControlUpdateLocked(WahooConnection, "CRJ", 0);
            }

            int jrnlLineNbr = 1;
            DateTime runDateTime = DateTime.Today;

            // Reversing lines are added to Rows inside this foreach. This is safe only if the
            // table's row collection allows adding during enumeration; otherwise the loop throws
            // at the next step.
            foreach (CashReceiptLine line in receipt.ReceiptTransTable.Rows)
            {
                line.Memo = receipt.Memo;
                if (!memoUpdate)
                {
                    line.JrnlNbr = receipt.JrnlNbr;
                    line.EffDate = receipt.EffDate;
                    line.PostDate = runDateTime;
                    line.PostBy = receipt.PostBy;
                    line.Description = receipt.Description;
                    line.CustomerCode = receipt.CustomerCode;
                    line.CheckNbr = receipt.CheckNbr;
                    line.TicketNbr = receipt.TicketNbr;
                    line.Taxable = receipt.Taxable;

                    // Each receipt line gets a mirrored reversing line. That line posts to the
                    // credit account, and the original line is then re-pointed at the debit
                    // account. Line numbers alternate, so the first pair is numbered 1 and 2.
                    CashReceiptLine revLine = line.CreateRevLine();
                    revLine.SetAccountNumber(_glAcctData?.GetGlAcctsFromId(line.CreditAcctId));
                    revLine.JrnlLine = jrnlLineNbr++;

                    receipt.ReceiptTransTable.Rows.Add(revLine);
                    line.SetAccountNumber(_glAcctData?.GetGlAcctsFromId(line.DebitAcctId));
                    line.JrnlLine = jrnlLineNbr++;
                }
            }

            await receipt.ReceiptTransTable.UpdateAsync();

            // The receipt total sums only the BNK-typed rows. It is computed after UpdateAsync, so
            // it reflects the lines as written.
            receipt.Amount = receipt.ReceiptTransTable.Rows.Where(wh => string.Equals(wh.SOEType, "BNK", StringComparison.CurrentCultureIgnoreCase)).Sum(row => row.Amount ?? 0);
            receipt.CustomersList = null;
            receipt.SalesTaxCodesList = null;
            receipt.WahooModified = WahooRecordStatus.KeepForUpdate;

            _receiptLoadingTable.Rows.SortDescending(st => st.JrnlNbr);
            await OnReloadRecordAsync(receipt);
            receipt.ReceiptTransTable.Rows.SuppressChangeNotifications = false;
            // One EndUpdate pairs with DataGridBeginUpdate at the start of the save, and the other,
            // made only when adding, with the BeginUpdate left open by OnAddAsync.
            DataGridEndUpdate();
            if (IsAdding) DataGridEndUpdate();

            _holdPreviousRecord = null;
            IsAdding = false;
            OnPropertyChanged(nameof(CanEditTotal));

            if (stayOnRecord)
                await SetCurrentItem(receipt);

            if (showSuccessMessage)
                await ShowSaveConfirmationAsync(base.WpfWindow, "The changes made to this receipt have been saved successfully.", "Changes saved successfully", MenuId.CashReceipting);

            UpdateToolbarButtonStates();
            HideBusy(true);

            if (!memoUpdate && WpfMessageBox.Show(WpfWindow!, "Print a receipt?", "Print Receipt", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                await PrintReceiptAsync();
            return true;
        }
        catch (Exception ex)
        {
            State = "Search";
            HideBusy(true);
            _logger?.LogError(ex, "Error saving the record.");
            WpfMessageBox.Show(WpfWindow!, "There was an issue saving the record.", "Save Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
            return false;
        }
    }

    /// <summary>
    /// Uses <see cref="MaintenanceViewModel.OnLoadedAsync"/>.<br />
    /// Configures the wahoo tables used for loading the records and refreshes the view.
    /// </summary>
    public override async Task OnLoadedAsync(object passed)
    {
        if (_glAcctData == null)
        {
            WpfMessageBox.Show(WpfWindow!, " No GL Accounts data found. Window unable to open.", "GL Accounts Not Found", MessageBoxButton.OK, MessageBoxImage.Warning);
            IsLoadedCompleted = true;
            WpfWindow!.Close();
            return;
        }
        try
        {
            await base.OnLoadedAsync(passed);
            RefreshUserSecurityRights(MenuId.CashReceipting);
            this.WahooTableConfiguration(_receiptLoadingTable);
            this.WahooTableConfiguration(CustomersTable);
            this.WahooTableConfiguration(BillCodesTable);
            GridItemsSource = _receiptLoadingTable.Rows;
            await OnRefreshAsync(false);
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "Unable to load Cash Receipting.");
            WpfMessageBox.Show(WpfWindow!, "Unable to load Cash Receipting.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
        }
    }

    #endregion Overrides
}
