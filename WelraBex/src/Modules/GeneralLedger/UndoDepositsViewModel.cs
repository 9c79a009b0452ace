/*
 * Lists bank deposit journals and undoes a chosen one. OnLoadedAsync reads one summary row per
 * deposit journal, then loads each journal's detail rows into its JournalTransactions. The undo
 * command takes the journal as its command parameter and confirms with the user. In one database
 * transaction it unlinks the receipts tied to that deposit and deletes the deposit's description
 * and ledger rows, then closes the window.
 */
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Galteza.Data.CustomData;
using Galteza.Data.Tables;
using SharedCode;
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using WahooORM;


namespace WelraBex.Modules.GeneralLedger
{
  public partial class UndoDepositsViewModel : Common.GaltezaBaseViewModel
  {
    /// <summary>
    /// Null when the parameterless constructor is used, hence the ?. calls.
    /// </summary>
    private readonly ILogger<UndoDepositsViewModel>? _logger;

    /// <summary>
    /// One summary row per deposit journal, each carrying its detail transactions once loading
    /// finishes.
    /// </summary>
    public WahooTable<ApJournalForUnPay> JournalsForUnpay { get; } = new WahooTable<ApJournalForUnPay>();

    /// <summary>
    /// The undo command reads its journal from the command parameter, not from this property.
    /// </summary>
    [ObservableProperty]
    private ApJournalForUnPay selectedJournalToUnpay = null!;

    #region Constructors
    public UndoDepositsViewModel() { }


    public UndoDepositsViewModel(ILogger<UndoDepositsViewModel> logger) : this()
    {
      _logger = logger;
    }

    #endregion Constructors

    #region Methods
    [RelayCommand]
    private void Cancel() => WpfWindow.Close();

    [RelayCommand]
    private async Task UndoDepositAsync(object param, CancellationToken token)
    {
      // Any parameter that is not a journal row, including null, only shows a prompt.
      if (param is not ApJournalForUnPay journaltodelete)
        WpfMessageBox.Show(WpfWindow, "Please select a deposit to undo from the list.", "No deposit selected");
      else
      {

        // CheckCleared is the MAX over the journal's bank rows, so a value on any one row adds
        // this warning line.
        string reconciledWarning = journaltodelete.CheckCleared.HasValue ? "The deposit contains transactions that are reconciled." + Environment.NewLine : string.Empty;
        if (WpfMessageBox.Show(WpfWindow, $"{reconciledWarning}Are you sure you want to undo deposit {journaltodelete.JrnlNbr}?",
                               "Undo deposits", MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes)
        {

          ShowBusy("Undoing selected deposit");
          // All three statements below share this transaction id, so the abort in the catch rolls
          // back any of them that already ran.
          int transid = await WahooConnection.TransactionMaintAsync(0, TransactionActionEnum.CreateTransaction);
          try
          {
            // On ARP and CRJ bank rows flag2 holds the deposit's journal number, so clearing it
            // releases those receipts; on DEP rows the load query instead joins flag2 to a bank
            // account id.
            _ = await WahooConnection.ExecuteNonQueryAsync("update gltrans set flag2 = NULL where SOE in ('ARP', 'CRJ') and SOEType='BNK' and flag2 = " + journaltodelete.JrnlNbr,
                                                          transid, false);
            _ = await WahooConnection.ExecuteNonQueryAsync("delete from JrnlDscr where JrnlNbr=" + journaltodelete.JrnlNbr + " and SOE='DEP'", transid, false);
            _ = await WahooConnection.ExecuteNonQueryAsync("delete from gltrans where jrnlnbr=" + journaltodelete.JrnlNbr + " and SOE='DEP'", transid, false);
            // Success is shown and the window closed only after the commit; on failure the window
            // stays open.
            _ = await WahooConnection.TransactionMaintAsync(transid, TransactionActionEnum.CommitTransaction);
            _ = WpfMessageBox.Show(WpfWindow, "Deposit " + journaltodelete.JrnlNbr + " has been successfully removed.", "Undo deposits successful", MessageBoxButton.OK, MessageBoxImage.Information);
            HideBusy(false);

            WpfWindow.Close();
          }
          catch (Exception err)
          {
            _ = await WahooConnection.TransactionMaintAsync(transid, TransactionActionEnum.AbortTransaction);
            HideBusy(true);
            _logger?.LogError(err, "An error occurred when attempting to undo the selected deposit.");
            _ = WpfMessageBox.Show(WpfWindow, "An error occurred when attempting to undo the selected deposit.", "Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, 0, err);
          }
        }
      }
    }
    #endregion Methods

    #region Loaded
    public override async Task OnLoadedAsync(object passed)
    {
      try
      {

        await base.OnLoadedAsync(passed);
        // Busy is shown after the base load and hidden in finally, whether loading succeeds or
        // fails.
        ShowBusy("Please wait while the deposits are loading");

        // Set default properties for JournalsForUnpay
        WahooTableConfiguration(JournalsForUnpay);

        RefreshUserSecurityRights(Galteza.Data.Tables.MenuId.UndoDepositsSpx);

        // This query groups the bank-side rows into one row per journal, using SUM for the amount
        // and MAX for everything else, with the newest journal first. Only deposits from the
        // current fiscal year start onward are listed; if no start date is set, no date filter
        // is applied and every deposit matches.
        await JournalsForUnpay.PrepareWahooQueryAndReadResults(
@"SELECT MAX(GLTrans.JrnlNbr) as JrnlNbr, MAX(GLTrans.EffDate) as EffDate, MAX(BankAccountInfo.BankAccountDescription) as BankAccountDescription, " +
 "SUM(Amount) as Amount , MAX(CheckCleared) as CheckCleared " +
 "FROM GLTrans LEFT JOIN BankAccountInfo ON(BankAccountInfo.BankAccountInfoId = GLTrans.Flag2) " +
 "WHERE gltrans.SOE = 'DEP' AND GLTrans.SOEType = 'BNK' AND GLTrans.JrnlNbr IS NOT NULL" +
 (Galteza.Data.Common.StaticData.SysFiscalYearStartDate.HasValue
   ? " AND EffDate >= '" + Galteza.Data.Common.StaticData.SysFiscalYearStartDate.Value.Date.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "'"
   : string.Empty) +
 " GROUP BY GLTRANS.JrnlNbr ORDER BY GLTrans.JrnlNbr DESC");

        // Each listed deposit costs one extra query: its DET rows go into a fresh table configured
        // like the main one, then are copied to JournalTransactions.
        foreach (ApJournalForUnPay journal in JournalsForUnpay.Rows)
        {
          WahooTable<GLTrans> journalTransactionsTable = new();
          WahooTableConfiguration(journalTransactionsTable);

          // Amounts are negated for display, so a detail row stored as -150.00 shows as 150.00.
          await journalTransactionsTable.PrepareWahooQueryAndReadResults("SELECT (Amount *-1)as Amount,EffDate,CustomerCode,Description FROM [GLTrans] where soe = 'DEP' and SOETYpe ='DET' and JrnlNbr = " + journal.JrnlNbr);
          journal.JournalTransactions = journalTransactionsTable.Rows.ToWahooObservableCollection();
        }
      }
      catch (Exception err)
      {
        _logger?.LogError(err, "Unable to load Undo Deposits.");
        _ = WpfMessageBox.Show(WpfWindow, "Unable to load Undo Deposits.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, 0, err);
        // The load is flagged complete even on failure, before the window closes.
        IsLoadedCompleted = true;
        WpfWindow.Close();
      }

      finally
      {
        HideBusy();
      }
    }

    #endregion Loaded
  }
}
