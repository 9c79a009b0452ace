/*
 * Moves general-ledger transactions from one account to another, starting from a chosen date.
 * OnLoadedAsync can preselect an account and builds a destination filter that hides retired
 * accounts. When the command runs, it reloads both accounts by id and checks them in a fixed
 * order, showing a message box and stopping at the first failure. It then asks for confirmation
 * and runs a single UPDATE statement. GetSetString supplies the destination's id and segments,
 * GetWhereString matches the source's segments up to the configured number of levels, and a date
 * clause bounds the change. On success the window closes with a true dialog result.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CogUiFramework.CogUiBase.WpfMessageBox;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Tables;
using WelraBex.Common;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows;
using WahooORM;

namespace WelraBex.Modules.Tools
{
    public partial class ModifyTransactionsViewModel : GaltezaBaseViewModel
    {
        /// <summary>
        /// Both are set only by the second constructor; the parameterless one leaves them null, so
        /// every use goes through ?. and a missing data object yields null accounts that the
        /// command rejects as not selected.
        /// </summary>
        private readonly ILogger<ModifyTransactionsViewModel> _logger;
        private readonly GlAcctData _glAcctData;
        [ObservableProperty]
        private FilterSettings _sourceFilteredSettings;

        [ObservableProperty]
        private FilterSettings _destinationFilteredSettings;
        [ObservableProperty]
        private AccountControlSettings _accountControlSet;

        [ObservableProperty]
        private int? _sourceAccountId;

        /// <summary>
        /// The command resolves only this object's AcctId to DestAccount; OnLoadedAsync seeds that
        /// id with the same value as the source.
        /// </summary>
        [ObservableProperty]
        private PRTypes holdDestAccount = new PRTypes();

        [ObservableProperty]
        private GLAccts _destAccount;

        [ObservableProperty]
        private GLAccts _sourceAccount;

        /// <summary>
        /// Defaults to the current moment, but only its Date part reaches the WHERE clause, so the
        /// whole starting day is included.
        /// </summary>
        [ObservableProperty]
        private DateTime? _fromDate = DateTime.Now;

        public ModifyTransactionsViewModel() { }
        public ModifyTransactionsViewModel(ILogger<ModifyTransactionsViewModel> logger, GlAcctData pglAcctData) : this()
        {
            _logger = logger;
            _glAcctData = pglAcctData;
        }

        [RelayCommand]
        private async Task ModifyTransactionsCommandAsync()
        {
            // Both accounts are reloaded from their ids on every run, so the checks below see
            // current values such as the retired flag.
            SourceAccount = _glAcctData?.GetGlAcctsFromId(SourceAccountId);
            DestAccount = _glAcctData?.GetGlAcctsFromId(this.HoldDestAccount.AcctId);

            // The date must be non-null before the confirmation text and the WHERE clause format
            // it.
            if (SourceAccount == null)
            {
                WpfMessageBox.Show(WpfWindow, "No source account selected." +
                    Environment.NewLine + "Please select a source account.", "Source Account not Found",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            if (DestAccount == null)
            {
                WpfMessageBox.Show(WpfWindow, "No destination account selected." +
                    Environment.NewLine + "Please select a destination account.", "Destination Account not Found",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            if (FromDate == null)
            {
                WpfMessageBox.Show(WpfWindow, "No starting date selected." +
                    Environment.NewLine + "Please select a starting date.", "No Date Entered",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Comparing with true treats a null RetiredAccount as not retired.
            if (DestAccount.RetiredAccount == true)
            {
                WpfMessageBox.Show(WpfWindow, "Destination account is retired." +
                    Environment.NewLine + "Please select a destination account that is not retired.", "Destination Account Retired",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // The run continues only when both first segments are equal ignoring case, which
            // matches the destination filter from OnLoadedAsync that lists only the source's Acct1
            // as a valid fund.
            if (!string.Equals(SourceAccount.Acct1, DestAccount.Acct1, StringComparison.OrdinalIgnoreCase))
            {
                WpfMessageBox.Show(WpfWindow, "The source account is the same as the destination account." +
                    Environment.NewLine + "Please make sure the source and destination accounts are different.", "Different Funds Selected",
                     MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            if (string.Equals(DestAccount.DisplayAccount, SourceAccount.DisplayAccount, StringComparison.OrdinalIgnoreCase))
            {
                WpfMessageBox.Show(WpfWindow, "The source account is the same as the destination account." +
                    Environment.NewLine + "Please make sure the source and destination accounts are different.", "Same Accounts",
                   MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // This is shown as a warning rather than an error, but it still stops the run.
            if (!string.Equals(SourceAccount.AcctType, DestAccount.AcctType, StringComparison.OrdinalIgnoreCase))
            {
                WpfMessageBox.Show(WpfWindow, "The source and destinations have different account types." +
                Environment.NewLine + "Please select a destination account with a matching account type.", "Mis-Matching Account Types",
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // The default button is No, and any result other than Yes returns without changing
            // anything.
            if (WpfMessageBox.Show(WpfWindow,
                $"All the transactions for account {SourceAccount.DisplayAccount} starting {this.FromDate?.ToShortDateString()} will be changed to {DestAccount.DisplayAccount}." + Environment.NewLine +
                $"Click YES to continue or NO to stop the conversion.", "Confirmation of Account Number",
                MessageBoxButton.YesNo,
                MessageBoxImage.Question,
                MessageBoxResult.No) != MessageBoxResult.Yes)
            {
                return;
            }
            // With two levels in use and a source of Acct1 '10' and a null Acct2, the statement
            // reads: update gltrans set AcctId=…, Acct1=…, … where Acct1='10' and Acct2 IS NULL
            // And Effdate >='20240703'. ChangedDate uses the sortable s format, and ChangedBy
            // carries an MT: prefix with its quotes doubled.
            var statement = "update gltrans set ";
            statement = statement + GetSetString() + $",ChangedDate='{DateTime.Now:s}',ChangedBy='MT:{SqlQuote(StaticData.GaltezaUserName)}'";
            statement += " where ";
            statement += (GetWhereString());
            // The start date is inclusive and formatted yyyyMMdd, e.g. 3 July 2024 becomes
            // '20240703', which the server reads the same under any language.
            statement += $" And Effdate >='{this.FromDate?.Date.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}'";

            // The busy indicator appears only after confirmation; the error path hides it with
            // true, and the success path hides it with false after the window has closed.
            base.ShowBusy("Updating Accounts");

            try
            {
                // The whole change is one statement, and its returned value is ignored.
                await WahooConnection.ExecuteScalerAsync(statement);
            }
            catch (Exception ex)
            {
                base.HideBusy(true);
                _logger?.LogError(ex, "An error occurred when changing the accounts.");

                WpfMessageBox.Show(WpfWindow, "An error occurred when changing the accounts.", "Error Changing Accounts",
                    MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
                return;
            }

            WpfMessageBox.Show(WpfWindow, $"All transactions for account {SourceAccount.DisplayAccount} starting {this.FromDate?.ToShortDateString()} have been successfully converted to account {DestAccount.DisplayAccount}.", "Conversion Successful",
            MessageBoxButton.OK, MessageBoxImage.Information);

            this.SourceAccount = null;
            this.DestAccount = null;

            // A true DialogResult reports success to the code that opened this window as a dialog.
            this.WpfWindow.DialogResult = true;
            this.WpfWindow.Close();
            base.HideBusy(false);
        }

        /// <summary>
        /// Writes all of Acct1 to Acct8 whatever the number of levels in use, so every segment is
        /// copied from the destination and a null segment becomes NULL. AcctId is set to the
        /// destination's AutoIncrementID.
        /// </summary>
        private string GetSetString()
        {
            if (this.DestAccount == null) return string.Empty;
            return $"AcctId={DestAccount.AutoIncrementID}, Acct1='{SqlQuote(DestAccount.Acct1)}', " +
                $"Acct2={(DestAccount.Acct2 != null ? "'" + SqlQuote(DestAccount.Acct2) + "'" : "NULL")}, " +
                $"Acct3={(DestAccount.Acct3 != null ? "'" + SqlQuote(DestAccount.Acct3) + "'" : "NULL")}, " +
                $"Acct4={(DestAccount.Acct4 != null ? "'" + SqlQuote(DestAccount.Acct4) + "'" : "NULL")}, " +
                $"Acct5={(DestAccount.Acct5 != null ? "'" + SqlQuote(DestAccount.Acct5) + "'" : "NULL")}, " +
                $"Acct6={(DestAccount.Acct6 != null ? "'" + SqlQuote(DestAccount.Acct6) + "'" : "NULL")}, " +
                $"Acct7={(DestAccount.Acct7 != null ? "'" + SqlQuote(DestAccount.Acct7) + "'" : "NULL")}, " +
                $"Acct8={(DestAccount.Acct8 != null ? "'" + SqlQuote(DestAccount.Acct8) + "'" : "NULL")}";
        }
        /// <summary>
        /// Adds one condition per level in use and returns as soon as the level count is reached.
        /// With three levels, for example, the result is Acct1='a' and Acct2='b' and Acct3 IS NULL
        /// when the third segment is null. A count outside 1 to 7 falls through to all eight
        /// segments.
        /// </summary>
        private string GetWhereString()
        {

            string whereString = string.Empty;

            if (SourceAccount != null)
            {
                whereString += "Acct1='" + SqlQuote(SourceAccount.Acct1) + "'";
            }
            if (AppSettings.SysNumberOfAccountLevelsUsed == 1)
            {
                return whereString;
            }
            if (SourceAccount != null)
            {
                // A null source segment yields Acct2 IS NULL here, so rows that store NULL match.
                whereString += " and Acct2" + SqlEquals(SourceAccount.Acct2);
            }

            if (AppSettings.SysNumberOfAccountLevelsUsed == 2)
            {
                return whereString;
            }
            if (SourceAccount != null)
            {

                whereString += " and Acct3" + SqlEquals(SourceAccount.Acct3);
            }

            if (AppSettings.SysNumberOfAccountLevelsUsed == 3)
            {
                return whereString;
            }
            if (SourceAccount != null)
            {

                whereString += " and Acct4" + SqlEquals(SourceAccount.Acct4);
            }

            if (AppSettings.SysNumberOfAccountLevelsUsed == 4)
            {
                return whereString;
            }
            if (SourceAccount != null)
            {

                whereString += " and Acct5" + SqlEquals(SourceAccount.Acct5);
            }

            if (AppSettings.SysNumberOfAccountLevelsUsed == 5)
            {
                return whereString;
            }
            if (SourceAccount != null)
            {

                whereString += " and Acct6" + SqlEquals(SourceAccount.Acct6);
            }

            if (AppSettings.SysNumberOfAccountLevelsUsed == 6)
            {
                return whereString;
            }
            if (SourceAccount != null)
            {

                whereString += " and Acct7" + SqlEquals(SourceAccount.Acct7);
            }
            if (AppSettings.SysNumberOfAccountLevelsUsed == 7)
            {
                return whereString;
            }

            if (SourceAccount != null)
            {

                whereString += " and Acct8" + SqlEquals(SourceAccount.Acct8);
            }
            return whereString;
        }

        /// <summary>
        /// Doubles each single quote, so A'B becomes A''B; a null value stays null.
        /// </summary>
        private static string SqlQuote(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Returns ='value' for a non-null segment, or IS NULL for a null one.
        /// </summary>
        private static string SqlEquals(string value)
        {
            return value != null ? "='" + SqlQuote(value) + "'" : " IS NULL";
        }

        /// <summary>
        /// A passed int is taken as an account id and preselected as both source and destination.
        /// That account's Acct1 then becomes the only valid fund in the destination filter, which
        /// also excludes retired accounts. Any other passed value leaves both ids unset.
        /// </summary>
        public override async Task OnLoadedAsync(object passed)
        {
            try
            {
                await base.OnLoadedAsync(passed);
                RefreshUserSecurityRights(MenuId.ModifyTransactions);
                ShowBusy("Loading Accounts");
                SingleUserWarning(WpfWindow);
                FilterSettings filterSettings = new FilterSettings()
                {
                    ExcludeRetired = true
                };

                if (passed is int accountId)
                {
                    SourceAccountId = this.HoldDestAccount.AcctId = accountId;

                    GLAccts glAcctsFromId = _glAcctData?.GetGlAcctsFromId(SourceAccountId);
                    if (glAcctsFromId != null)
                    {
                        filterSettings.ValidFund = new List<string>(1) { glAcctsFromId.Acct1 };
                    }
                }
                this.DestinationFilteredSettings = filterSettings;

                // Null when no data object was injected.
                this.AccountControlSet = _glAcctData?.AccountCtrlSettings;

                HideBusy(false);
            }
            catch (Exception ex)
            {
                // Passing true here, as in the command's error path, comes before the error box so
                // the box is not hidden behind the busy display.
                this.HideBusy(true);
                _logger?.LogError(ex, "Unable to load Modify Transactions.");

                WpfMessageBox.Show(WpfWindow, "Unable to load Modify Transactions.", "Load Error",
                    MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
            }
        }
    }
}
