/*
 * Spreads an interest amount across drains as a general-ledger journal. OnLoadedAsync reads every
 * drain, resolves its bank and interest revenue accounts, sums the bank account's postings from
 * fiscal-year start to the effective date, and adds each drain whose two accounts resolve to
 * FilteredDrainList. PreviewJournalEntryAsync builds a fresh journal with one bank line and one
 * revenue line per drain that has a positive balance. It splits AmountToSpread evenly or by
 * balance, then pushes any rounding remainder onto the last pair. CreateJournalEntryAsync saves
 * that journal, so a preview must run first.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CogUiFramework.CogUiBase.WpfMessageBox;
using Microsoft.Extensions.Logging;
using WelraBex.Common;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Enums;
using Galteza.Data.Tables;
using WahooORM;

namespace WelraBex.Modules.Tools;
public partial class SpreadDrainInterestViewModel : GaltezaBaseViewModel
{
    public SpreadDrainInterestViewModel() 
    {
    }

    public SpreadDrainInterestViewModel(ILogger<SpreadDrainInterestViewModel> logger) : this()
    {
        _logger = logger;
    }
    /// <summary>
    /// Holds every drain row read from the database, while FilteredDrainList keeps only drains
    /// whose accounts resolved.
    /// </summary>
    public WahooTable<Drains> DrainList { get; } = new WahooTable<Drains>();
    public SynchronizedObservableCollection<Drains> FilteredDrainList { get; } = [];

    /// <summary>
    /// Balances use the value this holds when OnLoadedAsync runs; a later change only alters line
    /// dates and the journal description. Null falls back to the current date.
    /// </summary>
    [ObservableProperty]
    private DateTime? _effectiveDate = DateTime.Now;

    [ObservableProperty]
    private decimal _amountToSpread;

    [ObservableProperty]
    private bool _spreadEvenly;

    /// <summary>
    /// If both this and SpreadEvenly are true, the proportional amounts overwrite the even ones
    /// because that block runs second.
    /// </summary>
    [ObservableProperty]
    private bool _spreadProp = true;

    [ObservableProperty]
    private GlTransJournal _interestJournal;

    [ObservableProperty]
    private SynchronizedObservableCollection<GLTrans> _transactions;

    private readonly ILogger<SpreadDrainInterestViewModel> _logger;

    #region Commands

    [RelayCommand]
    private void ClosePreviewOfJournalEntry()
    {
        // Null until the first preview, hence the null-conditional.
        Transactions?.Clear();
    }

    [RelayCommand]
    private async Task CreateJournalEntryAsync()
    {
        // Returns silently when no preview has built a journal yet.
        if (InterestJournal == null) return;
        try
        {
            await InterestJournal.Save();
            WpfMessageBox.Show(WpfWindow, "The interest journal was successfully created.", "Journal created successfully",
                    MessageBoxButton.OK, MessageBoxImage.Information);
        }
        catch (Exception ex)
        {
            HideBusy(true);
            _logger?.LogError(ex, "There was a problem saving the interest journal.");
            WpfMessageBox.Show(WpfWindow, "There was a problem saving the interest journal.", "Error",
                    MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK,
                    MessageBoxOptions.None, 0, ex);
        }
    }
    [RelayCommand]
    private async Task PreviewJournalEntryAsync()
    {
        // Returns before ShowBusy, so an empty list leaves no busy indicator showing.
        if (FilteredDrainList.Count <= 0) return;

        ShowBusy("Please wait while the interest spread is being calculated");

        var journalPrefix = StaticCode.LicensedProduct.Equals(DravelorProducts.VelleNorV2) ? "GLJ" : "TV";
        InterestJournal = new GlTransJournal(journalPrefix, WahooConnection, StaticData.GaltezaUserId);
        await InterestJournal.LoadAsync(-1, journalPrefix);
        InterestJournal.Description = "Drain Interest Received for " + (EffectiveDate ?? DateTime.Now).Date.ToShortDateString();
        // These one-letter types tag each line as a bank (asset) or revenue line, and the totals
        // after the loop select lines by them.
        var assetStr = 'A'.ToString();
        var revenueStr = 'R'.ToString();

        // Drains with a zero or negative balance get no lines, and neither the even share nor the
        // proportional total below counts them.
        foreach (var drain in FilteredDrainList.Where(dr => dr.BankAccountBalance > 0.0m))
        {
            // Skips drains lacking either account, which matches the filter in the even-split
            // count below.
            if (drain.ResolvedBankAccount == null || drain.ResolvedInterestRevenueAccount == null) continue;

            var bankLine = InterestJournal.NewTransaction();
            bankLine.Acct1 = drain.ResolvedBankAccount.Acct1;
            bankLine.Acct2 = drain.ResolvedBankAccount.Acct2;
            bankLine.Acct3 = drain.ResolvedBankAccount.Acct3;
            bankLine.Acct4 = drain.ResolvedBankAccount.Acct4;
            bankLine.Acct5 = drain.ResolvedBankAccount.Acct5;
            bankLine.Acct6 = drain.ResolvedBankAccount.Acct6;
            bankLine.Acct7 = drain.ResolvedBankAccount.Acct7;
            bankLine.Acct8 = drain.ResolvedBankAccount.Acct8;
            bankLine.EffDate = (EffectiveDate ?? DateTime.Now).Date;
            bankLine.Description = "Interest for " + drain.Name;
            bankLine.AcctType = assetStr;
            // Flag3 stores the drain id, so each line can be traced back to its drain.
            bankLine.Flag3 = drain.DrainId;

            var revenueLine = InterestJournal.NewTransaction();
            revenueLine.Acct1 = drain.ResolvedInterestRevenueAccount.Acct1;
            revenueLine.Acct2 = drain.ResolvedInterestRevenueAccount.Acct2;
            revenueLine.Acct3 = drain.ResolvedInterestRevenueAccount.Acct3;
            revenueLine.Acct4 = drain.ResolvedInterestRevenueAccount.Acct4;
            revenueLine.Acct5 = drain.ResolvedInterestRevenueAccount.Acct5;
            revenueLine.Acct6 = drain.ResolvedInterestRevenueAccount.Acct6;
            revenueLine.Acct7 = drain.ResolvedInterestRevenueAccount.Acct7;
            revenueLine.Acct8 = drain.ResolvedInterestRevenueAccount.Acct8;
            revenueLine.EffDate = (EffectiveDate ?? DateTime.Now).Date;
            revenueLine.Description = "Interest for " + drain.Name;
            revenueLine.AcctType = revenueStr;
            revenueLine.Flag3 = drain.DrainId;

            if (SpreadEvenly)
            {
                // The divisor counts only drains that get lines. Example: 100 over 3 drains gives
                // 33.333…, rounded to 33.33 each, leaving 0.01 for the correction after the loop.
                decimal amountToSpread = Math.Round(AmountToSpread / FilteredDrainList.Count(dr => dr.BankAccountBalance > 0.0m && dr.ResolvedBankAccount != null && dr.ResolvedInterestRevenueAccount != null), 2, MidpointRounding.AwayFromZero);
                bankLine.Amount = amountToSpread;
                revenueLine.Amount = -amountToSpread;
            }

            if (SpreadProp)
            {
                // The total is recomputed for every drain and counts only the positive balances
                // that get lines, so it is never zero here.
                decimal bankBalanceTotal = Math.Round(FilteredDrainList.Where(dr => dr.BankAccountBalance > 0.0m).Sum(dr => dr.BankAccountBalance), 2, MidpointRounding.AwayFromZero);
                // Example: balances of 200, 300 and 500 give a total of 1000, and spreading 50
                // yields 10, 15 and 25. Uneven rounding leaves a small remainder that the
                // correction after the loop absorbs.
                decimal amountToSpread = Math.Round(drain.BankAccountBalance * AmountToSpread / bankBalanceTotal, 2, MidpointRounding.AwayFromZero);
                bankLine.Amount = amountToSpread;
                revenueLine.Amount = -amountToSpread;
            }
        }

        // Compares each side's total with the target. In the 3-way even example, the asset total
        // is 99.99, so the asset imbalance is -0.01. The revenue total is -99.99, so the revenue
        // imbalance is 0.01.
        Transactions = InterestJournal._journalTable.Rows;
        var currentAssetTotal = Transactions.Where(trans => assetStr.Equals(trans.AcctType)).Sum(tr => tr.Amount.GetValueOrDefault());
        var currentRevenueTotal = Transactions.Where(trans => revenueStr.Equals(trans.AcctType)).Sum(tr => tr.Amount.GetValueOrDefault());
        var assetImbalanceAmt = currentAssetTotal - AmountToSpread;
        var revenueImbalanceAmt = currentRevenueTotal + AmountToSpread;

        // Lines are created bank then revenue for each drain, so when rows keep creation order the
        // last two are the final drain's pair. The guard skips the correction when no drain
        // produced lines. In the example, the last bank line becomes 33.34 and the last revenue
        // line becomes -33.34, so each side equals the target exactly.
        if (Transactions.Count >= 2)
        {
            Transactions[^2].Amount -= assetImbalanceAmt;
            Transactions[^1].Amount -= revenueImbalanceAmt;
        }
        HideBusy();
    }

    [RelayCommand]
    private void Cancel()
    {
        WpfWindow.Close();
    }

    #endregion
    /// <summary>
    /// Doubles single quotes so the value can sit inside a quoted SQL literal. A null value yields
    /// null, which interpolates as an empty string.
    /// </summary>
    private static string SqlValue(object value) => value?.ToString()?.Replace("'", "''");

    /// <summary>
    /// Appends one equality test per account level, up to the configured number of levels. With 3
    /// levels, it adds tests for acct1, acct2 and acct3 only. Any level count outside 2 to 8
    /// returns the query unchanged, so the sum then covers every account in the date range.
    /// </summary>
    private static string AddAccountLevelsToQueryWhereClause(string query, GLAccts accountRecord)
    {
        var newQuery = AppSettings.SysNumberOfAccountLevelsUsed switch
        {
            2 => $"{query} and acct1='{SqlValue(accountRecord.Acct1)}' and acct2='{SqlValue(accountRecord.Acct2)}'",
            3 => $"{query} and acct1='{SqlValue(accountRecord.Acct1)}' and acct2='{SqlValue(accountRecord.Acct2)}' and acct3='{SqlValue(accountRecord.Acct3)}'",
            4 => $"{query} and acct1='{SqlValue(accountRecord.Acct1)}' and acct2='{SqlValue(accountRecord.Acct2)}' and acct3='{SqlValue(accountRecord.Acct3)}' and acct4='{SqlValue(accountRecord.Acct4)}'",
            5 => $"{query} and acct1='{SqlValue(accountRecord.Acct1)}' and acct2='{SqlValue(accountRecord.Acct2)}' and acct3='{SqlValue(accountRecord.Acct3)}' and acct4='{SqlValue(accountRecord.Acct4)}' and acct5='{SqlValue(accountRecord.Acct5)}'",
            6 => $"{query} and acct1='{SqlValue(accountRecord.Acct1)}' and acct2='{SqlValue(accountRecord.Acct2)}' and acct3='{SqlValue(accountRecord.Acct3)}' and acct4='{SqlValue(accountRecord.Acct4)}' and acct5='{SqlValue(accountRecord.Acct5)}' and acct6='{SqlValue(accountRecord.Acct6)}'",
            7 => $"{query} and acct1='{SqlValue(accountRecord.Acct1)}' and acct2='{SqlValue(accountRecord.Acct2)}' and acct3='{SqlValue(accountRecord.Acct3)}' and acct4='{SqlValue(accountRecord.Acct4)}' and acct5='{SqlValue(accountRecord.Acct5)}' and acct6='{SqlValue(accountRecord.Acct6)}' and acct7='{SqlValue(accountRecord.Acct7)}'",
            8 => $"{query} and acct1='{SqlValue(accountRecord.Acct1)}' and acct2='{SqlValue(accountRecord.Acct2)}' and acct3='{SqlValue(accountRecord.Acct3)}' and acct4='{SqlValue(accountRecord.Acct4)}' and acct5='{SqlValue(accountRecord.Acct5)}' and acct6='{SqlValue(accountRecord.Acct6)}' and acct7='{SqlValue(accountRecord.Acct7)}' and acct8='{SqlValue(accountRecord.Acct8)}'",
            _ => query,
        };

        return newQuery;
    }

    public override async Task OnLoadedAsync(object passed)
    {
        try
        {
            await base.OnLoadedAsync(passed);

            ShowBusy("Loading drain information");

            WahooTableConfiguration(DrainList);
            // Change notifications are off during the bulk read and turned back on afterwards.
            DrainList.Rows.SuppressChangeNotifications = true;
            await DrainList.PrepareWahooQueryAndReadResults("select * from Drains");
            DrainList.Rows.SuppressChangeNotifications = false;

            foreach (var drain in DrainList.Rows)
            {
                // A missing link becomes 0 through GetValueOrDefault. A drain whose link does not
                // resolve to an account is skipped and never enters FilteredDrainList.
                var bnkAccount = await CogMsdbHelpers.ResolveAccountLink(drain.BankAccountLink.GetValueOrDefault(), WahooConnection);
                var interestAccount = await CogMsdbHelpers.ResolveAccountLink(drain.InterestAccountLink.GetValueOrDefault(), WahooConnection);
                if (bnkAccount == null || interestAccount == null) continue;

                drain.ResolvedBankAccount = bnkAccount;
                drain.ResolvedInterestRevenueAccount = interestAccount;

                // Dates are written as invariant yyyyMMdd strings, which bound the sum from
                // fiscal-year start through the effective date. Each date falls back to the
                // current date when it is null.
                var bankBalanceQuery = "select sum(amount) from gltrans where effdate>='" +
                    (StaticData.SysFiscalYearStartDate ?? DateTime.Now).Date.ToString("yyyyMMdd", CultureInfo.InvariantCulture) +
                    "' and effdate <='" + (EffectiveDate ?? DateTime.Now).Date.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "'";
                bankBalanceQuery = AddAccountLevelsToQueryWhereClause(bankBalanceQuery, drain.ResolvedBankAccount);

                // A null sum, such as when no postings match, leaves BankAccountBalance at its
                // existing value. Otherwise the sum is rounded to cents away from zero.
                if (await WahooConnection.ExecuteScalerAsync<decimal?>(bankBalanceQuery) is { } amount)
                    drain.BankAccountBalance = Math.Round(amount, 2, MidpointRounding.AwayFromZero);

                FilteredDrainList.Add(drain);
            }

            HideBusy();
        }
        catch (Exception ex)
        {
            // A failure partway through leaves any drains already added in FilteredDrainList.
            _logger?.LogError(ex, "Unable to load Spread Interest To Drains.");
            WpfMessageBox.Show(WpfWindow, "Unable to load Spread Interest To Drains.", "Load Error",
                MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK,
                MessageBoxOptions.None, 0, ex);
        }
    }
}
