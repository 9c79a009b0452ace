/*
 * Lets a user pick a positive-pay bank account and a date range, load that account's AP and/or
 * payroll checks, and export the selected checks to a text file in the bank's layout.
 * OnLoadedAsync configures the two tables and fills BankAccountTable with open accounts whose
 * PositivePayType is not zero. GetBankRecTransactions queries transactions into _activityTable,
 * filters them in place, copies the survivors into ListOfChecks and preselects them.
 * CreatePositivePayFile opens the writer in _sw and then calls DoThePositivePay, which formats one
 * line per selected transaction from BankAccount.PositivePayType. LoadAccountNumbers separately
 * builds _theBankList from each fund's payroll and AP cash accounts and closes the window if none
 * qualify.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Enums;
using Galteza.Data.Extensions;
using Galteza.Data.Tables;
using WelraBex.Common;
using WahooORM;

namespace WelraBex.Modules.GeneralLedger;

public partial class PositivePayViewModel : GaltezaBaseViewModel
{
    /// <summary>
    /// Shared between CreatePositivePayFile, which opens and closes it, and DoThePositivePay, which
    /// writes through it, so it must be assigned before DoThePositivePay runs.
    /// </summary>
    private StreamWriter _sw;
    
    /// <summary>
    /// Stays null when the parameterless constructor is used, which is why every logging call uses
    /// _logger?.
    /// </summary>
    private readonly ILogger<PositivePayViewModel> _logger;

    /// <summary>
    /// The NotifyPropertyChangedFor attributes on this and the date and AP/payroll fields make the
    /// UI re-read CanGetChecks whenever one of its inputs changes.
    /// </summary>
    [ObservableProperty] [NotifyPropertyChangedFor(nameof(CanGetChecks))]
    private BankAccountInfo? _bankAccount;

    [ObservableProperty] private bool useChase;
    [ObservableProperty] private bool usePnc;
    [ObservableProperty] private bool useHuntington;
    [ObservableProperty] private bool useMiCash;
    [ObservableProperty] [NotifyPropertyChangedFor(nameof(CanGetChecks))]
    private bool _useAp;
    [ObservableProperty] [NotifyPropertyChangedFor(nameof(CanGetChecks))]
    private bool _usePayroll;
    /// <summary>
    /// Filled only by LoadAccountNumbers and never cleared there, so calling it again appends to
    /// the existing entries.
    /// </summary>
    private readonly List<BankObj> _theBankList = [];

    [ObservableProperty] private string? _progressText;

    [ObservableProperty] [NotifyPropertyChangedFor(nameof(CanGetChecks))]
    private DateTime? _startDate = DateTime.Today;

    [ObservableProperty] [NotifyPropertyChangedFor(nameof(CanGetChecks))]
    private DateTime? _endDate = DateTime.Today;

    [ObservableProperty] private bool canCreateFile;

    /// <summary>
    /// Holds the raw query rows, and non-matching rows are deleted from it in place, so after a
    /// load it holds only the kept checks.
    /// </summary>
    private readonly WahooTable<BankRecTransactions> _activityTable = new();

    /// <summary>
    /// A separate list copied from _activityTable.Rows after filtering, so reassigning it raises
    /// the change notification for the grid.
    /// </summary>
    [ObservableProperty] private List<BankRecTransactions> _listOfChecks = [];

    [ObservableProperty]
    private ObservableCollection<object> _selectedTransactions = [];

    public WahooTable<BankAccountInfo> BankAccountTable { get; } = new();

    public PositivePayViewModel()
    {
    }

    public bool CanGetChecks
    {
        // True only with an account chosen, at least one of AP or payroll ticked, and both dates
        // set in order, e.g. start 5th and end 3rd gives false, while start equal to end is
        // allowed.
        get =>
            BankAccount is not null && (UseAp || UsePayroll) &&
            (StartDate.HasValue && EndDate.HasValue && StartDate.Value <= EndDate.Value);
    }

    /// <summary>
    /// Chains to the parameterless constructor and then stores the logger.
    /// </summary>
    public PositivePayViewModel(ILogger<PositivePayViewModel> logger) : this()
    {
        _logger = logger;
    }

    [RelayCommand]
    private void CreatePositivePayFile()
    {
        try
        {
            ShowBusy("Creating the positive pay file");

            // Stops before the save dialog opens, so an empty selection never creates a file.
            if (!SelectedTransactions.Any())
            {
                WpfMessageBox.Show(WpfWindow, "At least one check must be selected.", "Positive Pay",
                    MessageBoxButton.OK, MessageBoxImage.Information);
                HideBusy();
                return;
            }

            var saveFileDialog = new SaveFileDialog()
            {
                Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*", ClientGuid = FileDialogGuids.PositivePay
            };

            // ShowDialog returns true only when the user confirms a file name, so on cancel no
            // file is written and the window stays open.
            if (saveFileDialog.ShowDialog() == true)
            {
                // File.CreateText overwrites an existing file of that name, and the writer must
                // stay open until DoThePositivePay has written every line.
                _sw = File.CreateText(saveFileDialog.FileName);
                DoThePositivePay();
                _sw.Close();

                WpfMessageBox.Show(WpfWindow, "Positive pay file was successfully created.", "Positive Pay",
                    MessageBoxButton.OK, MessageBoxImage.Information);
                // Closing the window after success ends the session, so another file needs the
                // window opened again.
                WpfWindow.Close();
            }

            HideBusy();
        }
        catch (Exception e)
        {
            _logger?.LogError(e, "There was an error processing the positive pay.");
            WpfMessageBox.Show(WpfWindow, "There was an error processing the positive pay. Please try again.",
                "Positive Pay Error", MessageBoxButton.OK, MessageBoxImage.Error, ExceptionMessage: e);
            HideBusy(true);
        }
    }

    [RelayCommand]
    private async Task GetBankRecTransactions()
    {
        try
        {
            ShowBusy("Loading bank checks");
            if (WpfWindow is PositivePayWindow pyw)
            {
                // Grid filters from an earlier load are cleared so the newly loaded rows are not
                // hidden by them.
                pyw.BankRecTransGrid.ClearFilters();
            }

            if (BankAccount is null)
            {
                WpfMessageBox.Show(WpfWindow,
                    "There are no checks in this bank. Please select another bank account.",
                    "Positive Pay", MessageBoxButton.OK, MessageBoxImage.Error);
                HideBusy();
                return;
            }

            // Both collections are emptied before querying so rows from a previous account or date
            // range do not mix with this load.
            _activityTable.Rows.Clear();
            SelectedTransactions.Clear();

            // The dates go into the query text as yyyyMMdd, which the server reads the same way
            // whatever the client's culture.
            await _activityTable.PrepareWahooQueryAndReadResults(
                $"EXEC [dbo].[GetBankRecTransactions] @bankid = {BankAccount.BankAccountInfoId},@startdate = N'{StartDate?.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture)}',@enddate = N'{EndDate?.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture)}',@recordtypes = 0, @datetype=0");

            for (var i = 0; i < _activityTable.Rows.Count; i++)
            {
                var activity = _activityTable.Rows[i];
                // Every row is marked cleared before filtering, so each row that survives the
                // filter is later preselected.
                activity.Cleared = true;
                // A row is kept if AP is ticked and it is a vendor check with a check number not
                // containing "EFTP" in any case, or if payroll is ticked and it is a paycheck or
                // deduction check, and every other row is deleted.
                if (!(UseAp && activity?.CheckType == (int)BankRecTransactionTypes.VendorCheck && activity.CheckNumber is not null &&
                      !activity.CheckNumber.Contains("EFTP", StringComparison.OrdinalIgnoreCase)) &&
                    (!(UsePayroll && activity?.CheckType is (int)BankRecTransactionTypes.Paycheck or (int)BankRecTransactionTypes.DeductionCheck)))
                {
                    _activityTable.DeleteRow(activity);
                    // DeleteRow shifts later rows down one index, so the counter steps back to
                    // examine the row that moved into slot i.
                    i--;
                }
            }

            ListOfChecks = _activityTable.Rows.ToList();
            // Turns file creation on only when at least one check survived the filter.
            CanCreateFile = ListOfChecks.Count != 0;
            foreach (var trans in ListOfChecks)
            {
                if (trans.Cleared)
                {
                    // SelectedTransactions was emptied before the query, so only checks from
                    // this load are selected.
                    SelectedTransactions.Add(trans);
                }
            }
        }
        catch (Exception e)
        {
            _logger?.LogError(e, "There was an issue loading transactions for the selected bank account.");
            WpfMessageBox.Show(WpfWindow,
                "There was an issue loading transactions for the selected bank account. Please try again.",
                "Issue Loading Bank Account Transactions", MessageBoxButton.OK, MessageBoxImage.Error,
                ExceptionMessage: e);
        }
        finally
        {
            HideBusy(true);
        }
    }


    public async Task LoadAccountNumbers()
    {
        try
        {
            // Security rights are refreshed for the positive-pay menu before any fund data is
            // read.
            RefreshUserSecurityRights(MenuId.PositivePay);

            WahooTable<Funds> acctTable = new(WahooConnection) { UserId = StaticData.GaltezaUserId };
            await acctTable.PrepareWahooQueryAndReadResults("select * from Funds");

            foreach (var acct in acctTable.Rows)
            {
                // The fund's own account link supplies FundNumber, and when it does not resolve
                // FundNumber keeps whatever the row already had.
                var fundAccount = await CogMsdbHelpers.ResolveAccountLink(acct.AccountLink, WahooConnection);
                if (fundAccount is not null)
                {
                    acct.FundNumber = fundAccount.Acct1;
                }

                // A missing link becomes 0 before it is resolved, and only a non-null result adds
                // an entry.
                var balAcctLink = acct.PayrollCashLink ?? 0;
                var apAcctLink = acct.AccountsPayableCashLink ?? 0;

                var acc = await CogMsdbHelpers.ResolveAccountLink(balAcctLink, WahooConnection);
                var bankAcct = string.Empty;
                var bankGroup = string.Empty;

                if (acc is not null)
                {
                    if (!string.IsNullOrEmpty(acc.MiscDescription))
                    {
                        bankAcct = acc.MiscDescription;
                    }

                    // MiscDescription becomes the bank account text and MiscCode the group, both
                    // trimmed, and an entry is added only when the trimmed account text is not
                    // empty, so a description of only spaces is skipped.
                    bankAcct = bankAcct.Trim();

                    if (!string.IsNullOrEmpty(acc.MiscCode))
                    {
                        bankGroup = acc.MiscCode;
                    }

                    bankGroup = bankGroup.Trim();

                    if (!string.IsNullOrEmpty(bankAcct))
                    {
                        BankObj bOb = new()
                        {
                            TheFund = acct.FundNumber,
                            TheType = "PR",
                            TheGroup = bankGroup,
                            TheAccount = bankAcct
                        };
                        _theBankList.Add(bOb);
                    }
                }

                // Reset so values from the payroll account cannot carry over into the AP entry for
                // the same fund.
                bankAcct = string.Empty;
                bankGroup = string.Empty;

                var apAcc = await CogMsdbHelpers.ResolveAccountLink(apAcctLink, WahooConnection);
                if (apAcc is not null)
                {
                    if (!string.IsNullOrEmpty(apAcc.MiscDescription))
                    {
                        bankAcct = apAcc.MiscDescription;
                    }

                    bankAcct = bankAcct.Trim();

                    if (!string.IsNullOrEmpty(apAcc.MiscCode))
                    {
                        bankGroup = apAcc.MiscCode;
                    }

                    bankGroup = bankGroup.Trim();

                    if (!string.IsNullOrEmpty(bankAcct))
                    {
                        BankObj bOb = new()
                        {
                            TheFund = acct.FundNumber,
                            TheType = "AP",
                            TheGroup = bankGroup,
                            TheAccount = bankAcct
                        };
                        _theBankList.Add(bOb);
                    }
                }
            }

            // An empty list means no fund has a payroll or AP cash account with bank account text,
            // so the window is closed after the message.
            if (_theBankList.Count == 0)
            {
                WpfMessageBox.Show(WpfWindow,
                    "None of your funds are set up to use positive pay for Payroll or Accounts Payable. Please configure your accounts and try again.",
                    "Positive Pay",
                    MessageBoxButton.OK, MessageBoxImage.Information);
                WpfWindow.Close();
            }
        }
        catch (Exception e)
        {
            _logger?.LogError(e, "Error retrieving account numbers.");
            WpfMessageBox.Show(WpfWindow, "Error retrieving account numbers. Please try again.",
                "Positive Pay Error", MessageBoxButton.OK, MessageBoxImage.Error, ExceptionMessage: e);
        }
    }

    private void DoThePositivePay()
    {
        var outLine = string.Empty;
        // Lines follow the order of SelectedTransactions, and nothing is written at all while the
        // chosen account has no PositivePayType.
        foreach (BankRecTransactions transaction in SelectedTransactions)
        {
            if (BankAccount?.PositivePayType != null)
            {
                outLine = string.Empty;
                switch ((PositivePayTypes)BankAccount.PositivePayType)
                {
                    case PositivePayTypes.Huntington:

                        #region Huntington

                        // Builds a fixed-width record, and each PadRight(80)[..n] pads before
                        // slicing so short values never make the slice throw, e.g. misc "12"
                        // becomes "12 ".
                        outLine = "C";
                        var ba = BankAccount.PositivePayMisc ?? string.Empty;
                        ba = ba.SafeSubstring(0, 3);
                        // SafeSubstring first limits the misc value to its leading three
                        // characters before it is padded to exactly three.
                        outLine += ba.PadRight(80)[..3];
                        outLine += "00";
                        outLine += $"{BankAccount.AccountNumber?.Trim().PadRight(80)[..10]}";
                        outLine += $" RA ";
                        // PadLeft only lengthens, so check number "1234" becomes "0000001234"
                        // while a value longer than ten keeps its full length and moves the later
                        // fields right.
                        outLine += $"{transaction.CheckNumber?.PadLeft(10, '0')}";
                        // The amount is first formatted to two decimals, e.g. 123.45 gives
                        // "123.45", then passed through RemoveDecimal and zero-padded on the left
                        // to ten characters.
                        outLine += $"{$"{transaction.Amount:0.00}".RemoveDecimal()?.PadLeft(10, '0')}";
                        outLine += $"{transaction.CheckDate:MMddyy}";
                        var pt = transaction.PayTo ?? string.Empty;
                        // Commas are removed and the payee trimmed, then padded or cut to exactly
                        // twenty characters.
                        outLine += $"{pt.Replace(",", string.Empty)!.Trim().PadRight(80)[..20]}";
                        // With ten-character check and amount fields the parts total 66
                        // characters, and this pads the record with spaces to a fixed 80, cutting
                        // anything past 80.
                        outLine = outLine.PadRight(80)[..80];

                        #endregion

                        break;
                    case PositivePayTypes.ChaseBank:
                        #region Chase

                        // Comma-separated fields: account, check number, amount, date, an empty
                        // field, payee, another empty field and the literal I.
                        outLine = $"{BankAccount.AccountNumber},";
                        outLine += $"{transaction.CheckNumber},";
                        outLine += $"{transaction.Amount:0.00},";
                        outLine += $"{transaction.CheckDate:MM/dd/yyyy},,";
                        var ptTo = transaction.PayTo ?? string.Empty;
                        // Commas are stripped from the payee so the name cannot split into extra
                        // fields.
                        outLine += $"{ptTo.Replace(",", string.Empty)!.Trim()},";
                        outLine += $",";
                        outLine += "I";

                        #endregion

                        break;
                    case PositivePayTypes.PNCBank:
                        #region PNC

                        outLine = $"{BankAccount.AccountNumber},";
                        outLine += $"{transaction.CheckNumber},";
                        outLine += $"{transaction.Amount:0.00},";
                        outLine += $"{transaction.CheckDate:MM/dd/yyyy},";
                        var pncPTo = transaction.PayTo ?? string.Empty;
                        // The record ends with the literal field Check after the comma-free payee.
                        outLine += $"{pncPTo.Replace(",", string.Empty)},Check";
                        break;

                    #endregion

                    case PositivePayTypes.Fifth3rd:
                        #region 5/3rd

                        // The "d" format gives the current culture's short date, unlike the fixed
                        // formats of the other layouts.
                        outLine = $"{transaction.CheckDate:d},";
                        outLine += $"{transaction.CheckNumber},";
                        var fPTo = transaction.PayTo ?? string.Empty;
                        outLine += $"{fPTo.Replace(",", string.Empty)},";
                        // The amount is written with a leading minus sign.
                        outLine += $"-{transaction.Amount:0.00},";
                        outLine += $"{BankAccount.AccountNumber}";
                        break;

                    #endregion

                    case PositivePayTypes.MichiganCash:
                        #region MI

                        // Starts with the literal field I, and the payee is cut to at most 40
                        // characters and trimmed again so no trailing space remains after the cut.
                        outLine = "I,";
                        outLine += $"{BankAccount.AccountNumber},";
                        outLine += $"{transaction.CheckNumber},";
                        outLine += $"{transaction.CheckDate:MMddyy},";
                        outLine += $"{transaction.Amount:0.00},";
                        var mpt = transaction.PayTo ?? string.Empty;
                        outLine += $"{mpt.Replace(",", string.Empty)!.Trim().SafeSubstring(0, 40).Trim()}";
                        break;

                    #endregion

                    // outLine stays empty here, so an empty line is still written for each
                    // selected transaction.
                    case PositivePayTypes.None:
                        break;
                }

                _sw?.WriteLine(outLine);
            }
        }
    }

    public override async Task OnLoadedAsync(object passed)
    {
        try
        {
            await base.OnLoadedAsync(passed);
            RefreshUserSecurityRights(MenuId.PositivePay);

            ShowBusy("Loading bank accounts");

            // Both tables are set up with the view model's configuration before any query runs
            // against them.
            WahooTableConfiguration(_activityTable);
            WahooTableConfiguration(BankAccountTable);
            // Only open accounts with a positive-pay type other than zero are offered for
            // selection.
            await BankAccountTable.PrepareWahooQueryAndReadResults(
                "SELECT * FROM [BankAccountInfo] Where PositivePayType <> 0 and IsClosed=0");
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "Unable to load Positive Pay.");
            WpfMessageBox.Show(WpfWindow, "Unable to load Positive Pay.",
                "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, ExceptionMessage: ex);
            // Marks loading as finished before the window is closed after a failed load.
            IsLoadedCompleted = true;
            WpfWindow.Close();
        }
        finally
        {
            HideBusy(true);
        }
    }
}
