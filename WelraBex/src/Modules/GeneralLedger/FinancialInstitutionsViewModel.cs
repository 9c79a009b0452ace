/*
 * Backs a WPF maintenance window for bank account records, each of which carries a child table
 * mapping funds to general ledger accounts. OnLoadedAsync configures the tables and calls
 * OnRefreshAsync, which loads GL data, funds and bank accounts, then fills each account's map
 * table and appends a row for any fund it lacks. The add, cancel, save, delete and reload
 * overrides keep the parent row and its map rows in step, and delete wraps both in one
 * transaction. Keyboard shortcuts route to the base commands, and a separate command copies stored
 * direct deposit name/value pairs onto the current record's ACH fields.
 */
using BlackBoxEmail;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Controllers;
using Galteza.Data.Enums;
using Galteza.Data.Tables;
using WelraBex.Common;
using SharedCode;
using System;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
using System.Windows;
using WahooORM;

namespace WelraBex.Modules.GeneralLedger;

public partial class FinancialInstitutionsViewModel(ILogger<FinancialInstitutionsViewModel> logger, GlAcctData pglAcctData) : CogMaintBaseViewModel<BankAccountInfo>
{
    /// <summary>
    /// Every use goes through ?., so the null passed by the parameterless constructor only silences
    /// logging.
    /// </summary>
    private readonly ILogger<FinancialInstitutionsViewModel> _logger = logger;
    /// <summary>
    /// Supplies GL accounts by id and the account control settings. It is loaded in OnRefreshAsync
    /// and must be loaded before funds and maps are resolved.
    /// </summary>
    private readonly GlAcctData _glAcctData = pglAcctData;
    /// <summary>
    /// Filled by OnRefreshAsync. AddBankAccountMapLinks iterates it, so map links depend on a
    /// refresh having run first.
    /// </summary>
    private readonly WahooTable<Funds> _fundTable = [];

    /// <summary>
    /// Reassigned on every refresh from the "Payroll Direct Deposit" section, so it is not
    /// readonly. Its row count drives ShowImportButton.
    /// </summary>
    private WahooTable<NamedPair> _oldDirectDepositSettingsTable = [];

    private readonly WahooTable<BankAccountInfo> _bankAccountInfoTable = [];
    /// <summary>
    /// Holds the record that was current when Add began, so OnCancelAddAsync can return to it. Save
    /// clears it.
    /// </summary>
    private BankAccountInfo? _holdPreviousRecord;
    [ObservableProperty] private bool _showImportButton = true;
    [ObservableProperty] private AccountControlSettings? _accountControlSet;

    /// <summary>
    /// Passes null for both dependencies.
    /// </summary>
    public FinancialInstitutionsViewModel() : this(null!, null!) { }

    /// <summary>
    /// Runs ForceAcctControlUpdate before the switch, even for unmatched commands, so the window's
    /// account control is updated before any command executes.
    /// </summary>
    [RelayCommand]
    private void KeyboardShortcut(string command)
    {
        (WpfWindow as FinancialInstitutionsWindow)?.ForceAcctControlUpdate();
        // ToUpper makes matching case-insensitive: "alt+s" and "ALT+S" both save, and any other
        // string does nothing.
        switch (command.ToUpper())
        {
            case "ALT+E":
                FindCommand.Execute(null);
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

            case "ALT+R":
                RefreshCommand.Execute(null);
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
        }
    }

    /// <summary>
    /// Copies each stored name/value pair onto the matching property of CurrentItem. Keys not
    /// listed in the switch are ignored, and if a key repeats, the last pair's value wins.
    /// </summary>
    [RelayCommand]
    private async Task ImportExistingDirectDepositInfoAsync()
    {
        foreach (var nPair in _oldDirectDepositSettingsTable.Rows!)
        {
            if (CurrentItem is not null)
            {
                switch (nPair.KeyName)
                {
                    case "ReferenceCode":
                        CurrentItem.ReferenceCode = nPair.NPValue;
                        break;

                    case "ImmediateOrigin":
                        CurrentItem.ImmediateOrigin = nPair.NPValue;
                        break;

                    case "ImmediateDestination":
                        CurrentItem.ImmediateDestination = nPair.NPValue;
                        break;

                    case "ImmediateDestinationName":
                        CurrentItem.ImmediateDestinationName = nPair.NPValue;
                        break;

                    case "CompanyName":
                        CurrentItem.CompanyName = nPair.NPValue;
                        break;

                    case "ImmediateOriginName":
                        CurrentItem.ImmediateOriginName = nPair.NPValue;
                        break;

                    // The stored key names differ from the property names here and in the next
                    // three cases, for example CompanyRoutingNbr maps to RoutingNumber.
                    case "CompanyRoutingNbr":
                        CurrentItem.RoutingNumber = nPair.NPValue;
                        break;

                    case "CompanyAcctNbr":
                        CurrentItem.AccountNumber = nPair.NPValue;
                        break;

                    case "CompanyId":
                        CurrentItem.CompanyIdentification = nPair.NPValue;
                        break;

                    case "CompanyDiscretionaryData":
                        CurrentItem.CompanyDiscretionaryData = nPair.NPValue;
                        break;

                    case "OrigDFIId":
                        CurrentItem.OriginatingDfiIdentification = nPair.NPValue;
                        break;

                    case "Include627":
                        // Only the exact string "1" gives true. "0", "true" or an empty value all
                        // give false.
                        CurrentItem.IncludeCreditEntry = (nPair.NPValue == "1");
                        break;

                    case "RouteNbrOfACHOperator":
                        CurrentItem.RoutingNumberOfAchOperator = nPair.NPValue;
                        break;
                }
            }
        }
        await _oldDirectDepositSettingsTable.UpdateAsync(0);
        // The import only changes the in-memory record. The user still has to save for the values
        // to reach BankAccountInfo.
        WpfMessageBox.Show(WpfWindow, "The existing ACH settings have been successfully added to this bank account." + Environment.NewLine + "Please verify the ACH settings are accurate and then click on the Save and close button to save the changes.", "Imported ACH settings", icon: MessageBoxImage.Information);
    }

    /// <summary>
    /// Walks every loaded fund and adds a new map row, flagged Add, for each fund the account's map
    /// table does not already contain. The row's filters limit the account picker to that fund's
    /// number. A null account or null map table adds nothing.
    /// </summary>
    private void AddBankAccountMapLinks(BankAccountInfo bankAccount)
    {
        foreach (var fund in _fundTable.Rows!)
        {
            if (bankAccount?.BankToAccountMapTable is not null && !bankAccount.BankToAccountMapTable.Rows!.Any(fd => fd.FundId == fund.FundId))
            {
                var map = bankAccount.BankToAccountMapTable.Rows!.FirstOrDefault(fd => fd.FundId.Equals(fund.FundId));
                if (map is not null)
                {
                    map.FundId = fund.FundId;
                    map.WahooModified = WahooRecordStatus.Update;
                }
                else
                {
                    var mapExt = bankAccount.BankToAccountMapTable.NewRow()!;
                    mapExt.BankAccountInfoId = bankAccount.BankAccountInfoId;
                    mapExt.FundId = fund.FundId;
                    mapExt.WahooModified = WahooRecordStatus.Add;
                    mapExt.LinkedFund = fund;
                    // Uses the same filter shape OnRefreshAsync and OnReloadRecordAsync build for
                    // loaded rows, so new and existing rows filter alike.
                    mapExt.Filters = new FilterSettings() { ExcludeRetired = false, ValidAccountTypes = "A", ValidFund = [fund.FundNumber] };
                }
            }
        }
    }

    /// <summary>
    /// Returns true when ACH is unused or valid, and warns and returns false otherwise.
    /// </summary>
    private bool VerifyAchSettings(BankAccountInfo bankAccount)
    {
        // All ten ACH fields empty means ACH is not configured for this account, so it passes
        // without further checks.
        if (string.IsNullOrEmpty(bankAccount.ImmediateDestination) &&
           string.IsNullOrEmpty(bankAccount.ImmediateDestinationName) &&
           string.IsNullOrEmpty(bankAccount.ImmediateOrigin) &&
           string.IsNullOrEmpty(bankAccount.ImmediateOriginName) &&
           string.IsNullOrEmpty(bankAccount.ReferenceCode) &&
           string.IsNullOrEmpty(bankAccount.RoutingNumberOfAchOperator) &&
           string.IsNullOrEmpty(bankAccount.CompanyName) &&
           string.IsNullOrEmpty(bankAccount.CompanyIdentification) &&
           string.IsNullOrEmpty(bankAccount.CompanyDiscretionaryData) &&
           string.IsNullOrEmpty(bankAccount.OriginatingDfiIdentification))
        {
            return true;
        }

        // Once any ACH field is filled, the operator routing number must be exactly 8 characters.
        // For example, "12345678" passes, while "1234567", or an empty value with only CompanyName
        // set, fails.
        if (string.IsNullOrEmpty(bankAccount.RoutingNumberOfAchOperator) || bankAccount.RoutingNumberOfAchOperator.Length != 8)
        {
            WpfMessageBox.Show(WpfWindow, "Invalid Routing Number of ACH Operator. " + Environment.NewLine + "The Routing Number of ACH Operator must be an 8 digit routing number.", "ACH Validation", icon: MessageBoxImage.Warning);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Extends the base check so that edits made only to map rows also count as pending changes on
    /// the bank account.
    /// </summary>
    public override bool CheckIfWahooRecordHasPendingChanges(WahooRecord record)
    {
        if (base.CheckIfWahooRecordHasPendingChanges(record))
        {
            return true;
        }

        // An account whose map table is null falls through and reports no pending changes beyond
        // the base check.
        if (record is BankAccountInfo { BankToAccountMapTable: not null } account)
        {
            return account.BankToAccountMapTable.Rows!.Any(account => account.HasPendingChanges());
        }

        return false;
    }

    /// <summary>
    /// Starts a new bank account. The current record is kept in _holdPreviousRecord, and a
    /// pending-changes check that returns true abandons the add before anything is created.
    /// </summary>
    public override async Task OnAddAsync()
    {
        try
        {
            State = "New";
            _holdPreviousRecord = CurrentItem;
            if (await DoCheckIfWahooRecordHasPendingChanges(_holdPreviousRecord))
            {
                return;
            }

            // Begins a grid update that OnCancelAddAsync or OnSaveChangesAsync ends with
            // DataGridEndUpdate.
            DataGridBeginUpdate();
            CurrentItem = _bankAccountInfoTable.NewRow();
            if (!CurrentItem.IsNewRecord())
            {
                return;
            }

            CurrentItem.BankToAccountMapTable = [];
            WahooTableConfiguration(CurrentItem.BankToAccountMapTable);
            // The new record has no BankAccountInfoId yet, so the map query filters on MapId=0
            // instead. AddBankAccountMapLinks then appends one Add row per fund.
            await CurrentItem.BankToAccountMapTable.PrepareWahooQueryAndReadResults("select * from BankToAccountMap where MapId=0", "BankToAccountMap");
            AddBankAccountMapLinks(CurrentItem);
            IsAdding = true;
            CurrentItem.WahooModified = WahooRecordStatus.Add;
        }
        catch (Exception err)
        {
            _logger?.LogError(err, "An error occurred while trying to create a new Bank Account.");
            WpfMessageBox.Show(WpfWindow, "An error occurred while trying to create a new Bank Account. Please try again.", "Unable To Create New Bank Account", icon: MessageBoxImage.Error, details: err);
        }
    }

    /// <summary>
    /// Does nothing unless the record has a map table and the user confirms. It then reverts the
    /// map rows and the record, and returns to the record held when Add began.
    /// </summary>
    public override async Task OnCancelAddAsync(BankAccountInfo? param)
    {
        try
        {
            if (param?.BankToAccountMapTable is null ||
                 !await ShowCancelConfirmationAsync(WpfWindow, "Are you sure you want to cancel?", "WelraBex", MenuId.Capital))
            {
                return;
            }

            foreach (var account in param.BankToAccountMapTable.Rows!)
            {
                // Only rows whose flags include Modified are undone. Rows that are unchanged are
                // left as they are.
                if (account.WahooModified.HasFlag(WahooRecordStatus.Modified))
                {
                    param.BankToAccountMapTable.UndoRow(account);
                }
            }
            this.UndoTableChanges(_bankAccountInfoTable, param, true);

            DataGridEndUpdate();
            await SetCurrentItem(_holdPreviousRecord);
            _holdPreviousRecord = null;
            await base.OnCancelAddAsync(param);
        }
        catch (Exception err)
        {
            _logger?.LogError(err, "There was an issue with canceling the new Bank Account.");
            WpfMessageBox.Show(WpfWindow, "There was an issue with canceling the new Bank Account.", "Cancel Error", icon: MessageBoxImage.Error, details: err);
        }
    }

    /// <summary>
    /// Has three paths. An unsaved new record is dropped locally without touching the database. A
    /// record with pending edits is refused. Otherwise, if the in-use check passes, the record is
    /// deleted inside a transaction.
    /// </summary>
    public override async Task OnDeleteAsync(BankAccountInfo? param)
    {
        if (param is null)
        {
            return;
        }
        ShowBusy("Deleting Bank Account");
        if (!await ShowDeleteConfirmationAsync(WpfWindow, "Are you sure you want to delete the selected item?", "WelraBex", MenuId.Capital))
        {
            HideBusy(false);
            return;
        }
        // A record still flagged Add has never been written, so deleting its row locally and
        // moving to the first record is enough.
        if (param.WahooModified.HasFlag(WahooRecordStatus.Add))
        {
            _bankAccountInfoTable.DeleteRow(param);
            await OnFirstAsync();
            IsAdding = param.WahooModified.HasFlag(WahooRecordStatus.Add);
            HideBusy(false);
            return;
        }

        if (CheckIfWahooRecordHasPendingChanges(param))
        {
            HideBusy(false);
            WpfMessageBox.Show(WpfWindow, "Unable to delete, the Bank Account you are deleting has been modified.", "Issue Deleting Bank Account", icon: MessageBoxImage.Error, details: null);
            return;
        }

        ShowBusy("Verifying the customer is not being used");
        // When the id is still referenced elsewhere, the delete stops here and the transaction is
        // never begun.
        if (await CheckIfItemExistsAsync(param.BankAccountInfoId.ToString(), DataTypesToVerify.BankAccountInfoId, WahooConnection, WpfWindow!))
        {
            HideBusy();
            return;
        }

        int transId = await WahooConnection.TransactionMaintAsync(action: TransactionActionEnum.Begin);
        try
        {
            if (param.BankToAccountMapTable is null)
            {
                throw new NullReferenceException();
            }

            // Map rows are deleted and written before the parent row, so no map row is left
            // pointing at a removed bank account.
            foreach (var bankAccountMap in param.BankToAccountMapTable.Rows!)
            {
                param.BankToAccountMapTable.DeleteRow(bankAccountMap);
            }

            param.BankToAccountMapTable.PortalInterfaceCalls = WahooConnection;
            await param.BankToAccountMapTable.UpdateAsync(transId);
            param.BankToAccountMapTable.PortalInterfaceCalls = WahooConnection;

            _bankAccountInfoTable.DeleteRow(param);

            // The table's connection is swapped to WahooConnection for the transactional update
            // and restored afterwards.
            var oldConn = _bankAccountInfoTable.PortalInterfaceCalls;
            _bankAccountInfoTable.PortalInterfaceCalls = WahooConnection;
            await _bankAccountInfoTable.UpdateAsync(transId);
            _bankAccountInfoTable.PortalInterfaceCalls = oldConn;

            await WahooConnection.TransactionMaintAsync(transId, TransactionActionEnum.Commit);

            State = "Search";
            GridItemsSource = _bankAccountInfoTable.Rows!;
            await OnFirstAsync();
            IsAdding = CurrentItem?.WahooModified.HasFlag(WahooRecordStatus.Add) ?? false;
        }
        catch (Exception err)
        {
            // Any failure between Begin and Commit rolls back both the map deletions and the
            // account deletion.
            await WahooConnection.TransactionMaintAsync(transId, action: TransactionActionEnum.RollBack);
            _logger?.LogError(err, "There was an issue deleting the selected Bank Account.");
            WpfMessageBox.Show(WpfWindow, "There was an issue deleting the selected Bank Account. Please try again.", "Issue Deleting Bank Account", icon: MessageBoxImage.Error, details: err);
        }
        finally
        {
            HideBusy();
        }
        HideBusy();
    }

    /// <summary>
    /// Reloads everything. The current record's id is remembered first so that the same account can
    /// be reselected after the tables are rebuilt.
    /// </summary>
    public override async Task OnRefreshAsync(bool reload)
    {
        try
        {
            ShowBusy("Loading Bank Accounts.");
            var currentItemId = CurrentItem?.BankAccountInfoId;
            // Returning true aborts the refresh. The finally block still hides the busy indicator.
            if (await DoCheckIfWahooRecordHasPendingChanges(CurrentItem))
            {
                return;
            }
            await base.OnRefreshAsync(reload);

            if (_glAcctData is null)
            {
                throw new NullReferenceException();
            }

            await _glAcctData.LoadDataAsync(WahooConnection);
            await _fundTable.PrepareWahooQueryAndReadResults("select * from Funds");

            // Sets each fund's FundNumber from its linked GL account. For example, a fund whose
            // AccountLink resolves to an account with Acct1 "10" gets FundNumber "10". An
            // unresolved link keeps the existing value.
            foreach (var fund in _fundTable.Rows!)
            {
                var acct = _glAcctData.GetGlAcctsFromId(fund.AccountLink);
                if (acct is not null)
                {
                    fund.FundNumber = acct.Acct1;
                }
            }

            await _bankAccountInfoTable.PrepareWahooQueryAndReadResults("select * from BankAccountInfo", "BankAccountInfo");

            // Each account gets a fresh map table. Missing fund links are added, and then every
            // row is resolved.
            foreach (BankAccountInfo bnkAcct in _bankAccountInfoTable.Rows!)
            {
                bnkAcct.BankToAccountMapTable = [];
                WahooTableConfiguration(bnkAcct.BankToAccountMapTable);
                await bnkAcct.BankToAccountMapTable.PrepareWahooQueryAndReadResults("select * from BankToAccountMap where BankAccountInfoId = " + bnkAcct.BankAccountInfoId.ToString(), "BankToAccountMap");
                AddBankAccountMapLinks(bnkAcct);

                foreach (BankToAccountMap map in bnkAcct.BankToAccountMapTable.Rows!)
                {
                    // Map rows with no fund are deleted instead of resolved. The UpdateAsync below
                    // writes these deletions along with any rows AddBankAccountMapLinks added.
                    if (map.FundId is null)
                    {
                        bnkAcct.BankToAccountMapTable.DeleteRow(map);
                        continue;
                    }
                    var acct = _glAcctData.GetGlAcctsFromId(map.AccountId);
                    map.GlAccount = acct;
                    map.LinkedFund = _fundTable.Rows!.FirstOrDefault(fd => fd.FundId == map.FundId);
                    // ValidFund is set only when the linked fund has a number. Otherwise the
                    // filter carries just the account-type and retired settings.
                    var filters = new FilterSettings() { ExcludeRetired = false, ValidAccountTypes = "A" };
                    if (map.LinkedFund?.FundNumber is not null)
                    {
                        filters.ValidFund = [map.LinkedFund.FundNumber];
                    }
                    map.Filters = filters;
                }
                await bnkAcct.BankToAccountMapTable.UpdateAsync();
            }

            RefreshUserSecurityRights(MenuId.Capital);
            _oldDirectDepositSettingsTable = await NamedPairController.GetSection("Payroll Direct Deposit", WahooConnection);
            ShowImportButton = _oldDirectDepositSettingsTable.Rows.Count > 0;
            AccountControlSet = _glAcctData.AccountCtrlSettings;
            GridItemsSource = _bankAccountInfoTable.Rows!;
            // FirstOrDefault gives null when the previously selected account no longer exists, for
            // example after another user deletes it.
            await SetCurrentItem(_bankAccountInfoTable.Rows!.FirstOrDefault(fd => fd.BankAccountInfoId == currentItemId));
            await base.OnRefreshAsync(false);
        }
        catch (Exception err)
        {
            _logger?.LogError(err, "There was an issue with loading the Bank Accounts.");
            WpfMessageBox.Show(WpfWindow, "There was an issue with loading the Bank Accounts.", "Load Error", icon: MessageBoxImage.Error, details: err);
        }
        finally
        {
            HideBusy();
        }
    }

    /// <summary>
    /// Re-reads one account and rebuilds its map table the same way OnRefreshAsync does. The base
    /// reload runs at the end whichever path is taken.
    /// </summary>
    public override async Task OnReloadRecordAsync(BankAccountInfo? param)
    {
        try
        {
            if (param is null)
            {
                return;
            }
            await _bankAccountInfoTable.RefreshRow(param, "select * from BankAccountInfo");
            param.BankToAccountMapTable = [];
            WahooTableConfiguration(param.BankToAccountMapTable);
            await param.BankToAccountMapTable.PrepareWahooQueryAndReadResults("select * from BankToAccountMap where BankAccountInfoId = " + param.BankAccountInfoId.ToString(), "BankToAccountMap");
            AddBankAccountMapLinks(param);
            foreach (BankToAccountMap map in param.BankToAccountMapTable.Rows!)
            {
                if (!map.FundId.HasValue)
                {
                    param.BankToAccountMapTable.DeleteRow(map);
                    continue;
                }
                var acct = _glAcctData?.GetGlAcctsFromId(map.AccountId);
                map.GlAccount = acct;
                map.LinkedFund = _fundTable.Rows!.FirstOrDefault(fd => fd.FundId == map.FundId);
                var filters = new FilterSettings() { ExcludeRetired = false, ValidAccountTypes = "A" };
                if (map.LinkedFund?.FundNumber is not null)
                {
                    filters.ValidFund = [map.LinkedFund.FundNumber];
                }
                map.Filters = filters;
            }

            if (param.BankToAccountMapTable is not null)
            {
                await param.BankToAccountMapTable.UpdateAsync();
            }
        }
        catch (WahooReadIndexNotFoundException)
        {
            if (param?.BankToAccountMapTable is not null)
            {
                await param.BankToAccountMapTable.DeleteRecords();
            }
            if (param is not null)
            {
                _bankAccountInfoTable.Rows!.Remove(param);
            }
        }
        catch (Exception err)
        {
            _logger?.LogError(err, "There was an issue reloading the customer record.");
            WpfMessageBox.Show(WpfWindow, "There was an issue reloading the customer record.", "Reload Error", icon: MessageBoxImage.Error, details: err);
        }
        await base.OnReloadRecordAsync(param);
    }

    /// <summary>
    /// Validates in order: the name, the map table, each map's account, then the ACH settings. Each
    /// failure warns and returns false without writing anything.
    /// </summary>
    public override async Task<bool> OnSaveChangesAsync(BankAccountInfo? param, bool showSuccessMessage, bool stayOnRecord)
    {
        ShowBusy("Saving changes to Bank Account");
        try
        {
            if (string.IsNullOrEmpty(param?.Name))
            {
                WpfMessageBox.Show(WpfWindow, "The Bank Account name was not entered." + Environment.NewLine + "Please make sure that the Bank Account name is entered.", "Cannot save", icon: MessageBoxImage.Warning);
                HideBusy(false);
                return false;
            }

            if (param.BankToAccountMapTable is null)
            {
                throw new NullReferenceException();
            }

            // An AccountId of 0 blocks the save and names the fund. A null AccountId is handled
            // differently below, where the map row is simply deleted.
            var invalidAccount = param.BankToAccountMapTable.Rows!.FirstOrDefault(fd => fd.AccountId == 0);
            if (invalidAccount is not null)
            {
                WpfMessageBox.Show(WpfWindow, "Invalid general ledger account selected for fund " + invalidAccount.LinkedFund?.FundNumber + ".", "Cannot save", icon: MessageBoxImage.Warning);
                HideBusy(false);
                return false;
            }

            if (!VerifyAchSettings(param))
            {
                HideBusy(false);
                return false;
            }

            DataGridBeginUpdate();
            // The bank account is written first so that a new record has its BankAccountInfoId
            // before the map rows are stamped with it.
            await _bankAccountInfoTable.UpdateAsync();

            foreach (BankToAccountMap map in param.BankToAccountMapTable!.Rows!)
            {
                // For example, a fund left without an account has its map row removed, while a
                // mapped fund's row takes the parent id.
                if (!map.AccountId.HasValue)
                {
                    param.BankToAccountMapTable.DeleteRow(map);
                }
                else
                {
                    map.BankAccountInfoId = param.BankAccountInfoId;
                }
            }
            await param.BankToAccountMapTable.UpdateAsync();
            if (showSuccessMessage)
            {
                await ShowSaveConfirmationAsync(WpfWindow, "The changes made to this Bank Account have been saved successfully.", "Changes saved successfully", MenuId.Capital);
            }
            IsAdding = false;
            _holdPreviousRecord = null;
            DataGridEndUpdate();
            DataGridEndUpdate();
            // Reloading replaces the map table with freshly read rows, links and filters.
            await OnReloadRecordAsync(param);
            // Raised so that delete availability is re-evaluated now that the record is no longer
            // a pending add.
            OnPropertyChanged(nameof(CanDeleteItem));
            if (stayOnRecord)
            {
                await SetCurrentItem(param);
            }
            HideBusy(false);
            return true;
        }
        catch (Exception err)
        {
            HideBusy();
            _logger?.LogError(err, "There was an issue with saving the changes made to this Bank Account.");
            WpfMessageBox.Show(WpfWindow, "There was an issue with saving the changes made to this Bank Account. Please try again.", "Save Error", icon: MessageBoxImage.Error, details: err);
            return false;
        }
    }

    /// <summary>
    /// The tables are configured before OnRefreshAsync, because the refresh reads into both of
    /// them.
    /// </summary>
    public override async Task OnLoadedAsync(object? passed)
    {
        try
        {
            await base.OnLoadedAsync(passed);
            State = "Search";
            WahooTableConfiguration(_bankAccountInfoTable);
            RefreshUserSecurityRights(MenuId.Capital);
            WahooTableConfiguration(_fundTable);
            await OnRefreshAsync(false);
            SearchWindowOnTop();
        }
        catch (Exception err)
        {
            HideBusy();
            _logger?.LogError(err, "Unable to load Financial Institutions.");
            WpfMessageBox.Show(WpfWindow, "Unable to load Financial Institutions.", "Load Error", icon: MessageBoxImage.Error, details: err);
        }
    }
}
