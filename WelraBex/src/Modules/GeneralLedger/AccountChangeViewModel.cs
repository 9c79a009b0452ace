/*
 * Lets a user renumber one segment of an existing general ledger account and pushes that change
 * through every table this code updates that stores account segments. On load, OnLoadedAsync
 * fetches the account data and control settings, then sizes and hides the eight segment boxes to
 * match the levels in use. Choosing an original account through OriginalAccountId copies its
 * segments into NewAccountNumbers, which the user then edits. ChangeAccountNumberAsync validates
 * the edit and builds one batch of UPDATE statements, plus INSERTs of missing parent accounts from
 * GetBackfillAccountsQuery. It runs that batch in a single transaction and then reloads the cached
 * data. Once a change has been attempted, closing the window also shuts the program down.
 */
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Tables;
using WelraBex.Common;
using Syncfusion.Windows.Controls.Input;
using Syncfusion.Windows.Shared;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows;

namespace WelraBex.Modules.GeneralLedger
{
    public partial class AccountChangeViewModel : GaltezaBaseViewModel
    {
        private readonly ILogger<AccountChangeViewModel> _logger;
        /// <summary>
        /// Null when the parameterless constructor is used, so every use here goes through a null
        /// check or null-conditional access.
        /// </summary>
        private readonly GlAcctData? _glAcctData;

        /// <summary>
        /// Settings taken from the loaded account data with alpha search and box mode switched on.
        /// The object is replaced after each reload.
        /// </summary>
        [ObservableProperty]
        public partial AccountControlSettings? AccountControlSet { get; set; }

        /// <summary>
        /// Reset to a new empty account after a successful change.
        /// </summary>
        [ObservableProperty]
        private GLAccts _origAcct = new GLAccts();

        /// <summary>
        /// Always holds eight entries, one per segment level, starting empty. Code reads and writes
        /// indexes 0 to 7 directly, so the count must stay at eight.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<string> _newAccountNumbers = new ObservableCollection<string>() { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };

        /// <summary>
        /// Id of the account being renumbered; 0 means none is chosen. Setting it runs
        /// OnOriginalAccountIdChanged.
        /// </summary>
        [ObservableProperty]
        public partial int OriginalAccountId { get; set; }

        [ObservableProperty]
        public partial FilterSettings? FilteredSettings { get; set; }

        /// <summary>
        /// The eight segment text boxes in level order. It is filled only when the window is an
        /// AccountChangeWindow.
        /// </summary>
        private SfTextBoxExt[]? _acctBoxes;

        /// <summary>
        /// Set at the start of every change attempt and read by OnClosingAsync when the window
        /// closes.
        /// </summary>
        private bool _exitApplication;

        /// <summary>
        /// Leaves the logger and data fields null, which is why they are always reached through
        /// null checks.
        /// </summary>
        public AccountChangeViewModel() { }

        public AccountChangeViewModel(ILogger<AccountChangeViewModel> logger, GlAcctData pglAcctData) : this()
        {
            _logger = logger;
            _glAcctData = pglAcctData;
        }

        /// <summary>
        /// Loads account data, builds the control settings and lays out the segment columns. Any
        /// failure is logged, shown with the exception attached, and ends the screen by closing its
        /// window.
        /// </summary>
        public override async Task OnLoadedAsync(object passed)
        {
            try
            {
                ShowBusy("Loading Account Information");

                SingleUserWarning(WpfWindow);

                await base.OnLoadedAsync(passed);

                RefreshUserSecurityRights(MenuId.ProjectsMaint);

                (passed as Window)?.Close();

                if (_glAcctData is not null)
                {
                    await _glAcctData.LoadDataAsync(WahooConnection);
                    // Taken through Copy, then switched to alpha search and box mode before being
                    // published to AccountControlSet for binding.
                    var ct = _glAcctData.AccountCtrlSettings.Copy();
                    ct.SearchType = AccountSearchMode.Alpha;
                    ct.UseBoxMode = true;

                    AccountControlSet = ct;
                }

                if (WpfWindow is AccountChangeWindow ctlWindow)
                {
                    _acctBoxes = new[] { ctlWindow.BoxAcct1, ctlWindow.BoxAcct2, ctlWindow.BoxAcct3, ctlWindow.BoxAcct4, ctlWindow.BoxAcct5, ctlWindow.BoxAcct6, ctlWindow.BoxAcct7, ctlWindow.BoxAcct8 };

                    // The account control's character width is the unit for every column width
                    // below.
                    double wid = ctlWindow.AcctControl.CharacterWidth;

                    if (AccountControlSet is not null)
                    {
                        var acctLength = new List<int>
                        {
                            AccountControlSet.Account1Length, AccountControlSet.Account2Length, AccountControlSet.Account3Length
                            , AccountControlSet.Account4Length, AccountControlSet.Account5Length, AccountControlSet.Account6Length
                            , AccountControlSet.Account7Length, AccountControlSet.Account8Length
                        };

                        // Column i + 1 holds segment i, so the grid's first column is left
                        // untouched. MinWidth is two and a half characters, and Width is a star
                        // share weighted by the segment length. MaxWidth is one character per
                        // allowed position. With a width of 8 and a length of 4, the column ranges
                        // from 20 to 32 and takes 4 star shares.
                        for (int i = 0; i < AccountControlSet.AccountLevelsUsed; i++)
                        {
                            ctlWindow.BoxLayout.ColumnDefinitions[i + 1].MinWidth = (wid * 2) + (wid * .5);

                            ctlWindow.BoxLayout.ColumnDefinitions[i + 1].Width = new GridLength(acctLength[i], GridUnitType.Star);

                            ctlWindow.BoxLayout.ColumnDefinitions[i + 1].MaxWidth = wid * acctLength[i];
                        }

                        // Columns for levels beyond AccountLevelsUsed shrink to auto width. Their
                        // boxes leave the tab order and are collapsed out of the layout.
                        for (int i = AccountControlSet.AccountLevelsUsed; i < _acctBoxes.Length; i++)
                        {
                            ctlWindow.BoxLayout.ColumnDefinitions[i + 1].MinWidth = 0;
                            ctlWindow.BoxLayout.ColumnDefinitions[i + 1].Width = GridLength.Auto;

                            _acctBoxes[i]?.Focusable = false;
                            _acctBoxes[i]?.Visibility = Visibility.Collapsed;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _logger?.LogError(e, "Unable to load Change Account Number.");

                WpfMessageBox.Show(WpfWindow, "Unable to load Change Account Number.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.Cancel, MessageBoxOptions.None, -1, e);

                // Loading is flagged complete on the error path too, before the window is closed.
                IsLoadedCompleted = true;

                WpfWindow.Close();
            }
            finally { HideBusy(false); }
        }

        /// <summary>
        /// After a change attempt, ShutdownProgram runs on a thread pool thread and is awaited
        /// before the base closing logic returns its result.
        /// </summary>
        public override async Task<bool> OnClosingAsync()
        {
            if (_exitApplication) await Task.Run(() => ShutdownProgram(WpfWindow));

            return await base.OnClosingAsync();
        }

        /// <summary>
        /// Generated hook that runs when OriginalAccountId changes. A nonzero id matching a cached
        /// account copies its eight segments into the boxes, with missing ones as empty strings. A
        /// nonzero id with no match leaves the boxes as they were, and zero clears all eight.
        /// </summary>
        partial void OnOriginalAccountIdChanged(int value)
        {
            if (value != 0)
            {
                var acct = _glAcctData?.GetGlAcctsFromId(value);

                if (acct is not null)
                {
                    // Segment one is copied without an empty-string fallback, unlike the deeper
                    // segments.
                    NewAccountNumbers[0] = acct.Acct1;
                    NewAccountNumbers[1] = acct.Acct2 ?? string.Empty;
                    NewAccountNumbers[2] = acct.Acct3 ?? string.Empty;
                    NewAccountNumbers[3] = acct.Acct4 ?? string.Empty;
                    NewAccountNumbers[4] = acct.Acct5 ?? string.Empty;
                    NewAccountNumbers[5] = acct.Acct6 ?? string.Empty;
                    NewAccountNumbers[6] = acct.Acct7 ?? string.Empty;
                    NewAccountNumbers[7] = acct.Acct8 ?? string.Empty;
                }
            }
            else
            {
                NewAccountNumbers[0] = string.Empty;
                NewAccountNumbers[1] = string.Empty;
                NewAccountNumbers[2] = string.Empty;
                NewAccountNumbers[3] = string.Empty;
                NewAccountNumbers[4] = string.Empty;
                NewAccountNumbers[5] = string.Empty;
                NewAccountNumbers[6] = string.Empty;
                NewAccountNumbers[7] = string.Empty;
            }
        }

        /// <summary>
        /// Exposed to the view as ChangeAccountNumberCommand. Each failed check shows a warning and
        /// returns before any SQL that changes data is built.
        /// </summary>
        [RelayCommand]
        private async Task ChangeAccountNumberAsync()
        {
            try
            {
                ShowBusy("Attempting to change account number");

                // Set before any validation, so even a rejected attempt makes OnClosingAsync shut
                // the program down.
                _exitApplication = true;

                // The original is read from the cached data. An id of 0, or one not in the cache,
                // stops here.
                var origAcct = _glAcctData?.GetGlAcctsFromId(OriginalAccountId);

                if (origAcct is null)
                {
                    WpfMessageBox.Show(WpfWindow, "The entered original account does not exist. Please enter an existing account number.", "Account Number Does Not Exist", MessageBoxButton.OK, MessageBoxImage.Warning);

                    HideBusy(false);

                    return;
                }

                // Original segments in level order, so index i lines up with NewAccountNumbers[i].
                string[] origAcctNumArray = { origAcct.Acct1, origAcct.Acct2, origAcct.Acct3, origAcct.Acct4, origAcct.Acct5, origAcct.Acct6, origAcct.Acct7, origAcct.Acct8 };

                // Trimming in place means the bound boxes show the trimmed values, and every later
                // check and SQL string uses them.
                NewAccountNumbers[0] = NewAccountNumbers[0].Trim();
                NewAccountNumbers[1] = NewAccountNumbers[1].Trim();
                NewAccountNumbers[2] = NewAccountNumbers[2].Trim();
                NewAccountNumbers[3] = NewAccountNumbers[3].Trim();
                NewAccountNumbers[4] = NewAccountNumbers[4].Trim();
                NewAccountNumbers[5] = NewAccountNumbers[5].Trim();
                NewAccountNumbers[6] = NewAccountNumbers[6].Trim();
                NewAccountNumbers[7] = NewAccountNumbers[7].Trim();

                // Segments must be filled from the first onward with no gaps. hasNull records that
                // an empty segment has been seen, and any filled segment after it is rejected. For
                // example, 10, empty, 30 fails at index 2, while 10, 20 followed by six empties
                // passes. Each filled segment must also pass Validators.IsValidCode.
                bool hasNull = false;

                for (int i = 0; i <= 7; i++)
                {
                    if (string.IsNullOrEmpty(NewAccountNumbers[i]))
                    {
                        hasNull = true;

                        continue;
                    }

                    if (hasNull)
                    {
                        WpfMessageBox.Show(WpfWindow, "The account number entered is missing a segment. Please enter a complete account number.", "Incomplete Account Number", MessageBoxButton.OK, MessageBoxImage.Warning);

                        HideBusy(false);

                        return;
                    }

                    if (!Validators.IsValidCode(NewAccountNumbers[i]))
                    {
                        WpfMessageBox.Show(WpfWindow, $"The new account number contains an invalid character." + Environment.NewLine + "Please make sure that the new account number does not contain either an apostrophe (') or a double quote (\").", "Invalid Character", MessageBoxButton.OK, MessageBoxImage.Warning);

                        HideBusy(false);

                        return;
                    }
                }

                // Level is the position of the last filled segment, counted from 1, so three
                // filled segments give level 3. It must equal the original's AcctLevel, so a
                // change can neither add nor drop segments.
                int level = 0;

                for (int i = 7; i >= 0; i--)
                {
                    if (!string.IsNullOrEmpty(NewAccountNumbers[i]))
                    {
                        level = i + 1;
                        break;
                    }
                }

                if (origAcct.AcctLevel != level)
                {
                    WpfMessageBox.Show(WpfWindow, "The account number entered must be the same level as the original account.", "Account Level Mismatch", MessageBoxButton.OK, MessageBoxImage.Warning);

                    HideBusy(false);

                    return;
                }

                // Looks for an account with exactly the new number. Filled segments are compared
                // with '=' and empty ones must be NULL, so 10-20 does not match a row 10-20-30.
                // Each value passes through SqlText, which doubles apostrophes.
                string sql = $"SELECT AutoIncrementID FROM GLAccts WHERE Acct1='{SqlText(NewAccountNumbers[0])}' " +
                             $"AND Acct2{(string.IsNullOrEmpty(NewAccountNumbers[1]) ? " is null" : $"='{SqlText(NewAccountNumbers[1])}'")} " +
                             $"AND Acct3{(string.IsNullOrEmpty(NewAccountNumbers[2]) ? " is null" : $"='{SqlText(NewAccountNumbers[2])}'")} " +
                             $"AND Acct4{(string.IsNullOrEmpty(NewAccountNumbers[3]) ? " is null" : $"='{SqlText(NewAccountNumbers[3])}'")} " +
                             $"AND Acct5{(string.IsNullOrEmpty(NewAccountNumbers[4]) ? " is null" : $"='{SqlText(NewAccountNumbers[4])}'")} " +
                             $"AND Acct6{(string.IsNullOrEmpty(NewAccountNumbers[5]) ? " is null" : $"='{SqlText(NewAccountNumbers[5])}'")} " +
                             $"AND Acct7{(string.IsNullOrEmpty(NewAccountNumbers[6]) ? " is null" : $"='{SqlText(NewAccountNumbers[6])}'")} " +
                             $"AND Acct8{(string.IsNullOrEmpty(NewAccountNumbers[7]) ? " is null" : $"='{SqlText(NewAccountNumbers[7])}'")} ";

                var exists = await WahooConnection.ExecuteScalerAsync<int>(sql);

                // A nonzero id means the new number is already taken.
                if (exists != 0)
                {
                    WpfMessageBox.Show(WpfWindow, "An account already exists with this account number. Please select a different account number.", "Account Number Already Exists", MessageBoxButton.OK, MessageBoxImage.Warning);

                    HideBusy(false);

                    return;
                }

                // Scans from the deepest segment up to the first and records the one filled
                // segment that differs from the original, ignoring case. A second difference
                // rejects the request. Original 10-200-3 with new 10-250-3 gives changeIndex 1.
                int changeIndex = -1;

                for (int i = 7; i >= 0; i--)
                {
                    if (!string.IsNullOrEmpty(NewAccountNumbers[i]) && !string.Equals(NewAccountNumbers[i], origAcctNumArray[i], System.StringComparison.OrdinalIgnoreCase))
                    {
                        if (changeIndex < 0)
                        {
                            changeIndex = i;
                        }
                        else
                        {
                            WpfMessageBox.Show(WpfWindow, "You may only change one account segment at a time.", "Multiple Account Segments Changed", MessageBoxButton.OK, MessageBoxImage.Warning);

                            HideBusy(false);

                            return;
                        }
                    }
                }

                // Index 0 is segment one, the fund, which may not be renumbered here.
                if (changeIndex == 0)
                {
                    WpfMessageBox.Show(WpfWindow, "You may not change an account at the fund level.", "Fund Level Account Change", MessageBoxButton.OK, MessageBoxImage.Warning);

                    HideBusy(false);

                    return;
                }

                if (WpfMessageBox.Show(WpfWindow, $"Are you sure you want to change the selected account number?", "Change Account Number", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    // Built from cached data before any SQL runs. It holds INSERTs for parent
                    // accounts of the new number that are not in the cache.
                    string backfillAccountsQuery = GetBackfillAccountsQuery(level - 1, origAcct);

                    // newSegment is the only value written. origFund anchors every WHERE clause on
                    // segment one, which cannot change at this point.
                    string newSegment = SqlText(NewAccountNumbers[changeIndex]);
                    string origFund = SqlText(origAcctNumArray[0]);

                    /*
                    * GLAccts
                    */
                    string sqlGlAcct = $"UPDATE GLAccts SET Acct{changeIndex + 1} = '{newSegment}' WHERE Acct1='{origFund}'";

                    // Every UPDATE sets segment changeIndex + 1 and filters on the fund plus each
                    // filled original segment. Rows for the original account, and for any deeper
                    // account sharing those leading segments, are renumbered together. Original
                    // 10-200-3 with new segment 250 gives: UPDATE GLAccts SET Acct2 = '250' WHERE
                    // Acct1='10' AND Acct2='200' AND Acct3='3'.
                    sqlGlAcct += GetWhereString(origAcctNumArray, "Acct");
                    sqlGlAcct += "; ";

                    /*
                    * GLTrans
                    */
                    string sqlGlTrans = $"UPDATE GLTrans SET Acct{changeIndex + 1}='{newSegment}',ChangedDate='{DateTime.Now:s}',ChangedBy='MT:{StaticData.GaltezaUserName?.Replace("'", "''")}' WHERE Acct1='{origFund}'";

                    // GLTrans rows also get ChangedDate in sortable local time, and ChangedBy as
                    // 'MT:' plus the user name with apostrophes doubled.
                    sqlGlTrans += GetWhereString(origAcctNumArray, "Acct");
                    sqlGlTrans += "; ";

                    /*
                    * Billing Codes (CR, DR)
                    */
                    string sqlBillingCodes = $"UPDATE BillingCodes SET DRAcct{changeIndex + 1}='{newSegment}' WHERE DRAcct1='{origFund}'";

                    // BillingCodes, FixedAss and Inventor keep accounts under prefixed column
                    // sets. Each set is filtered and updated on its own columns, so one row can be
                    // changed by both its debit and its credit statement.
                    sqlBillingCodes += GetWhereString(origAcctNumArray, "DRAcct");
                    sqlBillingCodes += "; ";

                    sqlBillingCodes += $"UPDATE BillingCodes SET CRAcct{changeIndex + 1}='{newSegment}' WHERE CRAcct1='{origFund}'";

                    sqlBillingCodes += GetWhereString(origAcctNumArray, "CRAcct");
                    sqlBillingCodes += "; ";

                    /*
                    * Customers
                    */
                    string sqlCust = $"UPDATE Customers SET Acct{changeIndex + 1}='{newSegment}' WHERE Acct1='{origFund}'";

                    sqlCust += GetWhereString(origAcctNumArray, "Acct");
                    sqlCust += "; ";

                    /*
                    * FixedAss
                    */
                    string sqlFixedAss = $"UPDATE FixedAss SET DebitAcct{changeIndex + 1}='{newSegment}' WHERE DebitAcct1='{origFund}'";

                    sqlFixedAss += GetWhereString(origAcctNumArray, "DebitAcct");
                    sqlFixedAss += "; ";

                    sqlFixedAss += $"UPDATE FixedAss SET CreditAcct{changeIndex + 1}='{newSegment}' WHERE CreditAcct1='{origFund}'";

                    sqlFixedAss += GetWhereString(origAcctNumArray, "CreditAcct");
                    sqlFixedAss += "; ";

                    /*
                    * Inventor
                    */
                    string sqlInv = $"UPDATE Inventor SET CreditAcct{changeIndex + 1}='{newSegment}' WHERE CreditAcct1='{origFund}'";

                    sqlInv += GetWhereString(origAcctNumArray, "CreditAcct");
                    sqlInv += "; ";

                    /*
                    * Payroll
                    */
                    string sqlPrTypes = $"UPDATE PRTypes SET Acct{changeIndex + 1}='{newSegment}' WHERE Acct1='{origFund}'";

                    sqlPrTypes += GetWhereString(origAcctNumArray, "Acct");
                    sqlPrTypes += "; ";

                    /*
                    * Vendor
                    */
                    string sqlVendors = $"UPDATE VendFile SET Acct{changeIndex + 1}='{newSegment}' WHERE Acct1='{origFund}'";

                    sqlVendors += GetWhereString(origAcctNumArray, "Acct");
                    sqlVendors += "; ";

                    /*
                    * AP Pay
                    */
                    string sqlApPay = $"UPDATE APPay SET Acct{changeIndex + 1}='{newSegment}' WHERE Acct1='{origFund}'";

                    sqlApPay += GetWhereString(origAcctNumArray, "Acct");
                    sqlApPay += "; ";

                    /*
                    * AP Prepay
                    */
                    string sqlApPrepay = $"UPDATE APPrepay SET Acct{changeIndex + 1}='{newSegment}' WHERE Acct1='{origFund}'";

                    sqlApPrepay += GetWhereString(origAcctNumArray, "Acct");
                    sqlApPrepay += "; ";

                    /*
                    * BnkTypes
                    */
                    string sqlBnkTypes = $"UPDATE BnkTypes SET Acct{changeIndex + 1}='{newSegment}' WHERE Acct1='{origFund}'";

                    sqlBnkTypes += GetWhereString(origAcctNumArray, "Acct");
                    sqlBnkTypes += "; ";

                    /*
                    * Post
                    */
                    string sqlPost = $"UPDATE Post SET Acct{changeIndex + 1}='{newSegment}' WHERE Acct1='{origFund}'";

                    sqlPost += GetWhereString(origAcctNumArray, "Acct");
                    sqlPost += "; ";

                    // Combine all

                    string sqlAll = sqlGlAcct + backfillAccountsQuery + sqlGlTrans + sqlBillingCodes + sqlCust + sqlFixedAss + sqlInv
                                              + sqlPrTypes + sqlVendors + sqlApPay + sqlApPrepay + sqlBnkTypes + sqlPost;

                    // The statements are joined with the GLAccts update first, then the parent
                    // inserts, then the other tables. They go to the server as one batch inside
                    // the transaction opened here.
                    int transId = await WahooConnection.TransactionMaintAsync(0, SharedCode.TransactionActionEnum.Init);

                    try
                    {
                        // On failure the transaction is aborted and the exception rethrown to the
                        // outer catch, which logs and reports it. The cache is reloaded only after
                        // a commit.
                        await WahooConnection.ExecuteNonQueryAsync(sqlAll, transId);

                        await WahooConnection.TransactionMaintAsync(transId, SharedCode.TransactionActionEnum.Commit);
                    }
                    catch
                    {
                        await WahooConnection.TransactionMaintAsync(transId, SharedCode.TransactionActionEnum.Abort);

                        throw;
                    }

                    if (_glAcctData != null)
                    {
                        // Reloads with the second argument set to true, then rebuilds the control
                        // settings exactly as on load.
                        await _glAcctData.LoadDataAsync(WahooConnection, true);

                        var ct = _glAcctData.AccountCtrlSettings.Copy();
                        ct.SearchType = AccountSearchMode.Alpha;
                        ct.UseBoxMode = true;

                        AccountControlSet = ct;

                        OrigAcct = new GLAccts();
                        // Setting 0 runs OnOriginalAccountIdChanged, which clears the eight
                        // segment boxes.
                        OriginalAccountId = 0;
                    }

                    WpfMessageBox.Show(WpfWindow, "The account has been updated successfully.", "Account Updated Successfully", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch (Exception e)
            {
                // Busy state is cleared here and again in finally. The message box carries the
                // exception.
                HideBusy(false);
                _logger?.LogError(e, "There was an issue changing the account number.");

                WpfMessageBox.Show(WpfWindow, "There was an issue changing the account number. Please try again.", "Issue Changing Account number", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.Cancel, MessageBoxOptions.None, -1, e);
            }
            finally { HideBusy(false); }
        }

        /// <summary>
        /// Builds the AND conditions for segments two to eight from the original number, using the
        /// given column prefix. For 10-200-3 and "DRAcct" it returns " AND DRAcct2='200' AND
        /// DRAcct3='3'". Segment one is left out because each caller already filters on it.
        /// </summary>
        private static string GetWhereString(string[] origAcctNumArray, string columnStub)
        {
            string sqlWhere = string.Empty;

            for (int i = 1; i <= 7; i++)
            {
                // Stops at the first empty segment, so deeper columns are not constrained.
                if (string.IsNullOrEmpty(origAcctNumArray[i]))
                    break;

                sqlWhere += $" AND {columnStub}{i + 1}='{SqlText(origAcctNumArray[i])}'";
            }

            return sqlWhere;
        }

        /// <summary>
        /// Turns any value into SQL literal text by doubling apostrophes, so O'Neil becomes
        /// O''Neil. A null value, or a null ToString result, gives an empty string.
        /// </summary>
        private static string SqlText(object? value)
        {
            return value?.ToString()?.Replace("'", "''") ?? string.Empty;
        }

        /// <summary>
        /// Walks from the new account's parent toward the fund and builds an INSERT for each
        /// missing ancestor. It stops at the first ancestor already in the cache. For a level 3
        /// change, the first pass checks new segments 1-2 and only moves thisAccount up to the
        /// original's level 2 parent. The second pass checks 1-2 again and inserts them if missing,
        /// copying that parent's attributes. The third pass checks segment 1 alone against the
        /// grandparent.
        /// </summary>
        private string GetBackfillAccountsQuery(int levelIndex, GLAccts? origAcct)
        {
            string query = string.Empty;

            var thisAccount = origAcct;

            string?[] accounts = new string?[8];

            // Only segments before the last level are seeded, so the first key checked is the
            // parent of the new account. The remaining entries stay null.
            for (int i = 0; i < levelIndex; i++)
            {
                accounts[i] = string.IsNullOrEmpty(NewAccountNumbers[i]) ? null : NewAccountNumbers[i];
            }

            for (int i = levelIndex; i >= 0; i--)
            {
                var accountExists = _glAcctData?.GetAccountId(accounts[0], accounts[1], accounts[2], accounts[3], accounts[4], accounts[5], accounts[6], accounts[7]);

                // Existence is read from the cached data by segment key, and no higher level is
                // checked once a match is found.
                if (accountExists is not null) break;

                // The first pass inserts nothing. From the second pass on, thisAccount is the
                // original's ancestor at the same level as the key in accounts.
                if (i != levelIndex)
                {
                    query += $"INSERT INTO GLAccts (Acct1, Acct2, Acct3, Acct4, Acct5, Acct6, Acct7, Acct8, AcctName, AcctType, AcctContent, MiscCode, MiscDescription, MiscNumber, RetiredAccount, RetiredDate, AccountLevel, Act51LineId, Act51Category) VALUES (";
                    query += accounts[0] is null ? $"NULL, " : $"'{SqlText(accounts[0])}', ";
                    query += accounts[1] is null ? $"NULL, " : $"'{SqlText(accounts[1])}', ";
                    query += accounts[2] is null ? $"NULL, " : $"'{SqlText(accounts[2])}', ";
                    query += accounts[3] is null ? $"NULL, " : $"'{SqlText(accounts[3])}', ";
                    query += accounts[4] is null ? $"NULL, " : $"'{SqlText(accounts[4])}', ";
                    query += accounts[5] is null ? $"NULL, " : $"'{SqlText(accounts[5])}', ";
                    query += accounts[6] is null ? $"NULL, " : $"'{SqlText(accounts[6])}', ";
                    query += accounts[7] is null ? $"NULL, " : $"'{SqlText(accounts[7])}', ";
                    // Name, type, content, misc fields, retirement, level and Act51 values are
                    // copied from that ancestor. Text values have their apostrophes doubled.
                    query += thisAccount?.AcctName is null ? $"NULL, " : $"'{thisAccount?.AcctName?.Replace("'", "''")}', ";
                    query += thisAccount?.AcctType is null ? $"NULL, " : $"'{SqlText(thisAccount?.AcctType)}', ";
                    query += thisAccount?.AcctContent is null ? $"NULL, " : $"'{SqlText(thisAccount?.AcctContent)}', ";
                    query += thisAccount?.MiscCode is null ? $"NULL, " : $"'{SqlText(thisAccount?.MiscCode)}', ";
                    query += thisAccount?.MiscDescription is null ? $"NULL, " : $"'{thisAccount?.MiscDescription?.Replace("'", "''")}', ";
                    // MiscNumber is written with the invariant culture so decimals use a period. A
                    // null or false RetiredAccount is written as 0, and RetiredDate uses the
                    // sortable format.
                    query += $"{(thisAccount?.MiscNumber is null ? "NULL" : thisAccount?.MiscNumber?.ToString(CultureInfo.InvariantCulture))}, ";
                    query += $"{(thisAccount?.RetiredAccount is null ? "0" : thisAccount?.RetiredAccount == true ? "1" : "0")}, ";
                    query += $"{(thisAccount?.RetiredDate is null ? "NULL" : $"'{thisAccount?.RetiredDate:s}'")}, ";
                    query += $"{(thisAccount?.AccountLevel is null ? "NULL" : thisAccount?.AccountLevel)}, ";
                    query += $"{(thisAccount?.Act51LineId is null ? "NULL" : thisAccount?.Act51LineId)}, ";
                    query += $"{(thisAccount?.Act51Category is null ? "NULL" : thisAccount?.Act51Category)}";
                    query += "); ";
                }

                // Dropping segment i shortens the key by one level for the next pass, and
                // thisAccount moves to its parent to stay at the same level.
                accounts[i] = null;

                thisAccount = thisAccount?.Parent;
            }

            return query;
        }
    }
}
