/*
 * Maintains general-ledger accounts. Each account is a chain of up to eight code segments
 * (Acct1–Acct8), and its level is the number of segments filled. The grid and the account tree
 * read from the shared glAcctData cache, which holds the account table, its indices and RootList.
 * The relay commands reload that cache, open a dialog and then select the held account again by
 * AutoIncrementID. OnRefreshAsync reloads the cache, lays out one segment box per used level, and
 * pre-fetches the reference tables that IsAccountInUse scans. A delete runs inside a database
 * transaction, while saves go through ValidateAccountIntegrity so that any missing parent accounts
 * are created alongside the new one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using CogUiFramework.CogUiBase;
using WpfMessageBox = CogUiFramework.CogUiBase.WpfMessageBox;
using CogUiFramework.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Enums;
using Galteza.Data.Tables;
using WelraBex.Common;
using WelraBex.Controls.AccountControls;
using WelraBex.Modules.Tools;
using SharedCode;
using Syncfusion.Windows.Controls.Input;
using WahooORM;
using static WelraBex.Common.GaltezaBaseViewModel;

namespace WelraBex.Modules.GeneralLedger;

public partial class AccountsViewModel : CogMaintBaseViewModel<GLAccts>
{
    [ObservableProperty]
    private bool _isModifyEnabled;
    [ObservableProperty]
    private bool _isUtilityEnabled;
    [ObservableProperty]
    private bool _showTrunkline =true;
    [ObservableProperty]
    private bool _showAct51 = true;
    /// <summary>
    /// True when the shown account has no Act51LineId of its own and SetAccountState found one on
    /// an ancestor; InheritedAct51Code then holds that ancestor's display text.
    /// </summary>
    [ObservableProperty]
    private bool _showInheritedAct51;
    [ObservableProperty]
    private string _inheritedAct51Code;
    /// <summary>
    /// Copied from glAcctData.AccountCtrlSettings on refresh; its AccountLevelsUsed and per-level
    /// lengths drive the box layout in OnRefreshAsync and the type and name checks in
    /// OnSaveChangesAsync.
    /// </summary>
    [ObservableProperty]
    private AccountControlSettings _accountControlSet;
    /// <summary>
    /// The record that was current when OnAddAsync started, so OnCancelAddAsync can return to it;
    /// it is cleared after a save or a cancel.
    /// </summary>
    private GLAccts _holdPreviousRecord;

    private readonly ILogger<AccountsViewModel> _logger;
    /// <summary>
    /// Shared account cache injected through the logging constructor; it stays null when only the
    /// parameterless constructor runs, which is why nearly every member checks it first.
    /// </summary>
    private readonly GlAcctData glAcctData;

    /// <summary>
    /// Passed to the account tree window and kept in step with IsFiltered, so the tree hides
    /// retired accounts exactly when the grid does.
    /// </summary>
    private readonly FilterSettings _filters = new FilterSettings();

    private readonly WahooTable<GLAccts> _accountTable = new WahooTable<GLAccts>();
    /// <summary>
    /// Pre-fetch caches that IsAccountInUse scans in memory; OnLoadedAsync configures them and
    /// OnRefreshAsync fills each with only the ID columns that the checks read.
    /// </summary>
    private readonly WahooTable<BankToAccountMap> _bankToAccountTable = new WahooTable<BankToAccountMap>();
    private readonly WahooTable<BarCodeTrans> _barcodeTransTable = new WahooTable<BarCodeTrans>();
    private readonly WahooTable<BillingCodes> _billingCodesTable = new WahooTable<BillingCodes>();
    private readonly WahooTable<Budget> _budgetTable = new WahooTable<Budget>();
    private readonly WahooTable<Drains> _drainsTable = new WahooTable<Drains>();
    private readonly WahooTable<Funds> _fundsTable = new WahooTable<Funds>();
    private readonly WahooTable<TCTemplates> _templatesTable = new WahooTable<TCTemplates>();
    private readonly WahooTable<VendFile> _vendFileTable = new WahooTable<VendFile>();

    /// <summary>
    /// Retired flag of the selected account as last loaded or saved; OnSaveChangesAsync compares
    /// against it to detect a retire or unretire toggle.
    /// </summary>
    private bool origRetired;
    /// <summary>
    /// Set after a successful renumber or transaction modification; OnClosingAsync then shuts the
    /// whole program down once the window is allowed to close.
    /// </summary>
    private bool exitApplication;
    /// <summary>
    /// Filled on each refresh with the eight segment boxes of AccountsWindow, indexed by level
    /// minus one.
    /// </summary>
    private SfTextBoxExt[] acctBoxes;

    /// <summary>
    /// Chains to the parameterless constructor first so that the filtering and printing defaults
    /// are set before the dependencies are stored.
    /// </summary>
    public AccountsViewModel(ILogger<AccountsViewModel> logger, GlAcctData pglAcctData):this()
    {
        _logger = logger;

        glAcctData = pglAcctData;
    }

    public AccountsViewModel()
    {
        AllowFiltering = true;
        // Retired (inactive) accounts are hidden at start unless the user setting asks to show
        // them.
        IsFiltered = !AppSettings.UsrShowInactiveItems;
        AllowPrinting = true;
    }

    #region Commands

    [RelayCommand]
    private async Task OpenAccountTreeAsync()
    {
        // Without the shared cache there is no tree to build.
        if (glAcctData == null)
        {
            return;
        }

        ShowBusy("Showing account tree");
        
        // The tree gets the cache's root list filtered from level 0 through the levels in use,
        // using the same _filters as the grid, and opens on the current account.
        var window = new AccountTreeWindow(GlAcctData.FilterAccounts(glAcctData.RootList, 0, glAcctData.AccountCtrlSettings.AccountLevelsUsed, _filters), glAcctData.AccountCtrlSettings)
        {
            Filters = _filters,
            Owner = WpfWindow,
            SelectedAccount = CurrentItem,
            ShowMainWindowButton = Visibility.Collapsed
        };

        // Set account size relative to main window
        if ( window.Owner?.Content is FrameworkElement contentArea)
        {
            // The dialog fills the owner's content area less 60 units each way; if the owner has
            // no FrameworkElement content, the dialog keeps its own size.
            window.Width = contentArea.ActualWidth - 60;
            window.Height = contentArea.ActualHeight - 60;
        }
 
        //Update account properties
        if (window.ShowDialog() == true && window.SelectedAccount != null)
        {
            var selectedAccount = window.SelectedAccount;
            // The tree may hand back its own instance of the row, so the grid's instance with the
            // same ID is preferred; the tree's object is used only when the grid source is not a
            // synchronized collection or lacks that ID.
            if (GridItemsSource is SynchronizedObservableCollection<GLAccts> ToWahooCollection)
            {
                selectedAccount = ToWahooCollection.FirstOrDefault(fd => fd.AutoIncrementID == window.SelectedAccount.AutoIncrementID) ?? window.SelectedAccount;
            }
            await SetCurrentItem(selectedAccount);
        }

        // Reached on cancel as well, so the busy overlay is always cleared.
        HideBusy(false);
    }

    [RelayCommand]
    private async Task PrintAccountAsync()
    {
        // Make sure that the current item doesn't have any pending changes
        if (await DoCheckIfWahooRecordHasPendingChanges(CurrentItem))
        {
            return;
        }

        // Builds the report filter from the current account's segments, separated by '|', e.g.
        // "Acct1 Range=10|Acct2 Range=200" for segments 10 and 200. Only Acct1 through Acct7 are
        // added, and empty segments are left out.
        var filterString = string.Empty;

        if (CurrentItem != null)
        {
            if (!string.IsNullOrEmpty(CurrentItem.Acct1))
            {
                filterString += "Acct1 Range=" + CurrentItem?.Acct1;
            }
            if (!string.IsNullOrEmpty(CurrentItem?.Acct2))
            {
                filterString += "|Acct2 Range=" + CurrentItem?.Acct2;
            }
            if (!string.IsNullOrEmpty(CurrentItem?.Acct3))
            {
                filterString += "|Acct3 Range=" + CurrentItem?.Acct3;
            }
            if (!string.IsNullOrEmpty(CurrentItem?.Acct4))
            {
                filterString += "|Acct4 Range=" + CurrentItem?.Acct4;
            }
            if (!string.IsNullOrEmpty(CurrentItem?.Acct5))
            {
                filterString += "|Acct5 Range=" + CurrentItem?.Acct5;
            }
            if (!string.IsNullOrEmpty(CurrentItem?.Acct6))
            {
                filterString += "|Acct6 Range=" + CurrentItem?.Acct6;
            }
            if (!string.IsNullOrEmpty(CurrentItem?.Acct7))
            {
                filterString += "|Acct7 Range=" + CurrentItem?.Acct7;
            }
        }

        // With no current account the report is loaded with an empty filter string.
        ReportLoader.LoadReportAutomatically(152, null, filterString);
    }

    [RelayCommand]
    private void CopyAccount()
    {
        if (CurrentItem != null)
        {
            // Eight comma-separated segments, with null ones written as empty, e.g.
            // "10,200,,,,,,"; PasteAccount reads this same layout back.
            var account =
                $"{CurrentItem.Acct1},{CurrentItem.Acct2},{CurrentItem.Acct3},{CurrentItem.Acct4},{CurrentItem.Acct5},{CurrentItem.Acct6},{CurrentItem.Acct7},{CurrentItem.Acct8}";

            Clipboard.SetData(DataFormats.StringFormat, account);
        }
    }

    [RelayCommand]
    private void PasteAccount()
    {
        // Guard that they have copied an account
        if (CurrentItem == null)
        {
            return;
        }

        // Clipboard content that is not in this format, or has fewer than eight fields, is ignored
        // in the checks below.
        var stringData = Clipboard.GetData(DataFormats.StringFormat);

        if (stringData != null)
        {
            var accountLevels = ((string)stringData).Split(',');

            // A shorter list cannot be an account copied by CopyAccount.
            if (accountLevels.Length < 8)
            {
                return;
            }

            // Acct1 is required for any account, so an empty first field aborts the paste before
            // anything is changed.
            if (string.IsNullOrEmpty(accountLevels[0]))
            {
                return;
            }

            CurrentItem.Acct1 = accountLevels[0];
            // Empty fields become null so that unused levels look the same as on a loaded record;
            // the pasted values only edit CurrentItem and are not saved here.
            CurrentItem.Acct2 = string.IsNullOrEmpty(accountLevels[1]) ? null : accountLevels[1];
            CurrentItem.Acct3 = string.IsNullOrEmpty(accountLevels[2]) ? null : accountLevels[2];
            CurrentItem.Acct4 = string.IsNullOrEmpty(accountLevels[3]) ? null : accountLevels[3];
            CurrentItem.Acct5 = string.IsNullOrEmpty(accountLevels[4]) ? null : accountLevels[4];
            CurrentItem.Acct6 = string.IsNullOrEmpty(accountLevels[5]) ? null : accountLevels[5];
            CurrentItem.Acct7 = string.IsNullOrEmpty(accountLevels[6]) ? null : accountLevels[6];
            CurrentItem.Acct8 = string.IsNullOrEmpty(accountLevels[7]) ? null : accountLevels[7];
        }
    }

    [RelayCommand]
    private async Task DuplicateAccountAsync()
    {
        if (glAcctData == null)
        {
            return;
        }
 
        // Make sure that the current item doesn't have any pending changes
        if ( await DoCheckIfWahooRecordHasPendingChanges(CurrentItem) )
        {
            return;
        }

        ShowBusy("Duplicating account");

        // Reload items
        var holdId = CurrentItem?.AutoIncrementID;

        // Reloading first lets the dialog work against fresh rows. The grid is then rebuilt from
        // non-retired rows and the held account is selected again, since its old instance may have
        // been replaced.
        await glAcctData.LoadDataAsync(WahooConnection);

        GridItemsSource = glAcctData.AccountTable.Rows.Where(wh => !wh.RetiredAccount.GetValueOrDefault()).ToWahooObservableCollection();

        await SetCurrentItem(glAcctData.AccountTable.Rows.FirstOrDefault(acct => acct.AutoIncrementID == holdId));

        // The tuple passes the account ID plus a mode value: 1 here, 2 in
        // ChangeAccountNumberAsync, which opens the same window.
        var result = GaltezaWindowService.CogShowDialog<AccountDuplicateWindow>(WpfWindow, (holdId, 1));

        if (result == true)
        {
            // A confirmed dialog has changed data, so the screen reloads before the held account
            // is selected again below.
            await OnRefreshAsync(true);
        }

        // Selects the held ID again; the result is null if that ID no longer exists after the
        // refresh.
        await SetCurrentItem(glAcctData.AccountTable.Rows.FirstOrDefault(acct => acct.AutoIncrementID == holdId));

        HideBusy(false);
    }

    [RelayCommand]
    private async Task ChangeAccountNumberAsync()
    {
        if (glAcctData == null)
        {
            return;
        }

        // Make sure that the current item doesn't have any pending changes
        if (await DoCheckIfWahooRecordHasPendingChanges(CurrentItem))
        {
            return;
        }

        ShowBusy("Renumbering account");

        // The ID, not the object, is held because LoadDataAsync replaces the rows the grid holds.
        var holdId = CurrentItem?.AutoIncrementID;

        await glAcctData.LoadDataAsync(WahooConnection);

        GridItemsSource = glAcctData.AccountTable.Rows.Where(wh => !wh.RetiredAccount.GetValueOrDefault()).ToWahooObservableCollection();

        await SetCurrentItem(glAcctData.AccountTable.Rows.FirstOrDefault(acct => acct.AutoIncrementID == holdId));

        // Same window as DuplicateAccountAsync, opened in mode 2.
        var result = GaltezaWindowService.CogShowDialog<AccountDuplicateWindow>(WpfWindow, (holdId, 2));

        if (result == true)
        {
            await OnRefreshAsync(true);
            // A confirmed renumber flags the program to shut down when this window closes (see
            // OnClosingAsync).
            exitApplication = true;
        }

        await SetCurrentItem(glAcctData.AccountTable.Rows.FirstOrDefault(acct => acct.AutoIncrementID == holdId));

        HideBusy(false);
    }

    [RelayCommand]
    private async Task ModifyTransactionAccountAsync()
    {
        if (glAcctData == null)
        {
            return;
        }

        // Make sure that the current item doesn't have any pending changes
        if (await DoCheckIfWahooRecordHasPendingChanges(CurrentItem))
        {
            return;
        }

        ShowBusy("Modifying transactions");

        // Reload items
        var holdId = CurrentItem?.AutoIncrementID;

        // Same reload-and-select-again sequence as the other account utilities, so the dialog
        // starts from current data.
        await glAcctData.LoadDataAsync(WahooConnection);

        GridItemsSource = glAcctData.AccountTable.Rows.Where(wh => !wh.RetiredAccount.GetValueOrDefault()).ToWahooObservableCollection();

        await SetCurrentItem(glAcctData.AccountTable.Rows.FirstOrDefault(acct => acct.AutoIncrementID == holdId));

        var result = GaltezaWindowService.CogShowDialog<ModifyTransactionsWindow>(WpfWindow, holdId);

        if (result == true)
        {
            // Only the shutdown flag is set here; the grid is not refreshed after a confirmed
            // change.
            exitApplication = true;
        }

        await SetCurrentItem(glAcctData.AccountTable.Rows.FirstOrDefault(acct => acct.AutoIncrementID == holdId));

        HideBusy(false);
    }

    [RelayCommand]
    private async Task UpdateAccountsAsync()
    {
        try
        {
            // Make sure that the current item doesn't have any pending changes
            if ( await DoCheckIfWahooRecordHasPendingChanges(CurrentItem) )
            {
                return;
            }

            ShowBusy("Awaiting confirmation");
            
            // Defaults to No, so dismissing the box leaves the accounts untouched.
            var response = WpfMessageBox.WpfMessageBox.Show(WpfWindow, " Would you like to update accounts and missing levels now?", "Confirm", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
        
            if (response != MessageBoxResult.Yes)
            {
                HideBusy(false);
                return;
            }

            // Held before the update so the same account can be selected again after the full
            // reload.
            var holdId = CurrentItem?.AutoIncrementID;

            // Replaces the confirmation text on the busy overlay while the update runs.
            ShowBusy("Updating accounts");

            // Update all of the accounts
            await GlAcctData.UpdateAccounts(WahooConnection);
            
            // Reload items
            if (glAcctData != null)
            { 
                // Reloads the cache after the update and rebuilds the grid from non-retired rows.
                // This happens only when a cache exists, though the update itself runs either way.
                await glAcctData.LoadDataAsync(WahooConnection, true);

                // Wahoo Refresh
                GridItemsSource = glAcctData.AccountTable.Rows.Where(wh => !wh.RetiredAccount.GetValueOrDefault()).ToWahooObservableCollection();

                await SetCurrentItem(glAcctData.AccountTable.Rows.FirstOrDefault(acct => acct.AutoIncrementID == holdId));
            }

            // Finish showing the update was successful
            WpfMessageBox.WpfMessageBox.Show(WpfWindow, "Accounts updated successfully.", "Accounts Updated Successfully", MessageBoxButton.OK, MessageBoxImage.Information);

            HideBusy();
        }
        catch (Exception ex)
        {
            // Any failure in the update or the reload lands here; it is logged and shown with the
            // exception attached.
            HideBusy();
            _logger?.LogError(ex, "There was an issue updating the accounts.");
            WpfMessageBox.WpfMessageBox.Show(WpfWindow, "There was an issue updating the accounts. Please try again.", "Issue Updating Accounts", MessageBoxButton.OK, MessageBoxImage.Error, exception:ex);
        }
    }

    #endregion
    // --------------------------------------------------------------------------------
    #region Methods
    private void DeleteAccount(GLAccts acct)
    {
        // Removes the account from the table and from every cache index: the ID index, its level's
        // list, the scanner-code index when it has a code, and RootList when it is at level 1.
        // Nothing reaches the database until the table's UpdateAsync runs.
        if (glAcctData != null)
        {
            glAcctData.AccountTable.DeleteRow(acct);
            glAcctData.AccountIndex.Remove(acct.AutoIncrementID);
            // Assumes AccountLevelIndex already has an entry for this account's level.
            glAcctData.AccountLevelIndex[acct.AcctLevel].Remove(acct);

            if (!string.IsNullOrEmpty(acct.ScannerCode))
            {
                glAcctData.ScanCodeIndex.Remove(acct.ScannerCode);
            }

            if (acct.AcctLevel == 1)
            {
                glAcctData.RootList.Remove(acct);
            }
        }
    }

    private void DeleteAccountChildren(ObservableCollection<GLAccts> acctList)
    {
        // Stops the recursion at leaf accounts, whose child list is null or empty.
        if (acctList == null || !acctList.Any())
        {
            return;
        }
        // Delete account and children, if no children: delete ancestor children
        foreach (var item in acctList)
        {
            // Descendants are removed depth-first, so each child is gone from the indices before
            // its parent.
            DeleteAccountChildren(item.ChildAccountList);
            DeleteAccount(item);
        }
    }

    private async Task DeleteAccountAncestors(GLAccts acct, ISqlInterfaceCalls? wahooConnection)
    {
        // Called with the parent of the account being deleted; null climbs past level 1 stop here.
        if (acct?.Parent?.ChildAccountList == null)
        {
            return;
        }
        
        // If acct has siblings, only acct itself is removed and the walk stops, so parents that
        // still have other children are never touched.
        if (acct.Parent.ChildAccountList.Count > 1)
        {
            // Remove account and leave
            acct.Parent.ChildAccountList.Remove(acct);
            DeleteAccount(acct);
            return;
        }

        // acct was its parent's only child; if acct is referenced anywhere (onlyCheckGiven true),
        // it and everything above it are kept.
        if (await IsAccountInUse(acct, wahooConnection!, true))
        {
            return;
        }
        
        // Recurses upward first, so a chain of single-child ancestors is removed from the top of
        // the emptied branch down to acct.
        await DeleteAccountAncestors(acct.Parent, wahooConnection);
        
        // If we didn't leave then we're allowed to delete this account
        DeleteAccount(acct);
    }

    /// <summary>
    /// Returns true at the first reference found. Segment-based references are checked by SQL
    /// (customers, fixed-asset debit and credit, inventory credit, PR types, GLTrans) and in the
    /// pre-fetched caches. ID-based references are checked in the caches for the account plus,
    /// unless onlyCheckGiven, all its descendants.
    /// </summary>
    private async Task<bool> IsAccountInUse(GLAccts acct, ISqlInterfaceCalls wahooConnection, bool onlyCheckGiven)
    {
        // Now check Customers to see if account is in use
        var acctLevels = new[]
            { acct.Acct1, acct.Acct2, acct.Acct3, acct.Acct4, acct.Acct5, acct.Acct6, acct.Acct7, acct.Acct8 };

        // The segment match uses a fixed Acct1 plus one equality per following non-empty segment
        // (see GetWhereString); a parent's partial segments therefore also match rows booked to
        // its children.
        var sql = $"SELECT TOP 1 CustomerID FROM {nameof(Customers)} WHERE Acct1='{EscapeSql(acctLevels[0])}'";
        sql += GetWhereString(acctLevels, "Acct");

        // The scalar is the first row's ID column; any non-zero value is taken as a reference.
        var count = await wahooConnection.ExecuteScalerAsync<int>(sql);
        if ( count != 0 )
        {
            return true;
        }

        // Fixed assets are checked twice, once on the debit segments and once on the credit
        // segments, each with its own column stub.
        sql = $"SELECT TOP 1 FixedAssId FROM {nameof(FixedAss)} WHERE DebitAcct1='{EscapeSql(acctLevels[0])}'";
        sql += GetWhereString(acctLevels, "DebitAcct");

        count = await wahooConnection.ExecuteScalerAsync<int>(sql);
        if ( count != 0 )
        {
            return true;
        }

        sql = $"SELECT TOP 1 FixedAssId FROM {nameof(FixedAss)} WHERE CreditAcct1='{EscapeSql(acctLevels[0])}'";
        sql += GetWhereString(acctLevels, "CreditAcct");

        count = await wahooConnection.ExecuteScalerAsync<int>(sql);
        if ( count != 0 )
        {
            return true;
        }

        sql = $"SELECT TOP 1 InventorId FROM {nameof(Inventor)} WHERE CreditAcct1='{EscapeSql(acctLevels[0])}'";
        sql += GetWhereString(acctLevels, "CreditAcct");

        count = await wahooConnection.ExecuteScalerAsync<int>(sql);
        if ( count != 0 )
        {
            return true;
        }

        // Each query comes from the same helper pair, so changing GetWhereString changes all of
        // them.
        sql = $"SELECT TOP 1 PRTypesId FROM {nameof(PRTypes)} WHERE Acct1='{EscapeSql(acctLevels[0])}'";
        sql += GetWhereString(acctLevels, "Acct");

        count = await wahooConnection.ExecuteScalerAsync<int>(sql);
        if ( count != 0 )
        {
            return true;
        }

        // Now check BillingCodes
        if ( _billingCodesTable.Rows.FirstOrDefault( fd =>
                  fd.DRAcct1 == acctLevels[0]
                  && (string.IsNullOrEmpty(acctLevels[1]) || fd.DRAcct2 == acctLevels[1])
                  && (string.IsNullOrEmpty(acctLevels[2]) || fd.DRAcct3 == acctLevels[2])
                  && (string.IsNullOrEmpty(acctLevels[3]) || fd.DRAcct4 == acctLevels[3])
                  && (string.IsNullOrEmpty(acctLevels[4]) || fd.DRAcct5 == acctLevels[4])
                  && (string.IsNullOrEmpty(acctLevels[5]) || fd.DRAcct6 == acctLevels[5])
                  && (string.IsNullOrEmpty(acctLevels[6]) || fd.DRAcct7 == acctLevels[6])
                  && (string.IsNullOrEmpty(acctLevels[7]) || fd.DRAcct8 == acctLevels[7])
              ) != null)
        {
            // Reached on a debit-segment match. In these in-memory matches the first segment must
            // be equal, and each empty segment of the checked account matches anything.
            return true;
        }

        if (_billingCodesTable.Rows.FirstOrDefault( fd =>
                fd.CRAcct1 == acctLevels[0]
                && (string.IsNullOrEmpty(acctLevels[1]) || fd.CRAcct2 == acctLevels[1])
                && (string.IsNullOrEmpty(acctLevels[2]) || fd.CRAcct3 == acctLevels[2])
                && (string.IsNullOrEmpty(acctLevels[3]) || fd.CRAcct4 == acctLevels[3])
                && (string.IsNullOrEmpty(acctLevels[4]) || fd.CRAcct5 == acctLevels[4])
                && (string.IsNullOrEmpty(acctLevels[5]) || fd.CRAcct6 == acctLevels[5])
                && (string.IsNullOrEmpty(acctLevels[6]) || fd.CRAcct7 == acctLevels[6])
                && (string.IsNullOrEmpty(acctLevels[7]) || fd.CRAcct8 == acctLevels[7])
            ) != null )
        {
            return true;
        }

        // Now check Vendors
        if ( _vendFileTable.Rows.FirstOrDefault(fd =>
                fd.Acct1 == acctLevels[0]
                && (string.IsNullOrEmpty(acctLevels[1]) || fd.Acct2 == acctLevels[1])
                && (string.IsNullOrEmpty(acctLevels[2]) || fd.Acct3 == acctLevels[2])
                && (string.IsNullOrEmpty(acctLevels[3]) || fd.Acct4 == acctLevels[3])
                && (string.IsNullOrEmpty(acctLevels[4]) || fd.Acct5 == acctLevels[4])
                && (string.IsNullOrEmpty(acctLevels[5]) || fd.Acct6 == acctLevels[5])
                && (string.IsNullOrEmpty(acctLevels[6]) || fd.Acct7 == acctLevels[6])
                && (string.IsNullOrEmpty(acctLevels[7]) || fd.Acct8 == acctLevels[7])
            ) != null )
        {
            return true;
        }

        // Now check Funds, if level 1
        if (acct.AcctLevel == 1 && _fundsTable.Rows.FirstOrDefault( fd => fd.AccountLink == acct.AutoIncrementID) != null)
        {
            // A fund can link only to a level-1 account here, so the AccountLink check on the
            // given row is skipped for deeper levels.
            return true;
        }

        // Holds the accounts whose IDs are checked against the ID-based references below.
        var acctsToCheck = new List<GLAccts>();

        // Get the IDs of the lower level accounts
        if (!onlyCheckGiven && acct.AcctLevel < AppSettings.SysNumberOfAccountLevelsUsed)
        {
            // Collects descendants level by level, from the next level down to the deepest level
            // in use; e.g. a level-2 account with 4 levels used gathers its level-3 and level-4
            // children.
            for (var i = acct.AcctLevel +1; i <= AppSettings.SysNumberOfAccountLevelsUsed; i++)
            {
                glAcctData?.GetLevelChildren(acct, i, ref acctsToCheck);
            }
        }
        else
        {
            // Reached when only the given account is wanted, or when it is already at the deepest
            // level; in that case the list is just the account.
            acctsToCheck.Add(acct);
        }
        
        // Null entries from GetLevelChildren are skipped rather than failing the check.
        var acctIds = new List<int>();
        foreach (var item in acctsToCheck)
        {
            if (item != null)
            {
                acctIds.Add(item.AutoIncrementID);
            }
        }

        // In the descendant branch the given account is not in acctsToCheck, so it is added here;
        // in the other branch it was already added above.
        if (!onlyCheckGiven)
        {
            //Add the given account as well
            acctIds.Add(acct.AutoIncrementID);
        }

        // Now check for transactions
        foreach (var id in acctIds)
        {
            // Now check BankToAccountMap
            if ( _bankToAccountTable.Rows.FirstOrDefault(fd => fd.AccountId == id) != null )
            {
                return true;
            }

            // Now check BarcodeTrans
            if ( _barcodeTransTable.Rows.FirstOrDefault(fd => fd.RefValueOne == id) != null )
            {
                return true;
            }

            // Now check BillingCodes
            if ( _billingCodesTable.Rows.FirstOrDefault(fd => fd.CreditAccountId == id || fd.DebitAccountId == id) != null )
            {
                return true;
            }

            // Now check Budget
            if ( _budgetTable.Rows.FirstOrDefault(fd => fd.GlAcctId == id) != null )
            {
                return true;
            }

            // Now check Drains
            if ( _drainsTable.Rows.FirstOrDefault(fd => fd.BankAccountLink == id || fd.InterestAccountLink == id) != null )
            {
                return true;
            }

            // Now check Funds
            if ( _fundsTable.Rows.FirstOrDefault(fd =>
                    fd.AccountLink == id
                    || fd.PayrollCashLink == id
                    || fd.DiscountEarnedLink == id
                    || fd.AccruedPayrollLink == id
                    || fd.AccountsPayableLink == id
                    || fd.EquipmentRentalLink == id
                    || fd.EmployerMatchLink == id
                    || fd.AccountsPayableCashLink == id
                    || fd.FundBalanceLink == id
                    || fd.ExpenseCreditLink == id
                    || fd.RevenueCreditLink == id
                    || fd.DueTo == id
                    || fd.DueFrom == id
                    || fd.UndepositedFundsLink == id
                    || fd.StateAdjustLink == id
                    || fd.FuelAdjustLink == id
                    || fd.RoadMAdjustLink == id
                    || fd.PartsAdjustLink == id
                    || fd.SignsAdjustLink == id
                    || fd.OtherAdjustLink == id
                ) != null )
            {
                return true;
            }

            // Now check TCTemplates
            if ( _templatesTable.Rows.FirstOrDefault(fd => fd.AccountID == id) != null )
            {
                return true;
            }

            // Now check Vendors
            if ( _vendFileTable.Rows.FirstOrDefault(fd => fd.AccountId == id) != null )
            {
                return true;
            }
        }

        // Now check GLTrans
        sql = $"SELECT TOP 1 TransactionId FROM GLTrans WHERE Acct1='{EscapeSql(acctLevels[0])}'";
        // Checked last, after every cheaper in-memory test has failed to find a reference.
        sql += GetWhereString(acctLevels, "Acct");

        count = await wahooConnection.ExecuteScalerAsync<int>(sql);
        if ( count != 0 )
        {
            return true;
        }

        // No reference found in any source, so the account may be deleted.
        return false;
    }

    /// <summary>Gets the where string.</summary>
    /// <param name="acctLevelsArray">The account levels array.</param>
    /// <param name="columnStub">The column stub.</param>
    private string GetWhereString(string[] acctLevelsArray, string columnStub)
    {
        // Builds the extra AND terms for levels 2 onward. Index i maps to column number i+1.
        // Example: levels {"10","200","",...} with stub "Acct" give " AND Acct2='200'".
        var result = string.Empty;

        // first value is already taken, skip it
        for (var i = 1; i < acctLevelsArray.Length; i++)
        {
            // Stops at the first empty segment, so any segment after a gap is ignored.
            if (string.IsNullOrEmpty(acctLevelsArray[i]))
            {
                break;
            }

            // Each value is passed through EscapeSql because it is embedded directly in the SQL
            // text.
            result += $" AND {columnStub}{i + 1}='{EscapeSql(acctLevelsArray[i])}'";
        }

        return result;
    }

    private static string EscapeSql(string value)
    {
        // Doubles each single quote so the value stays inside its quoted literal, e.g. O'Neil
        // becomes O''Neil.
        return value?.Replace("'", "''");
    }

    private void RetireChildren(GLAccts acct)
    {
        // Marks every descendant retired with the parent's RetiredDate, depth-first; the rows are
        // only changed in memory until the table is updated.
        if (acct.ChildAccountList != null)
        {
            foreach (var ac in acct.ChildAccountList)
            {
                ac.RetiredAccount = true;
                // Descendants share the date set on the account that was retired, not the current
                // time.
                ac.RetiredDate = acct.RetiredDate;

                if (ac.ChildAccountList != null && ac.ChildAccountList.Any())
                {
                    RetireChildren(ac);
                }
            }
        }
    }

    private List<GLAccts> ValidateAccountIntegrity(int levelIndex, string[] acctLevels)
    {
        // Collects newly created rows for any missing ancestors of the account being saved; the
        // caller adds the account itself and saves them all together.
        var autoparentArray = new List<GLAccts>();

        var tempAcctLevels = new string[8];
        // Copies the first seven segments into a working array, using empty strings for missing
        // ones.
        for (var i = 0; i < 7; i++)
        {
            tempAcctLevels[i] = string.Empty;
            var acctStr = acctLevels[i];
            if (!string.IsNullOrEmpty(acctStr))
            {
                tempAcctLevels[i] = acctStr;
            }
        }

        // Starts non-null, so when glAcctData is null the first HasValue check breaks at once and
        // no parents are created.
        int? id = 0;
        for (var i = levelIndex; i >= 0; i--)
        {
            if (glAcctData != null)
            {
                // Looks up the account formed by the segments still present; each pass below
                // blanks one more trailing segment.
                id = glAcctData.GetAccountId(tempAcctLevels[0], tempAcctLevels[1], tempAcctLevels[2], tempAcctLevels[3],
                    tempAcctLevels[4], tempAcctLevels[5], tempAcctLevels[6], tempAcctLevels[7]);
            }

            // The nearest existing ancestor ends the walk; everything above it exists already.
            if (id.HasValue)
            {
                break;
            }

            // The first pass is the account being saved, which the caller adds itself, so a row is
            // created only for the shorter prefixes after it.
            if (i != levelIndex)
            {
                var parentAccount = glAcctData?.AccountTable.NewRow(true);
                if (parentAccount != null)
                {
                    parentAccount.Acct1 = tempAcctLevels[0];
                    parentAccount.Acct2 = tempAcctLevels[1];
                    parentAccount.Acct3 = tempAcctLevels[2];
                    parentAccount.Acct4 = tempAcctLevels[3];
                    parentAccount.Acct5 = tempAcctLevels[4];
                    parentAccount.Acct6 = tempAcctLevels[5];
                    parentAccount.Acct7 = tempAcctLevels[6];
                    parentAccount.Acct8 = tempAcctLevels[7];
                    // Level is the number of segments kept, e.g. i=1 gives a level-2 parent made
                    // of segments 1 and 2.
                    parentAccount.AccountLevel = i + 1;
                    parentAccount.AcctLevel = i + 1;

                    autoparentArray.Add(parentAccount);
                }
            }
            
            // Trims one level before the next pass. Example: saving 10/20/30 with only 10 on file,
            // pass 2 misses, pass 1 creates 10/20 at level 2, and pass 0 finds 10 and stops.
            tempAcctLevels[i] = string.Empty;
        }

        return autoparentArray;
    }

    private void SetAccountState(GLAccts param)
    {
        // Inherited values are reset first so that a previous selection's text does not linger.
        InheritedAct51Code = string.Empty;
        ShowInheritedAct51 = false;
        
        if (ShowAct51)
        {
            // Only accounts without their own line ID inherit; the nearest ancestor that has one
            // wins, and its display text comes from Act51ItemsArray.
            if (param?.Act51LineId == null)
            {
                var parent = param?.Parent;
                // Walks Parent links upward until one with an Act51LineId is found or the root is
                // passed.
                while (parent != null)
                {
                    if (parent.Act51LineId != null)
                    {
                        InheritedAct51Code = Act51LineItem.Act51ItemsArray.FirstOrDefault(fd => fd.Act51LineItemId == parent.Act51LineId)?.Act51LineDisplay ?? string.Empty;
                        ShowInheritedAct51 = true;
                        break;
                    }
                    parent = parent.Parent;
                }
            }
        }
        
        // Utility actions need delete rights and are disabled for level-1 accounts; a null param
        // also enables them if CanDeleteItem is true, since null != 1.
        IsUtilityEnabled = CanDeleteItem && param?.AcctLevel != 1;
        // Modify is enabled only for accounts at the deepest level in use.
        IsModifyEnabled = CanDeleteItem && param?.AcctLevel == AppSettings.SysNumberOfAccountLevelsUsed;

        // Snapshot taken here so OnSaveChangesAsync can tell whether the retired flag was toggled
        // since selection.
        origRetired = param?.RetiredAccount ?? false;
    }

    #endregion
    // --------------------------------------------------------------------------------
    #region Overrides
    public override async Task OnCurrentItemChangedAsync(GLAccts oldValue, GLAccts newValue)
    {
        // Recomputes the inherited line, the button states and the retired snapshot for the new
        // selection before the base class handles it.
        SetAccountState(newValue);

        // Custom toolbar buttons act on a selected account, so they are enabled only when one
        // exists.
        if (CustomMaintToolbarButtons != null)
        {
            foreach (var item in CustomMaintToolbarButtons)
            {
                item.Enabled = newValue != null;
            }
        }

        // The base handler runs after the local state has been set.
        await base.OnCurrentItemChangedAsync(oldValue, newValue);
    }

    public override async Task OnAddAsync()
    {
        try
        {
            // The previous record is held before the pending-changes check, so a refused add
            // leaves _holdPreviousRecord set to it.
            State = "New";
            _holdPreviousRecord = CurrentItem;

            // Make sure that the current item doesn't have any pending changes
            if (await DoCheckIfWahooRecordHasPendingChanges(_holdPreviousRecord))
            {
                return;
            }

            // Grid updates are suspended while the blank row is added; OnCancelAddAsync and
            // OnSaveChangesAsync call DataGridEndUpdate.
            DataGridBeginUpdate();

            // Create a new Account
            if (glAcctData != null)
            {
                // NewRow(true) adds a new row to the account table and returns it.
                CurrentItem = glAcctData.AccountTable.NewRow(true);
            }

            // Stops the add if no new inserted row became current.
            if (CurrentItem == null || !CurrentItem.WahooModified.HasFlag(WahooRecordStatus.Inserted))
            {
                return;
            }

            OnPropertyChanged(nameof(CanChangeCode));

            IsAdding = true;

            // Sets the status to exactly Inserted, replacing any other flags on the new row.
            CurrentItem.WahooModified = WahooRecordStatus.Inserted;
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "An error occurred while trying to create a new Account.");
            WpfMessageBox.WpfMessageBox.Show(WpfWindow, "An error occurred while trying to create a new Account. Please try again.", "Unable To Create New Account", MessageBoxButton.OK, MessageBoxImage.Error, exception:ex);
        }
    }

    public override async Task OnCancelAddAsync(GLAccts param)
    {
        // Cancel any changes made
        try
        {
            // A null param skips the prompt; the user can still keep the new row by answering no.
            if (param != null && !await ShowCancelConfirmationAsync(WpfWindow!, "Are you sure you want to cancel?", "WelraBex", MenuId.Accounts))
            {
                return;
            }

            // Remove the new added account
            if (glAcctData != null)
            {
                // Removes the inserted row from the account table again.
                UndoTableChanges(glAcctData.AccountTable, param, true);
            }

            DataGridEndUpdate();
            // Returns to the account selected before OnAddAsync; _holdPreviousRecord is then
            // cleared so a later cancel cannot reuse it.
            await SetCurrentItem(_holdPreviousRecord);

            _holdPreviousRecord = null;

            await base.OnCancelAddAsync(param);
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "An error occurred while trying to canceling the new Account.");
            WpfMessageBox.WpfMessageBox.Show(WpfWindow, "An error occurred while trying to canceling the new Account. Please try again.", "Unable To Cancel New Account", MessageBoxButton.OK, MessageBoxImage.Error, exception:ex);
        }
    }

    public override async Task OnDeleteAsync(GLAccts param)
    {
        // Nothing selected, nothing to delete.
        if (param == null)
        {
            return;
        }

        try
        {
            ShowBusy("Deleting Account.");

            // Ask the user if they want to delete the item
            if (!await ShowDeleteConfirmationAsync(WpfWindow!, "Are you sure you want to delete the selected item?", "WelraBex", MenuId.Accounts))
            {
                // Busy is hidden without the extra flag when the user declines, as on the other
                // early exits.
                HideBusy(false);
                return;
            }

            // If we are adding then don't hit the database
            if (param.WahooModified.HasFlag(WahooRecordStatus.Inserted))
            {
                // A row that was never saved only needs to be dropped from memory and the indices;
                // no database checks apply.
                DeleteAccount(param);

                // Moves to the first record; IsAdding stays set only if that record is itself an
                // unsaved insert.
                await OnFirstAsync();
                IsAdding = CurrentItem?.WahooModified.HasFlag(WahooRecordStatus.Inserted) == true;

                HideBusy(false);
                return;
            }

            // Make sure that the current item doesn't have any pending changes
            if (CheckIfWahooRecordHasPendingChanges(param))
            {
                // Unsaved edits would be lost along with the row, so the delete is refused
                // instead.
                WpfMessageBox.WpfMessageBox.Show(WpfWindow, "Unable to delete. The Account you are deleting has been modified.", "Issue Deleting Account", MessageBoxButton.OK, MessageBoxImage.Error);
                HideBusy(false);
                
                return;
            }

            ShowBusy("Verifying the Account is not being used");
            // A fresh connection is used for the in-use checks and is also passed to
            // DeleteAccountAncestors.
            var wahooConnection = await StaticData.CreateWahooConnection();

            //Perform isAccInUse count check
            if (await IsAccountInUse(param, wahooConnection, false))
            {
                // Any reference to the account or, via IsAccountInUse with onlyCheckGiven false,
                // to its descendants blocks the delete.
                WpfMessageBox.WpfMessageBox.Show(WpfWindow, "The Account you are attempting to delete is currently in use.", "Account In Use", MessageBoxButton.OK, MessageBoxImage.Warning);

                HideBusy();
                return;
            }

            // The busy overlay is hidden before the transaction starts, so the rest of the delete
            // runs without it.
            HideBusy(false);
            if (glAcctData != null)
            {
                // The grid position is held so the selection lands near the deleted row after the
                // rebuild.
                var holdIndex = GetDataGridIndex;
                
                // Start a transaction
                var transId = await glAcctData.AccountTable.PortalInterfaceCalls.TransactionMaintAsync(0, TransactionActionEnum.Begin);

                // Delete the account(s)
                try
                {
                    // All descendants are removed from memory first; the in-use check above
                    // already covered them.
                    DeleteAccountChildren(param.ChildAccountList);

                    // If the parent keeps other children, the account is simply detached.
                    // Otherwise the ancestor walk removes any ancestors left empty, stopping at
                    // one that is in use or still has siblings.
                    if ((param.Parent?.ChildAccountList?.Count ?? 0) > 1)
                    {
                        // Delete account
                        param.Parent?.ChildAccountList?.Remove(param);
                    }
                    else
                    {
                        // Check and Delete anything above it
                        await DeleteAccountAncestors(param.Parent, wahooConnection);
                    }

                    // If this point reached, then safe to delete
                    DeleteAccount(param);

                    // Sends all pending row deletions under the transaction begun above.
                    await glAcctData.AccountTable.UpdateAsync(transId);

                    // Rebuilds the grid from the table with the current filter, so deleted rows
                    // disappear.
                    await OnFilterAsync(IsFiltered);

                    State = "Search";

                    //Complete the transaction
                    await glAcctData.AccountTable.PortalInterfaceCalls.TransactionMaintAsync(transId, TransactionActionEnum.Commit);

                    // Restores the held grid position now that the rebuilt source is in place.
                    SetDataGridIndex(holdIndex);

                    State = "Search";
                    IsAdding = false;
                }
                catch
                {
                    // Any failure rolls back the database work and reloads the screen, so memory
                    // matches the database again, then rethrows so the outer handler reports it.
                    await glAcctData.AccountTable.PortalInterfaceCalls.TransactionMaintAsync(transId, TransactionActionEnum.Rollback);
                    await OnRefreshAsync(false);
                    SetDataGridIndex(holdIndex);
                    throw;
                }
            }
        }
        catch (Exception ex)
        {
            HideBusy();
            _logger?.LogError(ex, "There was an issue deleting the selected Account.");
            WpfMessageBox.WpfMessageBox.Show(WpfWindow, "There was an issue deleting the selected Account. Please try again.", "Issue Deleting Account", MessageBoxButton.OK, MessageBoxImage.Error, exception:ex);
        }
        finally
        {
            // Runs on every path, including the early returns inside the try.
            HideBusy();
        }
    }

    public override async Task OnFilterAsync(object param)
    {
        // Only a bool parameter changes the view; other values go straight to the base handler.
        if (param is bool isFiltered)
        {
            {
                ShowBusy("Filtering Items");
                // The flag set here is also copied to _filters.ExcludeRetired below, so the tree
                // window follows the grid.
                IsFiltered = isFiltered;

                var keepItem = CurrentItem;
                var holdIndex = GetDataGridIndex;

                if (glAcctData != null)
                {
                    // Filtered builds a new collection of non-retired rows; unfiltered binds
                    // straight to the table rows.
                    GridItemsSource = isFiltered
                        ? glAcctData.AccountTable.Rows.Where(wh => !wh.RetiredAccount.GetValueOrDefault()).ToWahooObservableCollection()
                        : glAcctData.AccountTable.Rows;
                }

                // The selection is restored only in browse or edit states, not while adding.
                if (State == "Search" || State == "Modify")
                {
                    if (GridItemsSource is SynchronizedObservableCollection<GLAccts> collection)
                    {
                        if (keepItem != null)
                        {
                            // Restores the same account by ID in the new collection; it is not
                            // found when the account is retired and now hidden.
                            await SetCurrentItem(collection.FirstOrDefault(fd => fd.AutoIncrementID == keepItem.AutoIncrementID));

                            // If the account is no longer shown, the selection falls back to the
                            // old grid position.
                            if (CurrentItem == null)
                            {
                                SetDataGridIndex(holdIndex);
                            }
                        }
                    }
                }
            }

            // Update settings
            _filters.ExcludeRetired = IsFiltered;

            HideBusy(false);
        }

        // The base handler is called for every parameter type, after the local work.
        await base.OnFilterAsync(param);
    }

    /// <summary>Called when [refresh asynchronous].</summary>
    public override async Task OnRefreshAsync(bool reload = false)
    {
        try
        {
            ShowBusy("Loading Account Information");
            // The ID is held because LoadDataAsync replaces the row objects.
            var currentItemId = CurrentItem?.AutoIncrementID;

            // Make sure that the current item doesn't have any pending changes
            if (await DoCheckIfWahooRecordHasPendingChanges(CurrentItem))
            {
                // Unsaved edits stop the reload; the finally block still clears the busy overlay.
                return;
            }

            // The base refresh runs before IsFiltered is reset from the user setting below.
            await base.OnRefreshAsync(reload);

            // A refresh resets the filter to the user's setting, discarding any toggle made on
            // screen.
            IsFiltered = !AppSettings.UsrShowInactiveItems;

            if (glAcctData != null)
            {
                // Reloads every account row, and the indices built from them, into the shared
                // cache.
                await glAcctData.LoadDataAsync(WahooConnection, true);
            
                //Update the act51
                foreach (var account in glAcctData.AccountTable.Rows)
                {
                    // The line description is shown text looked up from the line ID; rows without
                    // an ID keep their loaded description.
                    if (account.Act51LineId != null)
                    {
                        account.Act51Description = Act51LineItem.Act51ItemsArray.FirstOrDefault(fd => fd.Act51LineItemId == account.Act51LineId)?.Act51LineDisplay ?? string.Empty;
                    }
                    // Setting the description must not count as an edit, so each row is marked
                    // Unchanged afterwards.
                    account.WahooModified = WahooRecordStatus.Unchanged;
                }
                
                // Wahoo Refresh
                GridItemsSource = !IsFiltered 
                    ? glAcctData.AccountTable.Rows 
                    : glAcctData.AccountTable.Rows.Where(wh => !wh.RetiredAccount.GetValueOrDefault()).ToWahooObservableCollection();
                
            }

            // Keeps the tree window's filter in step with the grid.
            _filters.ExcludeRetired = IsFiltered;

            if (glAcctData != null)
            {
                // Settings are copied before the layout code below reads them.
                AccountControlSet = glAcctData.AccountCtrlSettings;

                // The held account is looked up in all rows; if it is now filtered out it is still
                // set as current.
                await SetCurrentItem(glAcctData.AccountTable.Rows.FirstOrDefault(acct => acct.AutoIncrementID == currentItemId));
            }
            
            // If the main window exists then disable the appropriate account boxes
            if (WpfWindow is AccountsWindow window)
            {
                // Level n uses box n-1, and its layout column is n, because column 0 of BoxLayout
                // is not a segment box.
                acctBoxes = [window.BoxAcct1, window.BoxAcct2, window.BoxAcct3, window.BoxAcct4, window.BoxAcct5, window.BoxAcct6, window.BoxAcct7, window.BoxAcct8];

                // The width of "W" in the first box's font is the unit used to size each segment
                // column.
                var textSize = new FormattedText("W", System.Globalization.CultureInfo.GetCultureInfo("en-us"), FlowDirection.LeftToRight, new Typeface(acctBoxes[0].FontFamily, acctBoxes[0].FontStyle,
                    acctBoxes[0].FontWeight, acctBoxes[0].FontStretch), acctBoxes[0].FontSize, Brushes.Black,
                    VisualTreeHelper.GetDpi(WpfWindow).PixelsPerDip).Width;

                if (AccountControlSet != null)
                {

                    // Configured maximum character lengths for levels 1–8, used as star weights
                    // and width caps below.
                    int[] acctWidths =
                    {
                        AccountControlSet.Account1Length, AccountControlSet.Account2Length, AccountControlSet.Account3Length, AccountControlSet.Account4Length, 
                        AccountControlSet.Account5Length, AccountControlSet.Account6Length, AccountControlSet.Account7Length, AccountControlSet.Account8Length
                    };
                    
                    // Each used level gets a minimum of 2.5 W, a star share in proportion to its
                    // length, and a cap of length × W. E.g. lengths 4 and 2 with W = 10 give a 2:1
                    // split, caps of 40 and 20, and a minimum of 25 each.
                    for (var i = 0; i < AccountControlSet.AccountLevelsUsed; i++)
                    {
                        window.BoxLayout.ColumnDefinitions[i + 1].MinWidth = textSize * 2 + textSize * 0.5;
                        window.BoxLayout.ColumnDefinitions[i + 1].Width = new GridLength(acctWidths[i], GridUnitType.Star);
                        window.BoxLayout.ColumnDefinitions[i + 1].MaxWidth = textSize * acctWidths[i];
                    }

                    // Levels past the used count get no minimum width and an Auto column, and
                    // their boxes are collapsed and skipped by focus.
                    for (var i = AccountControlSet.AccountLevelsUsed; i < acctBoxes.Length; i++)
                    {
                        window.BoxLayout.ColumnDefinitions[i + 1].MinWidth = 0;
                        window.BoxLayout.ColumnDefinitions[i + 1].Width = GridLength.Auto;

                        if (acctBoxes[i] != null) acctBoxes[i].Focusable = false;
                        if (acctBoxes[i] != null) acctBoxes[i].Visibility = Visibility.Collapsed;
                    }

                    // Set visibility of grid columns
                    for (var i = 8; i > AccountControlSet.AccountLevelsUsed; i--)
                    {
                        // Grid columns 0–7 are the segment columns; those past the used levels are
                        // hidden and locked. E.g. 5 levels used hides indexes 5, 6 and 7.
                        window.MainDataGrid.Columns[i-1].IsHidden = true;
                        window.MainDataGrid.Columns[i-1].AllowResizing = false;
                    }
                }
            }

            // Do some data pre-fetching for the accounts view.
            _bankToAccountTable.Rows.SuppressChangeNotifications = true;
            // Each cache loads just the columns IsAccountInUse reads, with change notifications
            // off during the bulk read and turned back on after.
            await _bankToAccountTable.PrepareWahooQueryAndReadResults("SELECT AccountId FROM BankToAccountMap");
            _bankToAccountTable.Rows.SuppressChangeNotifications = false;

            _barcodeTransTable.Rows.SuppressChangeNotifications = true;
            await _barcodeTransTable.PrepareWahooQueryAndReadResults("SELECT RefValueOne FROM BarCodeTrans WHERE RefType=1");
            _barcodeTransTable.Rows.SuppressChangeNotifications = false;

            _billingCodesTable.Rows.SuppressChangeNotifications = true;
            await _billingCodesTable.PrepareWahooQueryAndReadResults("SELECT CreditAccountId, DebitAccountId FROM BillingCodes");
            _billingCodesTable.Rows.SuppressChangeNotifications = false;

            _budgetTable.Rows.SuppressChangeNotifications = true;
            await _budgetTable.PrepareWahooQueryAndReadResults("SELECT GlAcctId FROM Budget");
            _budgetTable.Rows.SuppressChangeNotifications = false;

            _drainsTable.Rows.SuppressChangeNotifications = true;
            await _drainsTable.PrepareWahooQueryAndReadResults("SELECT BankAccountLink, InterestAccountLink FROM Drains");
            _drainsTable.Rows.SuppressChangeNotifications = false;

            _fundsTable.Rows.SuppressChangeNotifications = true;
            // These are every fund column that the ID-based check in IsAccountInUse compares
            // against.
            await _fundsTable.PrepareWahooQueryAndReadResults("SELECT AccountLink, PayrollCashLink, DiscountEarnedLink, AccruedPayrollLink, AccountsPayableLink, EquipmentRentalLink, EmployerMatchLink, AccountsPayableCashLink, FundBalanceLink, ExpenseCreditLink, RevenueCreditLink, DueTo, DueFrom, UndepositedFundsLink, StateAdjustLink, FuelAdjustLink, RoadMAdjustLink, PartsAdjustLink, SignsAdjustLink, OtherAdjustLink FROM Funds");
            _fundsTable.Rows.SuppressChangeNotifications = false;

            _templatesTable.Rows.SuppressChangeNotifications = true;
            await _templatesTable.PrepareWahooQueryAndReadResults("SELECT AccountID FROM TCTemplates");
            _templatesTable.Rows.SuppressChangeNotifications = false;

            _vendFileTable.Rows.SuppressChangeNotifications = true;
            await _vendFileTable.PrepareWahooQueryAndReadResults("SELECT AccountId FROM VendFile");
            _vendFileTable.Rows.SuppressChangeNotifications = false;
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "There was an issue loading the Account information.");
            WpfMessageBox.WpfMessageBox.Show(WpfWindow, "There was an issue loading the Account information. Please try again.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, exception:ex);
        }
        finally
        {
            // Clears the overlay even when an exception or an early return ended the refresh.
            HideBusy(false);
        }
    }

    public override async Task OnReloadRecordAsync(GLAccts param)
    {
        try
        {
            // Nothing to reload for a null record.
            if (param == null)
            {
                return;
            }

            // A row that was never saved has nothing in the database to reload from.
            if (param.WahooModified.HasFlag(WahooRecordStatus.Inserted))
            {
                return;
            }
            
            if (glAcctData != null)
            {
                // Reads this row again from the database and then rebuilds its links in the cache.
                await glAcctData.AccountTable.RefreshRow(param, "select * from GLAccts");
                glAcctData.ReinitializeAccount(param);
            
            }

            // The description is recomputed from the line ID, and cleared when the line ID is
            // null.
            if (param.Act51LineId != null)
            {
                param.Act51Description = Act51LineItem.Act51ItemsArray.FirstOrDefault(fd => fd.Act51LineItemId == param.Act51LineId)?.Act51LineDisplay ?? string.Empty;
            }
            else
            {
                param.Act51Description = null;
            }
            
            // Marks the reloaded row Unchanged so the description update above is not counted as
            // an edit.
            param.WahooModified = WahooRecordStatus.Unchanged;

            // The state is refreshed from the reloaded values, including the retired snapshot.
            SetAccountState(param);

            await base.OnReloadRecordAsync(param);
        }
        catch (WahooReadIndexNotFoundException)
        {
            // The row no longer exists in the database, so it is dropped from the table too.
            if (param != null)
            {
                glAcctData?.AccountTable.Rows.Remove(param);
            }
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "There was an issue reloading the Account record.");
            WpfMessageBox.WpfMessageBox.Show(WpfWindow, "There was an issue reloading the Account record.", "Reload Error", MessageBoxButton.OK, MessageBoxImage.Error, exception:ex);
        }
    }

    public override async Task<bool> OnSaveChangesAsync(GLAccts glacct, bool showSuccessMessage, bool stayOnRecord)
    {
        // Returning false tells the caller that nothing was saved.
        if (glacct == null)
        {
            return false;
        }

        // need to clean up for leading/trailing whitespace
        glacct.Acct1 = glacct.Acct1.Trim();
        // Segments are trimmed before validation and saving, so "  10 " and "10" are treated as
        // the same code.
        glacct.Acct2 = glacct.Acct2?.Trim();
        glacct.Acct3 = glacct.Acct3?.Trim();
        glacct.Acct4 = glacct.Acct4?.Trim();
        glacct.Acct5 = glacct.Acct5?.Trim();
        glacct.Acct6 = glacct.Acct6?.Trim();
        glacct.Acct7 = glacct.Acct7?.Trim();
        glacct.Acct8 = glacct.Acct8?.Trim();

        // Segments gathered in level order for the checks below and for ValidateAccountIntegrity.
        var acctLevels = new[] { glacct.Acct1, glacct.Acct2, glacct.Acct3, glacct.Acct4, glacct.Acct5, glacct.Acct6, glacct.Acct7, glacct.Acct8 };

        // Do we have at least one level given?
        if (acctLevels.All(string.IsNullOrEmpty))
        {
            WpfMessageBox.WpfMessageBox.Show(WpfWindow, "Please enter an account number.", "Missing Account Number", MessageBoxButton.OK, MessageBoxImage.Warning);
            return false;
        }

        // Index of the deepest non-empty segment, e.g. 10/20/(empty)… gives 1, which means level
        // 2.
        var lastAccount = 0;
        for (var i = 7; i >= 0; i--)
        {
            if (!string.IsNullOrEmpty(acctLevels[i]))
            {
                lastAccount = i;
                break;
            }
        }

        // Make sure entries are valid
        for (var i = 0; i <= lastAccount; i++)
        {
            // Every segment up to the deepest one must be filled; e.g. 10/(empty)/30 is rejected
            // as having a gap.
            var acctStr = acctLevels[i];

            // Check for Missing Levels
            if (string.IsNullOrEmpty(acctStr))
            {
                WpfMessageBox.WpfMessageBox.Show(WpfWindow, "The account number entered is missing a segment. Please enter a complete account number.",
                    "Incomplete Account Number", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            // Check for Bad Level entries
            if (Validators.IsValidCode(acctStr))
            {
                // Valid segments move on to the next level; any other value falls through to the
                // invalid-character warning.
                continue;
            }

            WpfMessageBox.WpfMessageBox.Show(WpfWindow, "The account number contains an invalid character." + Environment.NewLine +
                                                        "Please make sure that the account number does not contain either an apostrophe (') or a double quote (\").",
                "Invalid Character", MessageBoxButton.OK, MessageBoxImage.Warning);
            HideBusy(false);
            return false;
        }

        // Do a few checks before submitting to the databases
        if (AccountControlSet != null)
        {
            // Check type to see if we have no levels
            if (lastAccount + 1 == AccountControlSet.AccountLevelsUsed)
            {
                // Type and name are required only for accounts at the deepest level in use;
                // higher-level accounts may be saved without them.
                if (string.IsNullOrEmpty(glacct.AcctType))
                {
                    WpfMessageBox.WpfMessageBox.Show(WpfWindow, "Please select a type for this account.", "No Type Selected", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }

                if (string.IsNullOrEmpty(glacct.AcctName))
                {
                    WpfMessageBox.WpfMessageBox.Show(WpfWindow, "Please a name for this account.", "No Name Entered", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
            }
        }

        // Save the account
        ShowBusy("Saving Account");
        try
        {
            // New and edited accounts take separate paths; a record with neither flag skips
            // straight to the reload below.
            if (glacct.WahooModified.HasFlag(WahooRecordStatus.Inserted))
            {
                if (glAcctData != null)
                {
                    // Get the Id of the account
                    var i = glAcctData.GetAccountId(glacct.Acct1, glacct.Acct2, glacct.Acct3, glacct.Acct4, glacct.Acct5, glacct.Acct6, glacct.Acct7, glacct.Acct8);

                    // An existing account with the same segments and a different ID means the
                    // number is taken.
                    if (i.HasValue && i != glacct.AutoIncrementID)
                    {
                        HideBusy(false);
                        WpfMessageBox.WpfMessageBox.Show(WpfWindow, "An account already exists with this account number. Please select a different account number.", "Account Number Already Exists", MessageBoxButton.OK, MessageBoxImage.Warning);

                        return false;
                    }
                }

                // Level equals the number of segments filled, e.g. 10/20/30 gives level 3.
                glacct.AccountLevel = lastAccount + 1;
                glacct.AcctLevel = lastAccount + 1;

                // A line ID of -1 is stored as null.
                if (glacct.Act51LineId == -1)
                {
                    glacct.Act51LineId = null;
                }

                // Make sure that at least all of the parent accounts exist to maintain database integrity.
                var addedAccts = ValidateAccountIntegrity(lastAccount, acctLevels);
                // The new account goes last, after any parents created for it.
                addedAccts.Add(glacct);

                // Update the accounts
                if (glAcctData != null)
                {
                    // One update writes the new account together with any auto-created parents.
                    await glAcctData.AccountTable.UpdateAsync();
                
                    foreach (var acct in addedAccts)
                    {
                        // Indices are updated for every saved row, and level-1 rows are added to
                        // RootList as well.
                        glAcctData.UpdateIndices(acct);

                        if (acct.AcctLevel == 1)
                        {
                            glAcctData.RootList?.Add(acct);
                        }
                    }
                    // Order adds so lower level accounts get top level accounts
                    foreach (var acct in addedAccts.OrderBy(ob => ob.AcctLevel))
                    {
                        // Runs in ascending level order, so a parent is initialized in the cache
                        // before its children look it up.
                        glAcctData.ReinitializeAccount(acct);

                        //Do not reload these accounts to keep the id
                        acct.WahooModified = WahooRecordStatus.Unchanged;
                    }
                }

                if (showSuccessMessage)
                {
                    WpfMessageBox.WpfMessageBox.Show(WpfWindow, "The changes made to this account have been saved successfully.", "Changes saved successfully", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            else if (glacct.WahooModified.HasFlag(WahooRecordStatus.Modified)) // Only need to check for edits
            {
                // Same -1 to null rule as on insert.
                if (glacct.Act51LineId == -1)
                {
                    glacct.Act51LineId = null;
                }

                // Acts only when the retired flag has changed since the record was selected.
                if (origRetired != glacct.RetiredAccount.GetValueOrDefault(false))
                {
                    // Retire Children as well
                    if (glacct.RetiredAccount.GetValueOrDefault() && glacct.ChildAccountList != null && glacct.ChildAccountList.Any())
                    {
                        // Retiring an account with children retires the whole subtree, using this
                        // account's date.
                        RetireChildren(glacct);
                    }
                    else if( !glacct.RetiredAccount.GetValueOrDefault() )
                    {
                        // Unretiring clears the date and reactivates every ancestor up to the
                        // root, since an active account needs active parents.
                        glacct.RetiredDate = null;

                        // Unretire ancestors since this account is active again
                        var parent = glacct.Parent;
                        while (parent != null)
                        {
                            parent.RetiredAccount = false;
                            parent.RetiredDate = null;
                            parent = parent.Parent;
                        }
                    }
                    // The snapshot is updated so that saving again does not repeat the cascade.
                    origRetired = glacct.RetiredAccount.GetValueOrDefault(false);
                }

                if (glAcctData != null)
                {
                    // Grid updates are suspended while the table update writes the rows, including
                    // any children or ancestors changed above.
                    DataGridBeginUpdate();
                    await glAcctData.AccountTable.UpdateAsync();
                    glAcctData.ReinitializeAccount(glacct);

                    glacct.WahooModified = WahooRecordStatus.Unchanged;
                
                    if (showSuccessMessage)
                    {
                        await ShowSaveConfirmationAsync(WpfWindow!, "The changes made to this account have been saved successfully.", "Changes saved successfully", MenuId.Accounts);
                    }
                }
            }

            IsAdding = false;
            _holdPreviousRecord = null;

            // Re-reads the saved row from the database, so in-memory values match what was stored.
            await OnReloadRecordAsync(glacct);

            // reset grid binding
            DataGridEndUpdate();
            DataGridEndUpdate();

            if (IsFiltered)
            {
                // Setting State to Modify lets OnFilterAsync restore the saved account when it
                // rebuilds the filtered grid.
                State = "Modify";
                await OnFilterAsync(true);
            }

            // Selects the saved account after the grid has been rebuilt.
            if (stayOnRecord)
            {
                await SetCurrentItem(glacct);
            }

            if (stayOnRecord)
            {
                await SetCurrentItem(glacct);
            }

            // Whether the code can be changed depends on the saved state, so bindings are told to
            // re-read it.
            OnPropertyChanged(nameof(CanChangeCode));
            
            HideBusy(false);
            return true;
        }
        catch (Exception ex)
        {
            HideBusy();
            _logger?.LogError(ex, "There was an issue saving the account.");
            WpfMessageBox.WpfMessageBox.Show(WpfWindow, "There was an issue saving the account.", "Issue Saving Account", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
            return false;
        }
    }

    public override async Task OnLoadedAsync(object passed)
    {
        try
        {
            // The base handler runs first, then security rights are loaded for the accounts menu.
            await base.OnLoadedAsync(passed);

            RefreshUserSecurityRights(MenuId.Accounts);

            ShowBusy("Loading Window");
            // Set menu options
            switch ((DravelorProducts)StaticData.SysProductId)
            {
                // For other product values, both flags keep their field defaults.
                case DravelorProducts.GALTEZA:
                    ShowTrunkline = false;
                    ShowAct51 = false;
                    break;
                case DravelorProducts.POW:
                case DravelorProducts.KOTG:
                    ShowTrunkline = true;
                    ShowAct51 = true;
                    break;
            }

            // Do a little pre-fetching.
            // Setting up global tables
            this.WahooTableConfiguration(_accountTable);
            // The caches must be configured here because OnRefreshAsync queries them.
            this.WahooTableConfiguration(_bankToAccountTable);
            this.WahooTableConfiguration(_barcodeTransTable);
            this.WahooTableConfiguration(_billingCodesTable);
            this.WahooTableConfiguration(_budgetTable);
            this.WahooTableConfiguration(_drainsTable);
            this.WahooTableConfiguration(_fundsTable);
            this.WahooTableConfiguration(_templatesTable);
            this.WahooTableConfiguration(_vendFileTable);

            // Search is the browsing state, which OnFilterAsync needs in order to restore the
            // selection.
            State = "Search";

            // Loads the accounts, lays out the boxes and pre-fetches the caches.
            await OnRefreshAsync();

            SearchWindowOnTop();
            
            HideBusy(false);
        }
        catch (Exception ex)
        {
            HideBusy();
            _logger?.LogError(ex, "Unable to load Accounts.");

            WpfMessageBox.WpfMessageBox.Show(WpfWindow, "Unable to load Accounts.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, exception:ex);
            
            // The window is marked loaded before it is closed after a load failure.
            IsLoadedCompleted = true;
            WpfWindow.Close();
        }
    }

    public override async Task<bool> OnClosingAsync()
    {
        // The base class decides whether closing is allowed; shutdown is considered only if it is.
        var canClose = await base.OnClosingAsync();

        if (canClose && exitApplication)
        {
            // Set by a confirmed renumber or transaction change; the whole program shuts down
            // instead of just closing this window.
            await Task.Run(() => ShutdownProgram(WpfWindow));
        }

        return canClose;
    }

    #endregion
}
