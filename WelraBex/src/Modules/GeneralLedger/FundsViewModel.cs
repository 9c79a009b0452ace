/*
 * Maintains fund records in a WPF maintenance window, each fund linked to general-ledger accounts
 * through the integer link properties of Funds. OnLoadedAsync configures _fundsTable, binds the
 * grid to its rows and calls OnRefreshAsync, which reloads the funds and the shared GlAcctData and
 * derives every FundNumber from the Acct1 segment of the fund's AccountLink account. Add,
 * cancel-add, save and delete overrides share _holdPreviousRecord and the
 * DataGridBeginUpdate/DataGridEndUpdate pairing, so an add must be ended by a save or a cancel.
 * DuplicateFundAsync copies the selected fund and its linked GL accounts under a new fund number
 * inside one database transaction. KeyboardShortcut maps Alt key strings to the base maintenance
 * commands.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CogUiFramework.Services;
using Microsoft.Extensions.Logging;
using Galteza.Data.Common;
using Galteza.Data.Tables;
using WelraBex.Common;
using SharedCode;
using WahooORM;
using Environment = System.Environment;

namespace WelraBex.Modules.GeneralLedger
{
    public partial class FundsViewModel : CogMaintBaseViewModel<Funds>
    {
        #region Class Variables
        /// <summary>
        /// The item that was current before OnAddAsync replaced it with a new row; OnCancelAddAsync
        /// restores it and a successful save or cancel clears it.
        /// </summary>
        private Funds _holdPreviousRecord;
        /// <summary>
        /// Shared GL account cache used to resolve link IDs to accounts; it stays null when only
        /// the parameterless constructor runs, so DuplicateFundAsync returns early and other
        /// callers use null-conditional access.
        /// </summary>
        private readonly GlAcctData _glAcctData;
        private readonly ILogger<FundsViewModel> _logger;
        /// <summary>
        /// In-memory fund rows; OnLoadedAsync makes its Rows collection the grid's items source, so
        /// reads into this table are what the grid shows.
        /// </summary>
        private readonly WahooTable<Funds> _fundsTable = new WahooTable<Funds>();
        
        /// <summary>
        /// Built up by ValidateRecord as a comma-separated list of failing field names;
        /// OnSaveChangesAsync shows it and then empties it.
        /// </summary>
        private string _invalidFields = string.Empty;

        #endregion Class Variables

        #region Public Properties
        /// <summary>
        /// Taken from GlAcctData.AccountCtrlSettings on refresh and after creating a fund account;
        /// its Account1Length caps the fund number length in validation and in the duplicate
        /// dialog.
        /// </summary>
        [ObservableProperty] private AccountControlSettings _accountControlSet;

        /// <summary>
        /// Recreated on each refresh with ExcludeRetired set, then narrowed to the current fund
        /// number through ValidFund.
        /// </summary>
        [ObservableProperty] private FilterSettings _filteredSettings;

        [ObservableProperty] private SynchronizedObservableCollection<ChartData> _activityChartSummary;
        /// <summary>
        /// False while a new fund is being added and true once a saved fund is shown or a save
        /// creates its fund account.
        /// </summary>
        [ObservableProperty] private bool _enableTabs;

        #endregion Public Properties

        #region Constructor

        /// <summary>
        /// The `: this()` chain runs the parameterless constructor first, so the toolbar exists
        /// before the logger and GL data are assigned.
        /// </summary>
        public FundsViewModel(ILogger<FundsViewModel> logger, GlAcctData pglAcctData) : this()
        {
            _logger = logger;
            _glAcctData = pglAcctData;
        }

        public FundsViewModel()
        {
            BindingDelay = 50;
            // DuplicateFundCommand is generated by the toolkit from DuplicateFundAsync; the `as`
            // cast leaves Icon null when the resource is missing or is not an ImageSource.
            CustomMaintToolbarButtons = new ObservableCollection<MaintToolbarButton>
            {
                new MaintToolbarButton
                {
                    Icon = Application.Current.Resources["CopyIcon"] as System.Windows.Media.ImageSource,
                    Command = DuplicateFundCommand,
                    LabelText = "Copy"
                }
            };
        }

        #endregion Constructor

        #region Public Commands

        /// <summary>
        /// Before dispatching, each account control on a FundsWindow gets ForceRecordUpdate, so the
        /// chosen command runs after those controls have updated the record; when the window is not
        /// a FundsWindow these calls are skipped.
        /// </summary>
        [RelayCommand]
        private void KeyboardShortcut(string command)
        {
            (WpfWindow as FundsWindow)?.AccruedPrAcctControl.ForceRecordUpdate();
            (WpfWindow as FundsWindow)?.ApAcctControl.ForceRecordUpdate();
            (WpfWindow as FundsWindow)?.DiscountsEarnedAcctControl.ForceRecordUpdate();
            (WpfWindow as FundsWindow)?.EmployerMatchAcctControl.ForceRecordUpdate();
            (WpfWindow as FundsWindow)?.EquRentalAcctControl.ForceRecordUpdate();
            (WpfWindow as FundsWindow)?.ExpenseClosingAcctControl.ForceRecordUpdate();
            (WpfWindow as FundsWindow)?.FuelAdjustAcctControl.ForceRecordUpdate();
            (WpfWindow as FundsWindow)?.FundBalanceAcctControl.ForceRecordUpdate();
            (WpfWindow as FundsWindow)?.PartsAdjustAcctControl.ForceRecordUpdate();
            (WpfWindow as FundsWindow)?.RevenueClosingAcctControl.ForceRecordUpdate();
            (WpfWindow as FundsWindow)?.RoadAdjustAcctControl.ForceRecordUpdate();
            (WpfWindow as FundsWindow)?.StateAdjustAcctControl.ForceRecordUpdate();
            (WpfWindow as FundsWindow)?.UndepositedFundsAcctControl.ForceRecordUpdate();
            // Matching is case-insensitive through ToUpper, so "alt+s" runs Save; any string not
            // listed does nothing beyond the control updates above.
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
        /// Copies the selected fund to a new fund number: asks for the number and description,
        /// finds or prepares the matching GL accounts under the new number, then writes accounts
        /// and fund in one transaction and refreshes.
        /// </summary>
        [RelayCommand]
        private async Task DuplicateFundAsync()
        {
            // Needs a selected fund to copy and the GL cache to resolve its accounts.
            if (CurrentItem == null || _glAcctData == null)
            {
                return;
            }
            try
            {
                var newFundNum = string.Empty;
                // Default description offered in the dialog and kept when the user leaves the
                // description blank.
                var newFundDesc = $"Copy of {CurrentItem.Description}";
                // If the window service does not return a FundDuplicateWindow, the copy is
                // abandoned.
                if (GaltezaWindowService.CogLoadWindow<FundDuplicateWindow>(WpfWindow, null) is FundDuplicateWindow FundDuplicateWin)
                {
                    // Existing fund numbers and the segment-one length limit are handed to the
                    // dialog; the limit is 0 when no account control settings are loaded.
                    FundDuplicateWin.ExistingFunds = _fundsTable.Rows
                        .Select(sel => sel.FundNumber).ToList();
                    FundDuplicateWin.MaxFundNumLength = AccountControlSet?.Account1Length ?? 0;
                    FundDuplicateWin.NewDescription.Text = newFundDesc;
                    FundDuplicateWin.ShowMainWindowButton = Visibility.Hidden;
                    FundDuplicateWin.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    FundDuplicateWin.SaveWindowPosition = false;
                    FundDuplicateWin.ShowMinimizeButton = false;
                    // ShowDialog returns a nullable bool, so only an explicit true continues; an
                    // empty new number also ends the copy.
                    if (FundDuplicateWin.ShowDialog() == true)
                    {
                        if (string.IsNullOrEmpty(FundDuplicateWin.NewFundNumber)) return;

                        newFundNum = FundDuplicateWin.NewFundNumber;
                        newFundDesc = !string.IsNullOrEmpty(FundDuplicateWin.NewFundDescription) ?
                            FundDuplicateWin.NewFundDescription : newFundDesc;
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    return;
                }

                // Keys are the IDs of the GL accounts the source fund links to, and values are
                // filled later with the matching account for the new fund. Indexer assignment
                // merges links that share an ID; for example, links 12, 40 and 40 leave two keys.
                var glAcctMap = new Dictionary<int, GLAccts?>();
                // AccountLink is not nullable and is always added, so the IN list built below is
                // never empty.
                glAcctMap[CurrentItem.AccountLink] = null;
                if (CurrentItem.PayrollCashLink != null) glAcctMap[(int)CurrentItem.PayrollCashLink] = null;
                if (CurrentItem.DiscountEarnedLink != null) glAcctMap[(int)CurrentItem.DiscountEarnedLink] = null;
                if (CurrentItem.AccruedPayrollLink != null) glAcctMap[(int)CurrentItem.AccruedPayrollLink] = null;
                if (CurrentItem.AccountsPayableLink != null) glAcctMap[(int)CurrentItem.AccountsPayableLink] = null;
                if (CurrentItem.EquipmentRentalLink != null) glAcctMap[(int)CurrentItem.EquipmentRentalLink] = null;
                if (CurrentItem.EmployerMatchLink != null) glAcctMap[(int)CurrentItem.EmployerMatchLink] = null;
                if (CurrentItem.AccountsPayableCashLink != null) glAcctMap[(int)CurrentItem.AccountsPayableCashLink] = null;
                if (CurrentItem.FundBalanceLink != null) glAcctMap[(int)CurrentItem.FundBalanceLink] = null;
                if (CurrentItem.ExpenseCreditLink != null) glAcctMap[(int)CurrentItem.ExpenseCreditLink] = null;
                if (CurrentItem.RevenueCreditLink != null) glAcctMap[(int)CurrentItem.RevenueCreditLink] = null;
                if (CurrentItem.DueTo != null) glAcctMap[(int)CurrentItem.DueTo] = null;
                if (CurrentItem.DueFrom != null) glAcctMap[(int)CurrentItem.DueFrom] = null;
                if (CurrentItem.UndepositedFundsLink != null) glAcctMap[(int)CurrentItem.UndepositedFundsLink] = null;
                if (CurrentItem.StateAdjustLink != null) glAcctMap[(int)CurrentItem.StateAdjustLink] = null;
                if (CurrentItem.FuelAdjustLink != null) glAcctMap[(int)CurrentItem.FuelAdjustLink] = null;
                if (CurrentItem.RoadMAdjustLink != null) glAcctMap[(int)CurrentItem.RoadMAdjustLink] = null;
                if (CurrentItem.PartsAdjustLink != null) glAcctMap[(int)CurrentItem.PartsAdjustLink] = null;
                if (CurrentItem.SignsAdjustLink != null) glAcctMap[(int)CurrentItem.SignsAdjustLink] = null;
                if (CurrentItem.OtherAdjustLink != null) glAcctMap[(int)CurrentItem.OtherAdjustLink] = null;

                // A separate table, so the source account rows can be edited and removed here
                // without touching the shared GL cache.
                using var glAccts = new WahooTable<GLAccts>();
                WahooTableConfiguration(glAccts);
                // Reads every linked source account in one query, such as "IN (12, 40)" for the
                // keys above.
                await glAccts.PrepareWahooQueryAndReadResults(
                    $"SELECT * FROM {nameof(GLAccts)} WHERE AutoIncrementID IN ({string.Join(", ", glAcctMap.Keys)})");

                // Iterates over a copy because rows are removed from glAccts.Rows inside the loop.
                foreach (var row in glAccts.Rows.ToList())
                {
                    var oldGlAcct = _glAcctData.GetGlAcctsFromId(row.AutoIncrementID);
                    // Looks for an account that has the new fund number as segment one and the
                    // same segments two to eight as the source account.
                    var acctId = _glAcctData.GetAccountId(newFundNum, row.Acct2, row.Acct3, row.Acct4, row.Acct5, row.Acct6, row.Acct7, row.Acct8);
                    // When that account already exists it is mapped directly and the source row is
                    // dropped, so the save below does not write a second copy of it.
                    if (acctId.HasValue)
                    {
                        glAcctMap[row.AutoIncrementID] = _glAcctData.GetGlAcctsFromId(acctId);
                        glAccts.Rows.Remove(row);
                    }
                    else
                    {
                        // Otherwise the row stays in glAccts with the Parent taken from the cached
                        // account, and the row itself becomes the mapped value.
                        row.Parent = oldGlAcct?.Parent;
                        glAcctMap[row.AutoIncrementID] = row;
                    }
                }
                // Only the first segment is paired: the source fund number in fundNumbers[0] and
                // the new number in accounts[0]; the other seven entries are null and empty
                // strings.
                var fundNumbers = new string[8];
                fundNumbers[0] = CurrentItem.FundNumber;
                var accounts = new ObservableCollection<string>
                {
                    newFundNum,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    string.Empty
                };
                _glAcctData.CreateDuplicateAccounts(glAccts, fundNumbers, accounts);
                // Finds the new fund-level account (segment one equal to the new number ignoring
                // case, segments two to eight empty) among the rows still in glAccts and gives it
                // the fund description. When that account already existed and was removed above,
                // no match is found and its name is left as it is.
                var fundAcct =
                    glAccts.Rows.FirstOrDefault(gla => string.Equals(gla.Acct1, newFundNum, StringComparison.OrdinalIgnoreCase) &&
                                                       string.IsNullOrEmpty(gla.Acct2) &&
                                                       string.IsNullOrEmpty(gla.Acct3) &&
                                                       string.IsNullOrEmpty(gla.Acct4) &&
                                                       string.IsNullOrEmpty(gla.Acct5) &&
                                                       string.IsNullOrEmpty(gla.Acct6) &&
                                                       string.IsNullOrEmpty(gla.Acct7) &&
                                                       string.IsNullOrEmpty(gla.Acct8));
                if (fundAcct != null)
                {
                    fundAcct.AcctName = newFundDesc;
                }

                // Null values are IDs the query did not return; for every other mapped account,
                // BackfillAccounts gets the new fund number with that account's own segments two
                // to eight.
                foreach (var glAct in glAcctMap.Values)
                {
                    if (glAct == null) continue;
                    accounts = new ObservableCollection<string>
                    {
                        newFundNum,
                        glAct.Acct2 ?? string.Empty,
                        glAct.Acct3 ?? string.Empty,
                        glAct.Acct4 ?? string.Empty,
                        glAct.Acct5 ?? string.Empty,
                        glAct.Acct6 ?? string.Empty,
                        glAct.Acct7 ?? string.Empty,
                        glAct.Acct8 ?? string.Empty
                    };
                    _glAcctData.BackfillAccounts(glAccts, glAct, accounts);
                }

                // Start Transaction
                var trxId = await WahooConnection.TransactionMaintAsync(0, TransactionActionEnum.Begin);
                // Both writes share trxId; any failure rolls back and is rethrown to the outer
                // catch, which logs it and shows the error.
                try
                {
                    // GL accounts are written first, so the new fund's links below are read from
                    // glAcctMap only after this write has run.
                    await glAccts.UpdateAsync(trxId);

                    var newFund = _fundsTable.NewRow();
                    newFund.Description = newFundDesc;
                    newFund.IsActive = CurrentItem.IsActive;
                    // AccountLink cannot be null, so an unmapped fund account gives 0. Each
                    // nullable link stays null when the source link was null or its mapped value
                    // is null.
                    newFund.AccountLink = glAcctMap[CurrentItem.AccountLink]?.AutoIncrementID ?? 0;
                    newFund.PayrollCashLink = CurrentItem.PayrollCashLink != null ? glAcctMap[(int)CurrentItem.PayrollCashLink]?.AutoIncrementID : null;
                    newFund.DiscountEarnedLink = CurrentItem.DiscountEarnedLink != null ? glAcctMap[(int)CurrentItem.DiscountEarnedLink]?.AutoIncrementID : null;
                    newFund.AccruedPayrollLink = CurrentItem.AccruedPayrollLink != null ? glAcctMap[(int)CurrentItem.AccruedPayrollLink]?.AutoIncrementID : null;
                    newFund.AccountsPayableLink = CurrentItem.AccountsPayableLink != null ? glAcctMap[(int)CurrentItem.AccountsPayableLink]?.AutoIncrementID : null;
                    newFund.EquipmentRentalLink = CurrentItem.EquipmentRentalLink != null ? glAcctMap[(int)CurrentItem.EquipmentRentalLink]?.AutoIncrementID : null;
                    newFund.EmployerMatchLink = CurrentItem.EmployerMatchLink != null ? glAcctMap[(int)CurrentItem.EmployerMatchLink]?.AutoIncrementID : null;
                    newFund.AccountsPayableCashLink = CurrentItem.AccountsPayableCashLink != null ? glAcctMap[(int)CurrentItem.AccountsPayableCashLink]?.AutoIncrementID : null;
                    newFund.FundBalanceLink = CurrentItem.FundBalanceLink != null ? glAcctMap[(int)CurrentItem.FundBalanceLink]?.AutoIncrementID : null;
                    newFund.ExpenseCreditLink = CurrentItem.ExpenseCreditLink != null ? glAcctMap[(int)CurrentItem.ExpenseCreditLink]?.AutoIncrementID : null;
                    newFund.RevenueCreditLink = CurrentItem.RevenueCreditLink != null ? glAcctMap[(int)CurrentItem.RevenueCreditLink]?.AutoIncrementID : null;
                    newFund.DueTo = CurrentItem.DueTo != null ? glAcctMap[(int)CurrentItem.DueTo]?.AutoIncrementID : null;
                    newFund.DueFrom = CurrentItem.DueFrom != null ? glAcctMap[(int)CurrentItem.DueFrom]?.AutoIncrementID : null;
                    newFund.UndepositedFundsLink = CurrentItem.UndepositedFundsLink != null ? glAcctMap[(int)CurrentItem.UndepositedFundsLink]?.AutoIncrementID : null;
                    newFund.StateAdjustLink = CurrentItem.StateAdjustLink != null ? glAcctMap[(int)CurrentItem.StateAdjustLink]?.AutoIncrementID : null;
                    newFund.FuelAdjustLink = CurrentItem.FuelAdjustLink != null ? glAcctMap[(int)CurrentItem.FuelAdjustLink]?.AutoIncrementID : null;
                    newFund.RoadMAdjustLink = CurrentItem.RoadMAdjustLink != null ? glAcctMap[(int)CurrentItem.RoadMAdjustLink]?.AutoIncrementID : null;
                    newFund.PartsAdjustLink = CurrentItem.PartsAdjustLink != null ? glAcctMap[(int)CurrentItem.PartsAdjustLink]?.AutoIncrementID : null;
                    newFund.SignsAdjustLink = CurrentItem.SignsAdjustLink != null ? glAcctMap[(int)CurrentItem.SignsAdjustLink]?.AutoIncrementID : null;
                    newFund.OtherAdjustLink = CurrentItem.OtherAdjustLink != null ? glAcctMap[(int)CurrentItem.OtherAdjustLink]?.AutoIncrementID : null;

                    // Writes the new fund row inside the same transaction as the accounts.
                    await _fundsTable.UpdateAsync(trxId);

                    await WahooConnection.TransactionMaintAsync(trxId, TransactionActionEnum.Commit);

                    WpfMessageBox.Show(WpfWindow, "The fund has been duplicated successfully.",
                        "Fund Duplicated Successfully", MessageBoxButton.OK, MessageBoxImage.Information);
                    HideBusy(false);  
                }
                catch
                {
                    await WahooConnection.TransactionMaintAsync(trxId, TransactionActionEnum.RollBack);
                    throw;
                }

                // Runs after the commit with reload true, so the GL cache is reloaded too; the
                // source fund stays current because OnRefreshAsync reselects it by FundId.
                await OnRefreshAsync(true);
            }
            catch (Exception dupErr)
            {
                // Also reached when the dialog or the account query throws before a transaction
                // starts.
                HideBusy(true);
                _logger?.LogError(dupErr, "There was an issue duplicating the fund.");
                WpfMessageBox.Show(WpfWindow,
                    "There was an issue duplicating the fund.",
                    "Issue Duplicating Fund", MessageBoxButton.OK, MessageBoxImage.Error, exception: dupErr);
            }
        }
        #endregion Public Commands

        #region Utility Methods

        /// <summary>
        ///     Validate the Fund
        /// </summary>
        /// <param name="param"></param>
        /// <returns>True if valid, false otherwise</returns>
        private bool ValidateRecord(Funds param)
        {
            // A null fund is invalid without adding anything to _invalidFields.
            if (param == null)
            {
                return false;
            }

            var isValid = true;
            // When AccountControlSet is null, the lifted comparison is false and the length check
            // is skipped. With Account1Length 3, the number "1234" gives 3 < 4, so the fund is
            // invalid.
            if (string.IsNullOrEmpty(param.FundNumber) || !param.FundNumber.IsValidCode() ||
                AccountControlSet?.Account1Length < param.FundNumber.Length)
            {
                _invalidFields += "Fund Number";
                isValid = false;
            }

            if (string.IsNullOrEmpty(param.Description))
            {
                // Adds a separator only after an earlier field, giving "Fund Number, Description"
                // when both fail.
                if (_invalidFields.Length != 0)
                {
                    _invalidFields += ", ";
                }
                    
                _invalidFields += "Description";
                isValid = false;
            }

            return isValid;
        }
        
        /// <summary>
        /// Adds one case to the base check: a new fund whose number is not empty counts as having
        /// pending changes even when the base check reports none.
        /// </summary>
        public override bool CheckIfWahooRecordHasPendingChanges(WahooRecord record)
        {
            if (base.CheckIfWahooRecordHasPendingChanges(record))
            {
                return true;
            }

            return record is Funds { } fund &&
                   (fund.IsNewRecord() &&
                    !fund.FundNumber.Equals(string.Empty));
        }

        #endregion Utility Methods

        #region Overrides

        /// <summary>
        /// Each time a fund becomes current, the GL filter is narrowed to that fund's number, the
        /// tabs are enabled and the custom toolbar buttons are refreshed.
        /// </summary>
        public override Task OnCurrentItemChangedAsync(Funds oldValue, Funds newValue)
        {
            if (CurrentItem == null)
            {
                return base.OnCurrentItemChangedAsync(oldValue, newValue);
            }
            // The settings object is changed in place and then assigned through null, because the
            // generated setter raises change notification only when the value differs; reassigning
            // the same reference would not notify.
            if (FilteredSettings != null)
            {
                var fs = FilteredSettings;
                fs.ValidFund = new List<string>(1) { CurrentItem.FundNumber };
                FilteredSettings = null;
                FilteredSettings = fs;
            }

            EnableTabs = true;
            if (CustomMaintToolbarButtons != null)
            {
                foreach (var maintToolbarButton in CustomMaintToolbarButtons)
                {
                    // The null case returned above, so here this enables the Copy button.
                    maintToolbarButton.Enabled = CurrentItem != null;
                }
            }

            return base.OnCurrentItemChangedAsync(oldValue, newValue);
        }

        /// <summary>
        /// Replaces the current item with a new unsaved row after remembering the old one; the grid
        /// update started here stays open until cancel or save ends it.
        /// </summary>
        public override async Task OnAddAsync()
        {
            try
            {
                _holdPreviousRecord = CurrentItem;
                // When DoCheckIfWahooRecordHasPendingChanges returns true the add is abandoned and
                // the current item is left unchanged.
                if (await DoCheckIfWahooRecordHasPendingChanges(_holdPreviousRecord))
                {
                    return;
                }

                DataGridBeginUpdate();

                CurrentItem = _fundsTable.NewRow();
                
                // Continues only when the new row reports the New status.
                if (!CurrentItem.WahooModified.HasFlag(WahooRecordStatus.New))
                {
                    return;
                }

                CurrentItem.IsActive = true;
                State = "New";
                IsAdding = true;
                // Raised explicitly so bound controls re-read these properties in the adding
                // state.
                OnPropertyChanged(nameof(CanChangeCode));
                OnPropertyChanged(nameof(CanDeleteItem));
                EnableTabs = false;
                // Overwrites the status with exactly New, dropping any other flag the assignments
                // above may have added.
                CurrentItem.WahooModified = WahooRecordStatus.New;
            }
            catch (Exception addErr)
            {
                _logger?.LogError(addErr, "An error occurred while trying to create a new Fund.");
                WpfMessageBox.Show(WpfWindow,
                    "An error occurred while trying to create a new Fund. Please try again.",
                    "Unable To Create New Fund", MessageBoxButton.OK, MessageBoxImage.Error, exception: addErr);
            }
        }

        public override async Task OnCancelAddAsync(Funds? fund)
        {
            try
            {
                // A null fund or a declined confirmation leaves everything as it is.
                if (fund == null || !await ShowCancelConfirmationAsync(WpfWindow,
                    "Are you sure you want to cancel?", "WelraBex", MenuId.Menu122)) return;
                UndoTableChanges(_fundsTable, fund);
                // Closes the grid update opened by OnAddAsync before the previous record is
                // restored.
                DataGridEndUpdate();
                await SetCurrentItem(_holdPreviousRecord);
                _holdPreviousRecord = null;
                await base.OnCancelAddAsync(fund);
            }
            catch (Exception cancelErr)
            {
                _logger?.LogError(cancelErr, "There was an issue with canceling the new Fund.");
                WpfMessageBox.Show(WpfWindow, "There was an issue with canceling the new Fund.",
                    "Cancel Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: cancelErr);
            }
        }

        /// <summary>
        /// Deletes a fund after confirmation: an unsaved new row is only dropped locally, and a
        /// saved fund is deleted in a transaction only when it is unmodified and no other records
        /// reference it.
        /// </summary>
        public override async Task OnDeleteAsync(Funds? param)
        {
            if (param == null )
            {
                return;
            }

            try
            {
                if(!await ShowDeleteConfirmationAsync(WpfWindow, "Are you sure you want to delete the selected item?",
                       "WelraBex", MenuId.Menu122))
                {
                    HideBusy(false);
                    return;
                }

                // An unsaved row has no database record, so it is removed from the table and the
                // view moves to the first fund.
                if (param.IsNewRecord())
                {
                    _fundsTable.DeleteRow(param);

                    await OnFirstAsync();
                    IsAdding = param.IsNewRecord();

                    HideBusy(false);
                    return;
                }

                // A saved fund with unsaved edits is refused rather than deleted.
                if (CheckIfWahooRecordHasPendingChanges(param))
                {
                    HideBusy(false);
                    WpfMessageBox.Show(WpfWindow,
                        "Unable to delete, the Fund you are deleting has been modified.", "Issue Deleting Fund",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                ShowBusy("Verifying the Fund is not being used");

                // A BankToAccountMap row for this fund with a non-zero AccountId blocks the
                // delete; a null scalar means no such row exists.
                if (await WahooConnection.ExecuteScalerAsync(
                        $"SELECT TOP(1) [FundId] FROM [dbo].[BankToAccountMap] where [FundId] = {param.FundId} and coalesce([AccountId],0) <> 0", 0) !=
                    null)
                {
                    HideBusy(true);
                    WpfMessageBox.Show(WpfWindow,
                        "Unable to delete, the Fund you are deleting is referenced by other records.", "Issue Deleting Fund",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Any Financials row for this fund also blocks the delete.
                if (await WahooConnection.ExecuteScalerAsync(
                        $"SELECT TOP(1) [FundId] FROM [dbo].[Financials] where [FundId] = {param.FundId}", 0) !=
                    null)
                {
                    HideBusy(true);
                    WpfMessageBox.Show(WpfWindow,
                        "Unable to delete, the Fund you are deleting is referenced by other records.", "Issue Deleting Fund",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Grid position saved so the same index can be selected again after the delete or
                // the rollback.
                var holdIndex = GetDataGridIndex;
                var transId = await WahooConnection.TransactionMaintAsync(0, TransactionActionEnum.Begin);
                try
                {
                    // The check above leaves only map rows whose AccountId is null or 0, so this
                    // removes those before the fund row goes.
                    await WahooConnection.ExecuteNonQueryAsync(
                        $"DELETE FROM [dbo].[BankToAccountMap] where [FundId] = {param.FundId}", transId);

                    _fundsTable.DeleteRow(param);
                    // The table's PortalInterfaceCalls is set to WahooConnection for the
                    // transactional update and then set back.
                    var oldConn = _fundsTable.PortalInterfaceCalls;
                    _fundsTable.PortalInterfaceCalls = WahooConnection;
                    await _fundsTable.UpdateAsync(transId);
                    _fundsTable.PortalInterfaceCalls = oldConn;
                    
                    await WahooConnection.TransactionMaintAsync(transId, TransactionActionEnum.Commit);
                    
                    SetDataGridIndex(holdIndex);
                    State = "Search";
                    IsAdding = false;
                }
                catch
                {
                    // After a rollback the table is reloaded, because the row was already removed
                    // from memory before the failure.
                    await WahooConnection.TransactionMaintAsync(transId, TransactionActionEnum.RollBack);
                    await OnRefreshAsync(false);
                    SetDataGridIndex(holdIndex);
                    throw;
                }
            }
            catch (Exception deleteErr)
            {
                _logger?.LogError(deleteErr, "There was an issue deleting the selected Fund.");
                WpfMessageBox.Show(WpfWindow,
                    "There was an issue deleting the selected Fund. Please try again.", "Issue Deleting Fund.",
                    MessageBoxButton.OK, MessageBoxImage.Error, exception: deleteErr);
            }
            finally
            {
                // Runs on every path, including the early returns inside the try.
                HideBusy(true);
            }
        }

        /// <summary>
        /// Reloads all funds and the GL cache, then reselects the fund that was current before, by
        /// FundId; a load failure closes the window.
        /// </summary>
        public override async Task OnRefreshAsync(bool reload = false)
        {
            try
            {
                ShowBusy("Loading Funds");
                // Captured before reloading, because the rows and CurrentItem are replaced.
                var currentItemId = CurrentItem?.FundId;
                // When DoCheckIfWahooRecordHasPendingChanges returns true the refresh is skipped;
                // the finally block still hides the busy indicator.
                if (await DoCheckIfWahooRecordHasPendingChanges(CurrentItem))
                {
                    return;
                }

                await base.OnRefreshAsync(reload);
                await _fundsTable.PrepareWahooQueryAndReadResults("select * from Funds");

                if (_glAcctData != null)
                    await _glAcctData.LoadDataAsync(WahooConnection, reload);

                // FundNumber comes from the Acct1 segment of the fund's AccountLink account. A
                // lookup that throws blanks it, and a null result leaves it as read.
                foreach (var fund in _fundsTable.Rows)
                {
                    try
                    {
                        var acct = _glAcctData?.GetGlAcctsFromId(fund.AccountLink);
                        if (acct != null)
                        {
                            fund.FundNumber = acct.Acct1;
                        }
                    }
                    catch
                    {
                        fund.FundNumber = string.Empty;
                    }
                }

                FilteredSettings = new FilterSettings { ExcludeRetired = true };
                // If the previous fund no longer exists, FirstOrDefault gives null and no fund is
                // current.
                await SetCurrentItem(_fundsTable.Rows.FirstOrDefault(fd => fd.FundId == currentItemId));
                AccountControlSet = _glAcctData?.AccountCtrlSettings;
                if (_fundsTable.Rows.Count > 0)
                {
                    EnableTabs = true;
                }
            }
            catch(Exception refreshErr)
            {
                _logger?.LogError(refreshErr, "Error Loading Funds.");
                WpfMessageBox.Show(WpfWindow,
                    $"Error Loading Funds.{Environment.NewLine}Unable to continue. Form will close.", "Load Error",
                    MessageBoxButton.OK, MessageBoxImage.Error, exception: refreshErr);
                // Set before closing the window, in both this handler and the one in
                // OnLoadedAsync.
                IsLoadedCompleted = true;
                WpfWindow.Close();
            }
            finally
            {
                HideBusy(false);
            }
        }

        /// <summary>
        /// Rereads one fund from the database and derives its FundNumber again, the same way as in
        /// the refresh.
        /// </summary>
        public override async Task OnReloadRecordAsync(Funds fund)
        {
            if (fund == null)
            {
                return;
            }

            try
            {
                ShowBusy("Refreshing Record");
                await _fundsTable.RefreshRow(fund, "select * from Funds");
                var acct = _glAcctData?.GetGlAcctsFromId(fund.AccountLink);
                if (acct != null)
                {
                    fund.FundNumber = acct.Acct1;
                }
                await base.OnReloadRecordAsync(fund);
            }
            catch(WahooReadIndexNotFoundException)
            {
                // A fund that can no longer be found is removed from the local rows without a
                // message.
                _fundsTable.Rows.Remove(fund);
            }
            catch(Exception refreshErr)
            {
                State = "Search";
                _logger?.LogError(refreshErr, "Cannot refresh the current record because it was not found.");
                WpfMessageBox.Show(WpfWindow,
                    "Cannot refresh the current record because it was not found.", "Refresh Error",
                    MessageBoxButton.OK, MessageBoxImage.Error, exception: refreshErr);
            }
            finally
            {
                HideBusy(false);
            }
        }

        /// <summary>
        /// Saves the fund after checking required fields, required GL links and unique fund number.
        /// A fund whose AccountLink resolves to no account is first linked to a fund-level GL
        /// account, found or created. Returns true only when the save finished.
        /// </summary>
        public override async Task<bool> OnSaveChangesAsync(Funds param, bool showSuccessMessage, bool stayOnRecord)
        {
            try
            {
                ShowBusy("Saving changes to Fund");
                if (!ValidateRecord(param))
                {
                    HideBusy(false);
                    WpfMessageBox.Show(WpfWindow,
                        $"There is incorrect data in the current fund. Please check the following fields: {_invalidFields}.",
                        @"WelraBex", MessageBoxButton.OK, MessageBoxImage.Error);
                    // Cleared after display so the next validation starts with an empty list.
                    _invalidFields = string.Empty;
                    return false;
                }
                if(param == null)
                {
                    HideBusy(false);
                    return false;
                }
                // Each link check blocks only an explicit 0; the links are nullable, and null == 0
                // is false, so an unset link passes these checks.
                if(param.FundBalanceLink == 0)
                {
                    WpfMessageBox.Show(@"Invalid fund balance account selected.", "Cannot save",
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    HideBusy(false);
                    return false;
                }
                if(param.ExpenseCreditLink == 0)
                {
                    WpfMessageBox.Show(@"Invalid expense closing account selected.", "Cannot save",
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    HideBusy(false);
                    return false;
                }
                if(param.RevenueCreditLink == 0)
                {
                    WpfMessageBox.Show(@"Invalid revenue closing account selected.", "Cannot save",
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    HideBusy(false);
                    return false;
                }
                if(param.AccruedPayrollLink == 0)
                {
                    WpfMessageBox.Show(@"Invalid accrued payroll account selected.", "Cannot save",
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    HideBusy(false);
                    return false;
                }
                if(param.EmployerMatchLink == 0)
                {
                    WpfMessageBox.Show(@"Invalid FICA/Medicare employer match account selected.", "Cannot save",
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    HideBusy(false);
                    return false;
                }
                if(param.EquipmentRentalLink == 0)
                {
                    WpfMessageBox.Show(@"Invalid equipment rental account selected.", "Cannot save",
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    HideBusy(false);
                    return false;
                }
                if(param.AccountsPayableLink == 0)
                {
                    WpfMessageBox.Show(@"Invalid accounts payable account selected.", "Cannot save",
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    HideBusy(false);
                    return false;
                }
                if(param.DiscountEarnedLink == 0)
                {
                    WpfMessageBox.Show(@"Invalid discounts earned account selected.", "Cannot save",
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    HideBusy(false);
                    return false;
                }
                if(param.UndepositedFundsLink == 0)
                {
                    WpfMessageBox.Show(@"Invalid undeposited funds account selected.", "Cannot save",
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    HideBusy(false);
                    return false;
                }
                if(param.RoadMAdjustLink == 0)
                {
                    WpfMessageBox.Show(@"Invalid road materials inventory adjustment account selected.", "Cannot save",
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    HideBusy(false);
                    return false;
                }
                if(param.PartsAdjustLink == 0)
                {
                    WpfMessageBox.Show(@"Invalid parts inventory adjustment account selected.", "Cannot save",
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    HideBusy(false);
                    return false;
                }
                if(param.FuelAdjustLink == 0)
                {
                    WpfMessageBox.Show(@"Invalid fuel inventory adjustment account selected.", "Cannot save",
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    HideBusy(false);
                    return false;
                }
                if(param.StateAdjustLink == 0)
                {
                    WpfMessageBox.Show(@"Invalid state inventory adjustment account selected.", "Cannot save",
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    HideBusy(false);
                    return false;
                }
                // The fund being saved is itself in the rows, so a count of exactly 1 means no
                // other fund has this number; 2 or more is rejected in the else branch.
                if (_fundsTable.Rows.Count(ff =>
                        !string.IsNullOrEmpty(ff.FundNumber) && ff.FundNumber.Equals(param.FundNumber)) == 1)
                {
                    var accts = _glAcctData?.GetGlAcctsFromId(param.AccountLink);

                    // Runs when AccountLink does not resolve to an account, as with a newly added
                    // fund.
                    if (accts == null)
                    {
                        // Reuses an existing account with this fund number as segment one and an
                        // empty segment two; this match is case-sensitive.
                        var glAcct = _glAcctData?.AccountTable.Rows.FirstOrDefault(fd =>
                            fd.Acct1.Equals(param.FundNumber) && string.IsNullOrEmpty(fd.Acct2));
                        if (glAcct == null)
                        {
                            // Otherwise creates and saves the fund-level account, named with the
                            // fund description.
                            glAcct = _glAcctData?.AccountTable.NewRow();
                            if(glAcct != null && _glAcctData != null)
                            {
                                glAcct.Acct1 = param.FundNumber;
                                glAcct.AcctName = param.Description;
                                await _glAcctData.AccountTable.UpdateAsync(glAcct);
                            }

                        }
                        // The link becomes 0 if no account could be found or created.
                        param.AccountLink = glAcct?.AutoIncrementID ?? 0;
                        // Reloaded with reload true so the cache and account settings include the
                        // account just linked.
                        if (_glAcctData != null) 
                            await _glAcctData.LoadDataAsync(WahooConnection, true);

                        AccountControlSet = _glAcctData?.AccountCtrlSettings;

                        if (FilteredSettings != null)
                        {
                            FilteredSettings.ValidFund = new List<string>(1) { param.FundNumber };
                            // ValidFund is changed on the same object, so the change notification
                            // is raised by hand.
                            OnPropertyChanged(nameof(FilteredSettings));
                        }
                        
                        EnableTabs = true;
                    }

                    DataGridBeginUpdate();
                    // Writes every pending change in _fundsTable, not only this fund.
                    await _fundsTable.UpdateAsync();
                    if (showSuccessMessage)
                    {
                        await ShowSaveConfirmationAsync(WpfWindow,
                            "The changes made to this Fund have been saved successfully.",
                            "Changes saved successfully", MenuId.Menu122);
                    }
                    IsAdding = false;
                    _holdPreviousRecord = null;
                }
                else
                {
                    WpfMessageBox.Show(WpfWindow,
                        "There is already a fund using the same fund number. Please change the fund number before saving.",
                        @"WelraBex", MessageBoxButton.OK, MessageBoxImage.Error);
                    HideBusy(false);
                    return false;
                }
                await OnReloadRecordAsync(param);
                // One EndUpdate matches the BeginUpdate just above; for a fund added through
                // OnAddAsync, the other matches the update left open there.
                DataGridEndUpdate();
                DataGridEndUpdate();
                
                if (stayOnRecord) await SetCurrentItem(param);
                
                OnPropertyChanged(nameof(CanDeleteItem));
                HideBusy(true);
                // The base save runs last, after reload and reselection.
                await base.OnSaveChangesAsync(param, showSuccessMessage, stayOnRecord);

                return true;
            }
            catch (Exception saveErr)
            {
                // Any failure leaves the window in search state with the error shown.
                State = "Search";
                HideBusy(true);
                _logger?.LogError(saveErr, " Error saving the Fund.");
                WpfMessageBox.Show(WpfWindow,
                    " There was an issue saving the Fund.",
                    "Save Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: saveErr);
                return false;
            }
        }

        /// <summary>
        /// Order matters: the table is configured before any read, and the grid is bound to its
        /// Rows before the first refresh fills them. A failure closes the window.
        /// </summary>
        public override async Task OnLoadedAsync(object passed)
        {
            try
            {
                ShowBusy("Loading Funds");
                await base.OnLoadedAsync(passed);
                State = "Search";
                RefreshUserSecurityRights(MenuId.Menu122);
                WahooTableConfiguration(_fundsTable);
                // The grid holds the table's Rows collection itself, so later reads into
                // _fundsTable appear without rebinding.
                GridItemsSource = _fundsTable.Rows;
                await OnRefreshAsync();
                HideBusy(false);
                SearchWindowOnTop();
            }
            catch(Exception loadErr)
            {
                HideBusy(true);
                _logger?.LogError(loadErr, "Unable to load Funds.");
                WpfMessageBox.Show(WpfWindow,
                    "Unable to load Funds.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error,
                    exception: loadErr);
                IsLoadedCompleted = true;
                WpfWindow.Close();
            }
        }

        #endregion Overrides

        /// <summary>
        /// One month of income and expense figures for the activity chart.
        /// </summary>
        public class ChartData
        {
            public double Income { get; set; }
            public double Expenses { get; set; }
            public int Month { get; set; }
            public int Year { get; set; }

            /// <summary>
            /// The year is appended directly after the month name with no separator; a Month
            /// outside 1 to 12 gives "InvalidMonth" without the year.
            /// </summary>
            public string DisplayMonth =>
                Month switch
                {
                    1 => "January" + Year,
                    2 => "February" + Year,
                    3 => "March" + Year,
                    4 => "April" + Year,
                    5 => "May" + Year,
                    6 => "June" + Year,
                    7 => "July" + Year,
                    8 => "August" + Year,
                    9 => "September" + Year,
                    10 => "October" + Year,
                    11 => "November" + Year,
                    12 => "December" + Year,
                    _ => "InvalidMonth"
                };
        }
    }
} // End Namespace
