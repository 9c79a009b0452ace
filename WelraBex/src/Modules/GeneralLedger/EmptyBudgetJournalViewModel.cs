/*
 * Lets the user pick account types, funds and an effective date, then creates a BGT journal with
 * one zero-amount transaction for each matching general-ledger account. OnLoadedAsync fills
 * FundsTable from the Funds table and sets each fund's FundNumber from its resolved account link.
 * CreateEmptyBudgetJournalAsync later reads those numbers from SelectedFunds to build the fund
 * filter, so the load has to finish before a journal can be created.
 */
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Tables;
using WelraBex.Common;
using System;
using System.Collections.ObjectModel;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using WahooORM;

using static WelraBex.Common.StaticCode;

namespace WelraBex.Modules.GeneralLedger;

public partial class EmptyBudgetJournalViewModel : GaltezaBaseViewModel
{
    public EmptyBudgetJournalViewModel()
    {
    }

    /// <summary>
    /// The parameterless constructor leaves _logger null, which is why both catch blocks log
    /// through the null-conditional call.
    /// </summary>
    public EmptyBudgetJournalViewModel(ILogger<EmptyBudgetJournalViewModel> logger) : this()
    {
        _logger = logger;
    }

    /// <summary>
    /// FundNumber on these rows is not taken from the query; OnLoadedAsync overwrites it from each
    /// fund's resolved account link.
    /// </summary>
    public WahooTable<Funds> FundsTable { get; } = new();

    [ObservableProperty]
    private DateTime _effectiveDate = DateTime.Now;

    [ObservableProperty]
    private bool _useAssets;

    [ObservableProperty]
    private bool _useRevenue = true;

    [ObservableProperty]
    private bool _useExpense = true;

    [ObservableProperty]
    private bool _useLiabilities;

    [ObservableProperty]
    private bool _useFundBalance;
    /// <summary>
    /// Items are held as plain objects and cast to Funds when the filter is built, so an item of
    /// another type throws and ends up in the catch block.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<object> _selectedFunds = [];
    private readonly ILogger<EmptyBudgetJournalViewModel> _logger;

    [RelayCommand]
    private void Cancel()
    {
        WpfWindow.Close();
    }

    [RelayCommand]
    private async Task CreateEmptyBudgetJournalAsync()
    {
        try
        {
            ShowBusy("Please wait while the budget journal is being created");

            // With no account type selected the method stops here. This guard also keeps the type
            // list below from being empty, so removing its last character never runs on an empty
            // builder.
            if (UseAssets == false && UseExpense == false && UseFundBalance == false && UseLiabilities == false &&
                UseRevenue == false)
            {
                WpfMessageBox.Show(WpfWindow,
                    "No account types were selected. Please select at least one account type to create a budget for.",
                    "No account types selected", MessageBoxButton.OK, MessageBoxImage.Warning);
                HideBusy();
                return;
            }

            // The date is checked only when a fiscal-year start is configured. A date before the
            // fiscal year, a date before the last reconciliation and a failed check all get the
            // same prior-fiscal-year warning.
            if (StaticData.SysFiscalYearStartDate.HasValue)
            {
                var datecheckresult = ValidateEffDate(EffectiveDate);
                if (datecheckresult is DateCheckResult.BeforeFiscalYear or DateCheckResult.BeforeLastReconciliation or DateCheckResult.Error)
                {
                    WpfMessageBox.Show(WpfWindow,
                        "The budget effective date is in a prior fiscal year. Please choose a date that is in " +
                        "the current fiscal year.",
                        "Prior fiscal year effective date", MessageBoxButton.OK, MessageBoxImage.Warning);
                    HideBusy();
                    return;
                }
            }

            // Builds the SQL IN list of quoted type codes. With the default revenue and expense
            // choices it reads "'X','R'," and becomes "'X','R'" once the last comma is removed.
            var accttypes = new StringBuilder();
            if (UseAssets)
                accttypes.Append("'A',");
            if (UseLiabilities)
                accttypes.Append("'L',");
            if (UseFundBalance)
                accttypes.Append("'F',");
            if (UseExpense)
                accttypes.Append("'X',");
            if (UseRevenue)
                accttypes.Append("'R',");
            accttypes.Remove(accttypes.Length - 1, 1);
            var acctTypesString = accttypes.ToString();

            var acctnum = AppSettings.SysNumberOfAccountLevelsUsed;
            if (acctnum > 0)
            {
                // Quotes each fund number and doubles any single quote inside it. Funds 10 and O'K
                // give "('10','O''K'," before trimming, and a null FundNumber adds an empty
                // literal.
                var funds = "(";
                foreach (Funds fund in SelectedFunds)
                {
                    funds += "'" + fund.FundNumber?.Replace("'", "''") + "',";
                }

                // Only a list with at least one fund has a trailing comma to drop. With nothing
                // selected the string stays "(", with length 1, and the check below rejects it.
                if (funds.Length > 1)
                    funds = funds[..^1];

                if (funds.Length < 2)
                {
                    HideBusy();
                    WpfMessageBox.Show(WpfWindow, "You must select at least one fund.", "No fund selected",
                        MessageBoxButton.OK, MessageBoxImage.Stop);
                    return;
                }

                funds += ")";
                using (WahooTable<GLAccts> accountTable = new())
                {
                    WahooTableConfiguration(accountTable);
                    // Selects distinct accounts that are not retired, have one of the chosen types
                    // and belong to one of the chosen funds. With acctnum 3 the filter reads
                    // "Acct3 is not null and Acct3 <> ''", so accounts that stop at level 2 are
                    // left out.
                    await accountTable.PrepareWahooQueryAndReadResults("select distinct Acct1, Acct2, Acct3, Acct4, Acct5, Acct6, Acct7, Acct8, AcctType " +
                                                                        "from glaccts where AcctType IN (" + acctTypesString + ") and Acct" + acctnum + " is not null and " +
                                                                        "Acct" + acctnum + " <> '' and isnull(retiredaccount, 0) = 0 and acct1 in " + funds +
                                                                        " order by Acct1,Acct2,Acct3,Acct4,Acct5,Acct6,Acct7,Acct8");

                    using GlTransJournal budgetjrnl = new("BGT", WahooConnection, StaticData.GaltezaUserId);
                    await budgetjrnl.LoadAsync(-1, "BGT");
                    budgetjrnl.Description = "Budget for " + EffectiveDate.Date.ToShortDateString();
                    // Adds one placeholder transaction per account, in query order. Amount, budget
                    // and quantity are zero, and the effective date has its time removed.
                    foreach (GLAccts acct in accountTable.Rows)
                    {
                        var transdata = budgetjrnl.NewTransaction();
                        transdata.Acct1 = acct.Acct1;
                        transdata.Acct2 = acct.Acct2;
                        transdata.Acct3 = acct.Acct3;
                        transdata.Acct4 = acct.Acct4;
                        transdata.Acct5 = acct.Acct5;
                        transdata.Acct6 = acct.Acct6;
                        transdata.Acct7 = acct.Acct7;
                        transdata.Acct8 = acct.Acct8;
                        transdata.Amount = 0;
                        transdata.Budget = 0;
                        transdata.Qty = 0;
                        transdata.EffDate = EffectiveDate.Date;
                        transdata.PostBy = StaticData.GaltezaUserName;
                        transdata.PostDate = DateTime.Today;
                    }

                    await budgetjrnl.Save();
                    HideBusy();

                    WpfMessageBox.Show(WpfWindow,
                        "The budget journal " + budgetjrnl._jrnlnbr.ToString() + " was created successfully. Please open GL Post " +
                        "with the source of entry BGT to start entering the new budget amounts.", "Budget journal created successfully",
                        MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
        }
        catch(Exception ex)
        {
            HideBusy(true);
            // Any failure above, including in the query or the save, is logged when a logger was
            // injected and is shown together with the exception.
            _logger?.LogError(ex, " There was an issue with creating the budget journal.");
            WpfMessageBox.Show(WpfWindow, " There was an issue with creating the budget journal.", "Error creating budget journal", MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);
        }
    }

    public override async Task OnLoadedAsync(object passed)
    {
        try
        {
            await base.OnLoadedAsync(passed);
            ShowBusy("Loading Window");
            RefreshUserSecurityRights(MenuId.CreateEmptyBudgetJournal);
            WahooTableConfiguration(FundsTable);
            
            // Change notifications stay off for the bulk read and are turned back on right after
            // it, before the fund numbers are assigned.
            FundsTable.Rows.SuppressChangeNotifications = true;
            await FundsTable.PrepareWahooQueryAndReadResults("select * from Funds");

            FundsTable.Rows.SuppressChangeNotifications = false;

            // Links are resolved one fund at a time, and a link that resolves to null leaves that
            // fund's FundNumber as it was.
            foreach (var fund in FundsTable.Rows)
            {
                var link = await CogMsdbHelpers.ResolveAccountLink(fund.AccountLink, WahooConnection);
                if (link != null)
                    fund.FundNumber = link.Acct1;
            }

            HideBusy();
        }

        catch (Exception ex)
        {
            HideBusy(true);
            _logger?.LogError(ex, "Unable to load Create Empty Budget Journal.");
            WpfMessageBox.Show(WpfWindow, "Unable to load Create Empty Budget Journal.", "Load Error", MessageBoxButton.OK,
                MessageBoxImage.Error, ex: ex);
            // If loading fails, the load is marked complete and the window is closed after the
            // error has been shown.
            IsLoadedCompleted = true;
            WpfWindow.Close();
        }

    }
}
