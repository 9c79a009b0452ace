/*
 * Backs a dialog that either copies a general-ledger account, with the accounts below it, to a new
 * eight-segment account number, or renumbers the account in place. OnLoadedAsync reads an (account
 * id, mode) tuple, picks the mode and instructions, and copies the original account's segments
 * into NewAccountNumbers. It also sizes or hides the segment boxes by the configured level count.
 * Both commands trim the segments, find the deepest filled one and call ValidateNewAccountNumber
 * before writing anything. Duplicating saves rewritten rows through a WahooTable inside a
 * transaction, while changing runs one SQL batch, update plus GetBackfillAccountsQuery inserts,
 * inside a transaction. NewAccountNumbers is the state every method shares, so OnLoadedAsync must
 * have filled it before either command runs.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Logging;
using Galteza.Data.Common;
using WelraBex.Common;
using SharedCode;
using Syncfusion.Windows.Controls.Input;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using WahooORM;
using Galteza.Data.Tables;

namespace WelraBex.Modules.GeneralLedger
{
    public partial class AccountDuplicateViewModel : GaltezaBaseViewModel
    {
        /// <summary>
        /// Null when the parameterless constructor is used, which is why every log call goes
        /// through ?.
        /// </summary>
        private readonly ILogger<AccountDuplicateViewModel>? _logger;
        /// <summary>
        /// Null when the parameterless constructor is used, in which case both commands return at
        /// once and OnLoadedAsync skips loading the account.
        /// </summary>
        private readonly GlAcctData? _glAcctData;
        [ObservableProperty]
        private AccountControlSettings _accountControlSet;
        [ObservableProperty]
        private string _instructions;
        [ObservableProperty]
        private string _newName;
        [ObservableProperty]
        private int _originalAccountId;
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(Title))]
        private bool _isDuplicate;
        [ObservableProperty]
        private ObservableCollection<string> _newAccountNumbers = ["", "", "", "", "", "", "", ""];
        [ObservableProperty]
        private FilterSettings _filteredSettings;
        /// <summary>
        /// Segment boxes in the same order as NewAccountNumbers, filled only when the window is an
        /// AccountDuplicateWindow.
        /// </summary>
        private SfTextBoxExt[] _acctBoxes;

        /// <summary>
        /// Leaves the logger and data access null, so the commands do nothing with an instance
        /// built this way.
        /// </summary>
        public AccountDuplicateViewModel()
        {
        }

        /// <summary>
        /// False is the default, so any mode other than 1 shows the renumber title.
        /// </summary>
        public string Title
        {
            get
            {
                if (IsDuplicate)
                {
                    return "Duplicate Account";
                }
                else
                {
                    return "Renumber Account";
                }
            }
        }

        /// <summary>
        /// Chains to the parameterless constructor, then stores the dependencies the commands and
        /// loading need.
        /// </summary>
        public AccountDuplicateViewModel(ILogger<AccountDuplicateViewModel> logger, GlAcctData? pglAcctData)
            : this()
        {
            _logger = logger;
            _glAcctData = pglAcctData;
        }

        /// <summary>
        /// Reads the original account and every account under it, rewrites their segments to the
        /// new number, adds backfilled parent rows, and saves all of it in one transaction; the
        /// dialog result becomes true only after a commit.
        /// </summary>
        [RelayCommand]
        private async Task DuplicateAccountNumberAsync()
        {
            //This command duplicates an account number if the entered account number is valid
            //If the new account has accounts below the duplicated account, 
            //those accounts will get duplicated on the new account number
            if (_glAcctData == null) return;
            try
            {
                ShowBusy("Attempting to duplicate account.");
                var origAcct = _glAcctData.GetGlAcctsFromId(OriginalAccountId);
                // Trimmed in place so validation, the lookups and the saved rows all see the same
                // text; assigning through the indexer also updates the bound boxes.
                NewAccountNumbers[0] = NewAccountNumbers[0].Trim();
                NewAccountNumbers[1] = NewAccountNumbers[1].Trim();
                NewAccountNumbers[2] = NewAccountNumbers[2].Trim();
                NewAccountNumbers[3] = NewAccountNumbers[3].Trim();
                NewAccountNumbers[4] = NewAccountNumbers[4].Trim();
                NewAccountNumbers[5] = NewAccountNumbers[5].Trim();
                NewAccountNumbers[6] = NewAccountNumbers[6].Trim();
                NewAccountNumbers[7] = NewAccountNumbers[7].Trim();
                // Scans from the last segment back, so "10","200","" and the rest empty gives 1;
                // if every segment is empty it stays 0.
                var levelIndex = 0;
                for (var index = 7; index >= 0; index--)
                {
                    if (!string.IsNullOrEmpty(NewAccountNumbers[index]))
                    {
                        levelIndex = index;
                        break;
                    }
                }
                //Validate new Account Numbers
                if (origAcct != null)
                {
                    // ValidateNewAccountNumber has already shown the reason, so only the busy
                    // indicator is cleared here.
                    if (!await ValidateNewAccountNumber(origAcct, levelIndex))
                    {
                        HideBusy();
                        return;
                    }
                }
                else
                {
                    // A missing original account ends the command without a message.
                    HideBusy();
                    return;
                }

                //Need to read all of the accounts that we are going to duplicate and their children
                var origAccountLevels = new[] { origAcct.Acct1, origAcct.Acct2, origAcct.Acct3 ,
                        origAcct.Acct4 , origAcct.Acct5, origAcct.Acct6, origAcct.Acct7, origAcct.Acct8 };
                // Matching the first levelIndex + 1 segments of the original selects it and all
                // accounts below it; for levelIndex 1 this is WHERE Acct1='10' AND Acct2='200',
                // which also matches rows whose Acct3 and later are filled.
                var sqlAcctsToCopy = $"SELECT * FROM {nameof(GLAccts)} WHERE Acct1='{origAccountLevels[0]}'";
                for (var index = 1; index <= levelIndex; index++)
                {
                    sqlAcctsToCopy = $"{sqlAcctsToCopy} AND Acct{index + 1}='{origAccountLevels[index]}'";
                }
                // The table is configured before reading so the query results load into it.
                var acctsToCopyTable = new WahooTable<GLAccts>();
                WahooTableConfiguration(acctsToCopyTable);
                await acctsToCopyTable.PrepareWahooQueryAndReadResults(sqlAcctsToCopy);
                foreach (var acct in acctsToCopyTable.Rows.ToList())
                {
                    //If a new name was supplied, only put it on the exact account where the duplicate was requested
                    if (!string.IsNullOrEmpty(NewName) && acct.AutoIncrementID == origAcct.AutoIncrementID)
                    {
                        acct.AcctName = NewName;
                    }
                }

                //Duplicate the accounts we found,- but modify the levels to the new levels. If levels are null, they will not be duplicated,
                //but in a fund it will create a null affecting account. So if the fund level was left alone, it still changed.
                _glAcctData.CreateDuplicateAccounts(acctsToCopyTable, origAccountLevels, NewAccountNumbers);

                //Since we duplicated a range of numbers in a particular level,
                //we need to backfill the remaining levels with copy of the original account number
                //with account and name, but all levels left blank, so if you click the "Add" 
                //button in the view, it will find the next valid created sample account 
                //to use for defaults for levels.
                _glAcctData.BackfillAccounts(acctsToCopyTable, origAcct, NewAccountNumbers);
                // The transaction starts only after both GlAcctData calls have changed the table
                // in memory, so UpdateAsync writes all pending rows under one id.
                var transId = await acctsToCopyTable.PortalInterfaceCalls.TransactionMaintAsync(0, TransactionActionEnum.Starting);
                try
                {
                    await acctsToCopyTable.UpdateAsync(transId);
                    await acctsToCopyTable.PortalInterfaceCalls.TransactionMaintAsync(transId, TransactionActionEnum.CommitAll);
                    // Tells the caller that accounts were created; on a failed save it is left
                    // unset.
                    WpfWindow.DialogResult = true;
                    WpfMessageBox.Show(WpfWindow, "The account has been duplicated successfully.", "Account Duplicated Successfully");
                    HideBusy();
                }
                catch (Exception err)
                {
                    // Rolls back every row written under this id and keeps the dialog open so the
                    // user can try again.
                    await acctsToCopyTable.PortalInterfaceCalls.TransactionMaintAsync(transId, TransactionActionEnum.Rollback);
                    HideBusy();
                    _logger?.LogError(err, "There was an issue saving the duplicated accounts.");
                    WpfMessageBox.Show(WpfWindow, "There was an issue saving the duplicated accounts. Please try again.", "Issue Saving Duplicated Accounts", MessageBoxButton.OK, MessageBoxImage.Error, exception: err);

                }

            }

            catch (Exception err)
            {
                // Covers the lookup, validation and read steps, which run outside the save
                // transaction.
                HideBusy(true);
                _logger?.LogError(err, "There was an issue duplicating the account.");
                WpfMessageBox.Show(WpfWindow, "There was an issue duplicating the account. Please try again.", "Issue Duplicating Account", exception: err);
            }

        }

        /// <summary>
        /// Rewrites the account number everywhere it is used by running one batch, then creates any
        /// missing parent accounts; unlike duplicating, child accounts of the new number are not
        /// created.
        /// </summary>
        [RelayCommand]
        private async Task ChangeAccountNumberAsync()
        {
            //This command changes an account number by updating all records that use the account to the new account number
            //If the new account has accounts below the duplicated account, 
            //the new accounts will need to be manually added
            if (_glAcctData == null) return;
            try
            {
                ShowBusy("Attempting to change account number");
                var origAcct = _glAcctData?.GetGlAcctsFromId(OriginalAccountId);
                NewAccountNumbers[0] = NewAccountNumbers[0].Trim();
                NewAccountNumbers[1] = NewAccountNumbers[1].Trim();
                NewAccountNumbers[2] = NewAccountNumbers[2].Trim();
                NewAccountNumbers[3] = NewAccountNumbers[3].Trim();
                NewAccountNumbers[4] = NewAccountNumbers[4].Trim();
                NewAccountNumbers[5] = NewAccountNumbers[5].Trim();
                NewAccountNumbers[6] = NewAccountNumbers[6].Trim();
                NewAccountNumbers[7] = NewAccountNumbers[7].Trim();
                var levelIndex = 0;
                for (var index = 7; index >= 0; index--)
                {
                    if (!string.IsNullOrEmpty(NewAccountNumbers[index]))
                    {
                        levelIndex = index;
                        break;
                    }
                }
                //Validate new Account Numbers
                if (origAcct != null)
                {
                    if (!await ValidateNewAccountNumber(origAcct, levelIndex))
                    {
                        HideBusy();
                        return;
                    }
                }
                else
                {
                    HideBusy();
                    return;
                }

                //confirm the suer wants to change account number(s)
                var origAccountLevels = new[] { origAcct.Acct1, origAcct.Acct2, origAcct.Acct3 ,
                        origAcct.Acct4 , origAcct.Acct5, origAcct.Acct6, origAcct.Acct7, origAcct.Acct8 };
                // Segment 0 is the fund level; the comparison ignores case, so "10" to "20" is
                // refused while a change only in letter case passes.
                if (!string.IsNullOrEmpty(NewAccountNumbers[0]) && !string.Equals(NewAccountNumbers[0], origAccountLevels[0], StringComparison.OrdinalIgnoreCase))
                {
                    WpfMessageBox.Show(WpfWindow, "You may not change an account at the fund level.", "Fund Level Account Change", MessageBoxButton.OK, MessageBoxImage.Warning);
                    HideBusy();
                    return;
                }
                // Built before the confirmation, so its read-only lookups run even if the user
                // answers No.
                var backfillAccountsSql = GetBackfillAccountsQuery(levelIndex, origAcct);
                if (WpfMessageBox.Show(WpfWindow, "Are you sure you want to change the selected account number?",
                    "Change Account Number", MessageBoxButton.YesNo, MessageBoxImage.Information) ==
                    MessageBoxResult.Yes)
                {
                    //Need to read all of the accounts that we are going to change and their children
                    string sqlAll = GlAcctData.GetAccountSqlUpdateString(origAccountLevels, NewAccountNumbers.ToArray());

                    //Now, update the foreign table references with the original from and the orig to masks for the account level triggering the change
                    sqlAll = $"{sqlAll}{backfillAccountsSql}";

                    //Execute the update to move the accounts, we need to throw transactions around because triggers refer back to this table
                    var transactionId = await WahooConnection.TransactionMaintAsync(0, TransactionActionEnum.Starting);
                    try
                    {
                        // The batch is executed as a non-query under the open transaction id; any
                        // failure rolls back both the renumbering and the inserts.
                        await WahooConnection.ExecuteNonQueryAsync(sqlAll, transactionId, false);
                        await WahooConnection.TransactionMaintAsync(transactionId, TransactionActionEnum.CommitAll);
                    }
                    catch (Exception err)
                    {
                        await WahooConnection.TransactionMaintAsync(transactionId, TransactionActionEnum.Rollback);
                        HideBusy();
                        _logger?.LogError(err, "There was an issue changing the account number.");
                        WpfMessageBox.Show(WpfWindow, "There was an issue changing the account number. Please try again.", "Issue Changing Account number", MessageBoxButton.OK, MessageBoxImage.Error, exception: err);
                        // On a failed batch the result is set false and the method returns before
                        // the success path below.
                        WpfWindow.DialogResult = false;
                        return;
                    }

                    // Success sets the result, tells the user, then closes the window.
                    WpfWindow.DialogResult = true;
                    WpfMessageBox.Show(WpfWindow, "The account has been updated successfully.", "Account Updated Successfully");
                    HideBusy();
                    WpfWindow.Close();

                }
                // Also reached when the user answers No, leaving the dialog open with the entered
                // segments.
                HideBusy();
            }
            catch (Exception err)
            {
                HideBusy();
                _logger?.LogError(err, "There was an issue changing the account number.");
                WpfMessageBox.Show(WpfWindow, "There was an issue changing the account number. Please try again.", "Issue Changing Account number", exception: err);
            }
        }

        /// <summary>
        /// Returns INSERT statements for parent accounts of the new number that do not yet exist,
        /// or an empty string. nonNullAccts starts as the new segments above levelIndex, the new
        /// account's parent prefix. The loop walks up one level at a time and stops at the first
        /// prefix GetAccountId finds. The first pass (index == levelIndex) only probes, so the rows
        /// inserted later take their attributes from the original account's ancestor at the same
        /// depth. Example: new 10-300-05, parent 10-300 missing, fund 10 present: pass 2 probes
        /// 10-300, pass 1 inserts 10-300 using the original parent's fields, and pass 0 finds 10
        /// and stops.
        /// </summary>
        private string GetBackfillAccountsQuery(int levelIndex, GLAccts origAcct)
        {
            string qry = "";
            var acct = origAcct;
            var nonNullAccts = new string?[8];
            for (var index = 0; index < levelIndex; index++)
            {
                nonNullAccts[index] = string.IsNullOrEmpty(NewAccountNumbers[index]) ? null : NewAccountNumbers[index];
            }
            for (var index = levelIndex; index >= 0; index--)
            {

                if (_glAcctData?.GetAccountId(nonNullAccts[0], nonNullAccts[1],
                    nonNullAccts[2], nonNullAccts[3], nonNullAccts[4], nonNullAccts[5], nonNullAccts[6], nonNullAccts[7]) != null)
                {
                    break;
                }
                if (index != levelIndex)
                {
                    // One statement per missing level, appended so the whole batch runs in the
                    // order built, deepest missing parent first.
                    qry += $"INSERT INTO {nameof(GLAccts)} (Acct1, Acct2, Acct3, Acct4, Acct5, Acct6, Acct7, Acct8, AcctName, AcctType, AcctContent, " +
                        $"MiscCode, MiscDescription, MiscNumber, RetiredAccount, RetiredDate, AccountLevel, Act51LineId, Act51Category) VALUES (";
                    // Segment values are written unescaped; ValidateNewAccountNumber has already
                    // rejected any that fail Validators.IsValidCode, whose warning names
                    // apostrophes and double quotes.
                    qry += $"{(nonNullAccts[0] == null ? "NULL" : $"'{nonNullAccts[0]}'")}, ";
                    qry += $"{(nonNullAccts[1] == null ? "NULL" : $"'{nonNullAccts[1]}'")}, ";
                    qry += $"{(nonNullAccts[2] == null ? "NULL" : $"'{nonNullAccts[2]}'")}, ";
                    qry += $"{(nonNullAccts[3] == null ? "NULL" : $"'{nonNullAccts[3]}'")}, ";
                    qry += $"{(nonNullAccts[4] == null ? "NULL" : $"'{nonNullAccts[4]}'")}, ";
                    qry += $"{(nonNullAccts[5] == null ? "NULL" : $"'{nonNullAccts[5]}'")}, ";
                    qry += $"{(nonNullAccts[6] == null ? "NULL" : $"'{nonNullAccts[6]}'")}, ";
                    qry += $"{(nonNullAccts[7] == null ? "NULL" : $"'{nonNullAccts[7]}'")}, ";
                    // Text attributes double their apostrophes so names such as O'Neil stay inside
                    // the quoted literal.
                    qry += $"{(acct?.AcctName == null ? "NULL" : $"'{acct.AcctName.Replace("'", "''")}'")}, ";
                    qry += $"{(acct?.AcctType == null ? "NULL" : $"'{acct.AcctType.Replace("'", "''")}'")}, ";
                    qry += $"{(acct?.AcctContent == null ? "NULL" : $"'{acct.AcctContent.Replace("'", "''")}'")}, ";
                    qry += $"{(acct?.MiscCode == null ? "NULL" : $"'{acct.MiscCode.Replace("'", "''")}'")}, ";
                    qry += $"{(acct?.MiscDescription == null ? "NULL" : $"'{acct.MiscDescription.Replace("'", "''")}'")}, ";
                    // Invariant culture keeps the decimal point as '.' whatever the UI culture.
                    qry += $"{(acct?.MiscNumber == null ? "NULL" : $"{acct.MiscNumber?.ToString(System.Globalization.CultureInfo.InvariantCulture)}")}, ";
                    // Unlike the other columns, a missing retired flag is written as 0 rather than
                    // NULL.
                    qry += $"{(acct?.RetiredAccount == null ? "0" : $"{(acct.RetiredAccount.Value ? "1" : "0")}")}, ";
                    // The date is written as yyyyMMdd text, which the server reads the same
                    // under any language.
                    qry += $"{(acct?.RetiredDate == null ? "NULL" : $"'{acct.RetiredDate.Value.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture)}'")}, ";
                    // Numeric columns are written bare, since they need no quoting.
                    qry += $"{(acct?.AccountLevel == null ? "NULL" : $"{acct.AccountLevel}")}, ";
                    qry += $"{(acct?.Act51LineId == null ? "NULL" : $"{acct.Act51LineId}")}, ";
                    qry += $"{(acct?.Act51Category == null ? "NULL" : $"{acct.Act51Category}")}";
                    qry += "); ";
                }
                //Reset acct1 to null to look for the next "level" matching
                nonNullAccts[index] = null;
                // Moves to the original's ancestor one level up so the next inserted row copies
                // matching attributes; once Parent is null, later rows get NULL attributes and a
                // retired flag of 0.
                acct = acct?.Parent;
            }
            return qry;
        }

        /// <summary>
        /// Returns false after showing its own warning or error, so callers only hide the busy
        /// indicator. It requires every segment up to levelIndex to be filled and to pass
        /// Validators.IsValidCode. The depth must equal the original's level, and no account may
        /// already have the new number. Example: an original with AcctLevel 3 needs levelIndex 2,
        /// meaning segments 1 to 3 filled and 4 to 8 empty.
        /// </summary>
        private async Task<bool> ValidateNewAccountNumber(GLAccts glacct, int levelIndex)
        {
            try
            {
                for (var index = 0; index <= levelIndex; index++)
                {
                    // Since levelIndex is the deepest filled segment, an empty one here is a gap,
                    // as in "10","","05".
                    if (string.IsNullOrEmpty(NewAccountNumbers[index]))
                    {
                        WpfMessageBox.Show(WpfWindow, "The account number entered is missing a segment. Please enter a complete account number.", "Incomplete Account Number", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return false;
                    }
                    if (!Validators.IsValidCode(NewAccountNumbers[index]))
                    {
                        WpfMessageBox.Show(WpfWindow, "The new account number contains an invalid character." + Environment.NewLine + "Please make sure that the new account number does not contain either an apostrophe (') or a double quote (\").", "Invalid Character", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return false;
                    }
                }
                //Check to make sure the new account number is the same level as the original account number
                if (glacct.AcctLevel != levelIndex + 1)
                {
                    WpfMessageBox.Show(WpfWindow, "The account number entered must be the same level as the original account.", "Account Level Mismatch", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
                //Check to make sure the new account number does not already exist
                var sqlNewAcctExists = $"SELECT AutoIncrementID FROM {nameof(GLAccts)} WHERE Acct1='{NewAccountNumbers[0]}' " +
                                           	$"AND Acct2{(string.IsNullOrEmpty(NewAccountNumbers[1]) ? " is null" : "='" + NewAccountNumbers[1] + "'")} " +
                                           	$"AND Acct3{(string.IsNullOrEmpty(NewAccountNumbers[2]) ? " is null" : "='" + NewAccountNumbers[2] + "'")} " +
                                           	$"AND Acct4{(string.IsNullOrEmpty(NewAccountNumbers[3]) ? " is null" : "='" + NewAccountNumbers[3] + "'")} " +
                                           	$"AND Acct5{(string.IsNullOrEmpty(NewAccountNumbers[4]) ? " is null" : "='" + NewAccountNumbers[4] + "'")} " +
                                           	$"AND Acct6{(string.IsNullOrEmpty(NewAccountNumbers[5]) ? " is null" : "='" + NewAccountNumbers[5] + "'")} " +
                                           	$"AND Acct7{(string.IsNullOrEmpty(NewAccountNumbers[6]) ? " is null" : "='" + NewAccountNumbers[6] + "'")} " +
                                           	$"AND Acct8{(string.IsNullOrEmpty(NewAccountNumbers[7]) ? " is null" : "='" + NewAccountNumbers[7] + "'")} ";
                // Empty segments are compared with is null, so only an account of exactly the same
                // depth matches; a non-zero id is taken as an existing account. Because
                // OnLoadedAsync fills the boxes with the original number, submitting unchanged
                // input fails here.
                if (await WahooConnection.ExecuteScalerAsync<int>(sqlNewAcctExists) != 0)
                {
                    WpfMessageBox.Show(WpfWindow, "An account already exists with this account number. Please select a different account number.", "Account Number Already Exists", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }

                return true;
            }
            catch (Exception err)
            {
                // Any error during validation counts as a failed check, so the calling command
                // stops without writing.
                _logger?.LogError(err, "There was an issue validating the new account number.");
                WpfMessageBox.Show(WpfWindow, "There was an issue validating the new account number. Please try again.", "Validation Issue", exception: err);
                return false;
            }
        }

        /// <summary>
        /// Expects passed to be an (int accountId, int mode) tuple, where 1 means duplicate and 2
        /// means change; the busy indicator is cleared in the finally block on every exit.
        /// </summary>
        public override async Task OnLoadedAsync(object? passed)
        {
            ShowBusy("Loading Account Information");
            await base.OnLoadedAsync(passed);
            try
            {
                // Any other shape is ignored, leaving OriginalAccountId and the mode unchanged
                // before the account lookup below.
                if (passed is ITuple args)
                {
                    // Check if args have length 2 and if they both are integers
                    if (args.Length == 2 &&
                    args[0] is int acctId &&
                    args[1] is int dupIndicator)
                    {
                        OriginalAccountId = acctId;
                        // Values other than 1 or 2 set no instructions and leave IsDuplicate
                        // false.
                        switch (dupIndicator)
                        {
                            //If it is a duplicate account
                            case 1:
                                {
                                    IsDuplicate = true;
                                    Instructions = "This utility will duplicate an account number. Duplicating a branch account will also duplicate all child accounts. If the duplicated account is set to a parent account that does not exist, one will be created. ";
                                    break;
                                }
                            //If it is a change account
                            case 2:
                                {
                                    Instructions = "This utility will modify an account number. All references to the original account will be updated to the entered account number. All transactions that are assigned to the original account number will be changed to the replacement account number. Account numbers may not be changed at the fund level.";
                                    // Only the change mode calls this, since it edits existing
                                    // records rather than adding new ones.
                                    SingleUserWarning(WpfWindow);
                                    break;
                                }
                        }
                    }
                }
                // Without data access the segments keep their empty defaults and no account check
                // happens.
                if (_glAcctData != null)
                {
                    AccountControlSet = _glAcctData?.AccountCtrlSettings;
                    var glacct = _glAcctData?.GetGlAcctsFromId(OriginalAccountId);
                    // A missing original closes the window at once; the finally block still clears
                    // the busy indicator.
                    if (glacct == null)
                    {
                        WpfMessageBox.Show(WpfWindow, "No account found to duplicate. Please select an account and try again.", "No Original Account", MessageBoxButton.OK, MessageBoxImage.Warning);
                        WpfWindow.Close();
                        return;
                    }

                    //Set the original account number parsed by level to the new account numbers
                    NewAccountNumbers[0] = glacct.Acct1;
                    // Null deeper levels become empty strings so the boxes bind to text and the
                    // level scan treats them as unused.
                    NewAccountNumbers[1] = glacct.Acct2 ?? string.Empty;
                    NewAccountNumbers[2] = glacct.Acct3 ?? string.Empty;
                    NewAccountNumbers[3] = glacct.Acct4 ?? string.Empty;
                    NewAccountNumbers[4] = glacct.Acct5 ?? string.Empty;
                    NewAccountNumbers[5] = glacct.Acct6 ?? string.Empty;
                    NewAccountNumbers[6] = glacct.Acct7 ?? string.Empty;
                    NewAccountNumbers[7] = glacct.Acct8 ?? string.Empty;
                }
                // hide the non-used levels
                if (WpfWindow is AccountDuplicateWindow duplicateWindow)
                {
                    // Box order matches NewAccountNumbers so index i in the layout loops refers to
                    // the same segment.
                    _acctBoxes = new SfTextBoxExt[] {
                        duplicateWindow.BoxAcct1,
                        duplicateWindow.BoxAcct2,
                        duplicateWindow.BoxAcct3,
                        duplicateWindow.BoxAcct4,
                        duplicateWindow.BoxAcct5,
                        duplicateWindow.BoxAcct6,
                        duplicateWindow.BoxAcct7,
                        duplicateWindow.BoxAcct8};

                    // Dynamically resize the columns to to have each column be at least 2 characters longer.
                    var typeface = new Typeface(_acctBoxes[0].FontFamily,
                                                _acctBoxes[0].FontStyle,
                                                _acctBoxes[0].FontWeight,
                                                _acctBoxes[0].FontStretch);

                    // Create FormattedText object to measure string
                    var formattedText = new FormattedText(
                        "W",
                        System.Globalization.CultureInfo.GetCultureInfo("en-us"),
                        FlowDirection.LeftToRight,
                        typeface,
                        _acctBoxes[0].FontSize,
                        System.Windows.Media.Brushes.Black,
                        System.Windows.Media.VisualTreeHelper.GetDpi(WpfWindow).PixelsPerDip);

                    // Use ActualWidth of FormattedText
                    var letterSize = formattedText.Width;

                    // letterSize is the width of "W" in the first box's font at the window's DPI,
                    // used as the width of one character. Grid columns are offset by one from the
                    // box index.
                    if (AccountControlSet != null)
                    {
                        var sizeList = new List<int>();
                        sizeList.Add(AccountControlSet.Account1Length);
                        sizeList.Add(AccountControlSet.Account2Length);
                        sizeList.Add(AccountControlSet.Account3Length);
                        sizeList.Add(AccountControlSet.Account4Length);
                        sizeList.Add(AccountControlSet.Account5Length);
                        sizeList.Add(AccountControlSet.Account6Length);
                        sizeList.Add(AccountControlSet.Account7Length);
                        sizeList.Add(AccountControlSet.Account8Length);
                        for (int index = 0; index < AccountControlSet.AccountLevelsUsed; index++)
                        {
                            // A level with a configured length of 4 and an 8 px letter gets a
                            // minimum width of 20, a star share of 4 and a maximum of 32.
                            duplicateWindow.BoxLayout.ColumnDefinitions[index + 1].MinWidth = (letterSize * 2) + (letterSize * 0.5);
                            duplicateWindow.BoxLayout.ColumnDefinitions[index + 1].Width = new GridLength(sizeList[index], GridUnitType.Star);
                            duplicateWindow.BoxLayout.ColumnDefinitions[index + 1].MaxWidth = letterSize * sizeList[index];
                        }

                        // Levels past AccountLevelsUsed, up to the eighth, shrink to auto width,
                        // and their boxes are hidden and made unfocusable so tabbing skips them.
                        for (int index = AccountControlSet.AccountLevelsUsed; index < _acctBoxes.Length; index++)
                        {
                            duplicateWindow.BoxLayout.ColumnDefinitions[index + 1].MinWidth = 0;
                            duplicateWindow.BoxLayout.ColumnDefinitions[index + 1].Width = GridLength.Auto;
                            if (_acctBoxes[index] != null)
                                _acctBoxes[index].Focusable = false;
                            if (_acctBoxes[index] != null)
                                _acctBoxes[index].Visibility = Visibility.Hidden;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "Unable to load Renumber Account.");
                WpfMessageBox.Show(WpfWindow, "Unable to load Renumber Account.",
                                             "Load Error", MessageBoxButton.OK, MessageBoxImage.Error,
                                               exception: ex);
                // Set only on this error path, just before the window is closed.
                IsLoadedCompleted = true;
                WpfWindow.Close();
            }

            finally { HideBusy(); }
        }

    }
}
