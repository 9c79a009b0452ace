/*
 * Posts accruals to employee leave or time banks for the bank types the user ticks, writing one
 * history row per employee change under a single new journal. OnLoadedAsync configures the tables
 * and calls OnRefreshAsync, which loads the bank types and departments the screen offers.
 * CalculateBanksAsync validates the ticked banks and loads the active employee-bank rows,
 * employees, pay types and current balances. It then asks for a journal description and computes
 * each amount with a rule chosen by the bank's CalcType, capped by EnforceBankMaximum.
 * IsWithinDateRange gates the anniversary-based rules. The new rows are saved with the journal
 * description in one transaction while the journal number is locked.
 */
#region

using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using Microsoft.Extensions.Logging;

using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Extensions;
using Galteza.Data.Tables;

using WelraBex.Common;
using WelraBex.Modules.SharedView;

using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;

using WahooORM;

using SharedCode;
using System.IO;

#endregion

namespace WelraBex.Modules.Payroll;

/// <summary>
/// View model for the bank calculation screen.
/// </summary>
public partial class BankCalculationViewModel : GaltezaBaseViewModel 
{
  #region Observable properties

  /// <summary>
  /// The banks flagged SelectToCalc, captured when a calculation starts; both the validation pass
  /// and the posting loop walk this collection.
  /// </summary>
  [ObservableProperty] private ObservableCollection<BnkTypesForCalc> _selectedBanks;
  [ObservableProperty] private DateTime _effectiveDate = DateTime.Today;
  [ObservableProperty] private Departments? _selectedDepartment;
  [ObservableProperty] private BnkTypesForCalc? _selectedBank;
  /// <summary>
  /// Shown only for calculation types 2 and 4, the two rules that test the hire anniversary against
  /// the bank's low and high anniversary dates.
  /// </summary>
  [ObservableProperty] private Visibility _isUseAnniversary = Visibility.Hidden;

  #endregion

  #region WahooTable properties

  public WahooTable<JrnlDscr> JrnlDscrTable { get; set; } = new ();
  public WahooTable<PrBanks> PrBanksTable { get; set; } = new ();
  public WahooTable<PrFile> PrFileTable { get; set; } = new ();
  public WahooTable<BnkTypesForCalc> BnkTypesTable { get; set; } = new ();
  public WahooTable<PRTypes> PrTypesTable { get; set; } = new ();
  public WahooTable<BankHist> BankHistTable { get; set; } = new ();
  /// <summary>
  /// Holds one summed Amount per employee and bank across all history; this is the current balance
  /// the caps and resets work from.
  /// </summary>
  public WahooTable<BankHist> BankTotalsTable { get; set; } = new ();
  /// <summary>
  /// Filled only when a type 5 bank is selected: the PRB-sourced amounts per employee and bank
  /// since the earnings start date, so hour-based accruals already posted are not posted again.
  /// </summary>
  public WahooTable<BankHist> BankAddTotalsTable { get; set; } = new ();
  public WahooTable<Departments> DepartmentsTable { get; set; } = new ();
  public WahooTable<HoursByEmployee> HoursByEmployeeTable { get; set; } = new ();

  #endregion

  #region Private fields
  /// <summary>
  /// Null when the parameterless constructor is used, which is why every logging call goes through
  /// the null-conditional operator.
  /// </summary>
  private ILogger<BankCalculationViewModel>? _logger;
  #endregion

  #region Constructors

  public BankCalculationViewModel() { }

  public BankCalculationViewModel(ILogger<BankCalculationViewModel> logger) : this()
  {
    _logger = logger;
  }

  #endregion

  #region Observable property change handlers

  /// <summary>
  /// Handles updates to the selected bank record by toggling anniversary visibility when necessary.
  /// </summary>
  /// <param name="value">Enumerator of the Bank Types.</param>
  partial void OnSelectedBankChanged(BnkTypesForCalc? value)
  {
    // Setting the visibility here keeps the anniversary inputs in step with the chosen bank
    // without any view code; a null selection hides them.
    IsUseAnniversary = value?.CalcType is 2 or 4
                         ? Visibility.Visible
                         : Visibility.Hidden;
  }

  #endregion

  #region Commands run

  [RelayCommand]
  private async Task CalculateBanksAsync()
  {
    // Every early return below must pair this with HideBusy, or the busy overlay stays up.
    ShowBusy("Calculating Banks");

    SelectedBanks = BnkTypesTable.Rows.Where(wh => wh.SelectToCalc)
      .ToObservableCollection();

    if (SelectedBanks is null || SelectedBanks.Count is 0)
    {
      WpfMessageBox.Show(WpfWindow,
        "There are no selected banks to calculate.",
        "No Banks Selected",
        MessageBoxButton.OK,
        MessageBoxImage.Information);
      HideBusy();
      return;
    }

    bool type5Calc = false;
    foreach (BnkTypesForCalc? bank in SelectedBanks)
    {
      if (bank is null)
        continue;

      // Rejects an inverted anniversary window before anything is loaded, since IsWithinDateRange
      // could never return true for it.
      if (bank.LowAnniversaryDate is not null && bank.HighAnniversaryDate is not null &&
          (DateTime)bank.LowAnniversaryDate > (DateTime)bank.HighAnniversaryDate)
      {
        WpfMessageBox.Show(WpfWindow,
          $"The selected low anniversary date for {bank.BankCode} is higher than the selected high anniversary date.{Environment.NewLine}Please adjust the anniversary dates a try again.",
          "Invalid Anniversary Dates",
          MessageBoxButton.OK,
          MessageBoxImage.Information);
        HideBusy();
        return;
      }

      // Type 5 banks need a start date, because both the hours query and the previous-earnings
      // query use it as the fallback lower bound. The flag decides whether that extra total is
      // loaded.
      if (bank.CalcType is 5)
      {
        type5Calc = true;
        if (bank.StartEarningsDate is null)
        {
          WpfMessageBox.Show(WpfWindow,
            "The starting earnings date is missing from bank " + bank.Description + Environment.NewLine +
            "Canceling calculation.",
            "No starting information",
            MessageBoxButton.OK,
            MessageBoxImage.Error);
          HideBusy();
          return;
        }
      }
    }

    try
    {
      // Change notifications are switched off around each bulk read and back on after it. This
      // keeps bound views from reacting to every row as it arrives.
      PrBanksTable.Rows.SuppressChangeNotifications = true;
      await PrBanksTable.PrepareWahooQueryAndReadResults("select * from PrBanks WHERE Status='A'");
      PrBanksTable.Rows.SuppressChangeNotifications = false;
      PrFileTable.Rows.SuppressChangeNotifications = true;
      await PrFileTable.PrepareWahooQueryAndReadResults(
        "select * from PrFile WHERE Type<>'Z' AND ActiveStatus='A'");
      PrFileTable.Rows.SuppressChangeNotifications = false;
      PrTypesTable.Rows.SuppressChangeNotifications = true;
      await PrTypesTable.PrepareWahooQueryAndReadResults("select * from PRTypes");
      PrTypesTable.Rows.SuppressChangeNotifications = false;
      BankTotalsTable.Rows.SuppressChangeNotifications = true;
      // The balance covers every source, including earlier PRZ reset rows, so a bank's total
      // already reflects past resets.
      await BankTotalsTable.PrepareWahooQueryAndReadResults(
        "SELECT EmpNbr, BankCode, SUM(Amount) AS Amount FROM BankHist GROUP BY EmpNbr, BankCode");
      BankTotalsTable.Rows.SuppressChangeNotifications = false;

      if (type5Calc)
      {
        BankAddTotalsTable.Rows.SuppressChangeNotifications = true;
        await BankAddTotalsTable.PrepareWahooQueryAndReadResults(
          "SELECT BankHist.EmpNbr, BankHist.BankCode, SUM(BankHist.Amount) AS Amount FROM BankHist AS BankHist LEFT JOIN BnkTypes AS BnkTypes ON BankHist.BankCode = BnkTypes.BankCode Left join PrBanks as prbnk on prbnk.BankCode=BankHist.BankCode and prbnk.EmpNbr=BankHist.EmpNbr WHERE BankHist.Source='PRB' AND BankHist.EffDate >= COALESCE(prbnk.DateParam1,BnkTypes.StartEarningsDate) GROUP BY BankHist.EmpNbr, BankHist.BankCode");
        BankAddTotalsTable.Rows.SuppressChangeNotifications = false;
      }

      await BnkTypesTable.RefreshTable();
      // Only rows created by this run may be in the table when it is saved under the new journal
      // number.
      BankHistTable.Rows.Clear();

      int totalCalced = 0;
      int totalReset = 0;
      string journalDescription = string.Empty;

      const string message = "Please enter a journal description for the bank calculation.";
      const string commandTitle = "Calculate Selected Banks";
      const string label = "Journal Description";
      string descrLabel = $"Bank effective date: {EffectiveDate.ToShortDateString()}";
      TextInputDialog inputDlg =
        new(commandTitle, label, descrLabel, 120, message, "OK", "Cancel")
        {
          Owner = WpfWindow,
          IsChildWindow = true,
          ShowMainWindowButton = Visibility.Collapsed,
          WindowStartupLocation = WindowStartupLocation.CenterOwner,
          ShowMinimizeButton = false,
          SaveWindowPosition = false
        };

      // A cancelled or closed dialog stops the run before any rows are created, leaving the window
      // open.
      if (!inputDlg.ShowDialog().GetValueOrDefault(false))
      {
        HideBusy();
        return;
      }

      journalDescription = inputDlg.TextBoxValue;

      foreach (BnkTypesForCalc bnktype in SelectedBanks)
      {
        if (bnktype.CalcType is 5)
        {
          string paytypes = string.Empty;

          // The included pay types are stored as an XML-serialized List<int> of PRTypes ids. Each
          // id is mapped to its PRCode and added as a quoted item behind a leading comma. For
          // example, ids 3 and 7 with codes REG and OT build ",'REG','OT'". Ids with no matching
          // PRTypes row are skipped.
          if (!string.IsNullOrEmpty(bnktype.IncludedPaytypesIds))
          {
            XmlSerializer xmlSerializer = new (typeof(List<int>));

            using TextReader textReader =
              new StringReader(bnktype.IncludedPaytypesIds);
            using XmlReader xmlReader = XmlReader.Create(textReader);
            List<int>? prIds = xmlSerializer.Deserialize(xmlReader) as List<int>;
            if (prIds is null)
            {
              prIds = new List<int>();
            }

            foreach (int prtypeid in prIds)
            {
              PRTypes? pRTypes =
                PrTypesTable.Rows.FirstOrDefault(fd => fd.PRTypesId == prtypeid);
              if (pRTypes is not null)
              {
                paytypes += ",'" + pRTypes.PRCode?.Replace("'", "''") + "'";
              }
            }
          }

          string payTypeFilter = string.Empty;
          if (!string.IsNullOrEmpty(paytypes))
          {
            // Drops the leading comma, so the example becomes 'REG','OT' inside the IN list. When
            // no codes are found the filter stays empty and hours of every type count.
            paytypes = paytypes.Substring(1);
            payTypeFilter = $"and hrstype in ({paytypes})";
          }

          if (bnktype.StartEarningsDate is null) return;

          HoursByEmployeeTable.Rows.SuppressChangeNotifications = true;
          // The hours query is re-run for each type 5 bank and replaces the previous bank's
          // results. It sums quantities from the bank's start date, or the employee's DateParam1,
          // through the effective date, with both dates in yyyyMMdd form. Single quotes in the
          // bank code are doubled to stay inside the SQL literal.
          await HoursByEmployeeTable.PrepareWahooQueryAndReadResults(@$"select glt.EmpNbr, sum(qty) as TotalHours from gltrans as glt left join prbanks as prb on glt.empnbr = prb.EmpNbr where soe='pr' and soetype='pr' and effdate between COALESCE(prb.DateParam1,'{((DateTime)bnktype.StartEarningsDate).ToString("yyyyMMdd", CultureInfo.InvariantCulture)}') and '{EffectiveDate.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' and prb.BankCode = '{bnktype.BankCode?.Replace("'", "''")}' {payTypeFilter} group by glt.empnbr");
          HoursByEmployeeTable.Rows.SuppressChangeNotifications = false;
        }

        // Every active employee-bank row is scanned for each selected bank, and only rows with the
        // same bank code, ignoring case, are processed.
        foreach (PrBanks prbankrecord in PrBanksTable.Rows)
        {
          if (!string.Equals(prbankrecord.BankCode, bnktype.BankCode,
                StringComparison.OrdinalIgnoreCase))
            {
            continue;
          }

          PrFile? prfile =
            PrFileTable.Rows.FirstOrDefault(w =>
              string.Equals(w.EmpNbr, prbankrecord.EmpNbr,
                StringComparison.OrdinalIgnoreCase));

          if (prfile is null)
            continue;

          // When a department is chosen, employees whose DeptNbr differs are skipped.
          if (SelectedDepartment is not null && SelectedDepartment.DepartmentsId != -1)
          {
            if (prfile.DeptNbr != SelectedDepartment.DeptNbr)
              continue;
          }

          decimal? currentBankTotal = BankTotalsTable.Rows.FirstOrDefault(fd =>
            fd.EmpNbr == prfile.EmpNbr &&
            fd.BankCode.Equals(bnktype.BankCode, StringComparison.OrdinalIgnoreCase))?.Amount;

          decimal bankTotalAsDecimal = currentBankTotal.GetValueOrDefault();
          decimal amtToAdd = 0;

          // Employee-level parameters left null fall back to the bank type's values. Afterwards
          // Param1 acts as the accrual amount, Param2 as the maximum balance and Param3 as the
          // carryover limit for the reset rules. The merged values are written onto the row and so
          // are copied into each history record.
          prbankrecord.Param1 = prbankrecord.Param1 ?? bnktype.Param1;
          prbankrecord.Param2 = prbankrecord.Param2 ?? bnktype.Param2;
          prbankrecord.Param3 = prbankrecord.Param3 ?? bnktype.Param3;
          prbankrecord.Param4 = prbankrecord.Param4 ?? bnktype.Param4;
          prbankrecord.Param5 = prbankrecord.Param5 ?? bnktype.Param5;

          // A bank with no calculation type posts nothing; a type outside 1 to 5 falls through the
          // switch the same way.
          if (bnktype.CalcType is null)
            continue;

          switch (bnktype.CalcType)
          {
            // Type 1 adds Param1 each run, capped by Param2. For example, a balance of 70 with
            // Param1 of 20 and Param2 of 80 adds 10.
            case 1:
              amtToAdd = EnforceBankMaximum(bankTotalAsDecimal,
                prbankrecord.Param1,
                prbankrecord.Param2);

              // When negative balances are not allowed, a negative amount may at most empty the
              // bank. With a balance of 30 and a result of -50 it becomes -30. With a balance of
              // zero or less it becomes 0.
              if (amtToAdd < 0 && !bnktype.AllowNegativeBalance)
              {
                if (bankTotalAsDecimal > 0)
                {
                  if ((bankTotalAsDecimal + amtToAdd) < 0)
                  {
                    amtToAdd = bankTotalAsDecimal * -1;
                  }
                }
                else
                {
                  amtToAdd = 0;
                }
              }

              // In this switch, continue moves on to the next employee row without posting, so
              // zero amounts never produce history records.
              if (amtToAdd == 0)
                continue;

              AddNewBankHistory(prbankrecord, bnktype, amtToAdd);
              totalCalced += 1;
              break;

            // Type 2 adds Param1 plus AdditionalAmount when the hire anniversary falls inside the
            // bank's window. Outside the window it adds only AdditionalAmount, and only if that is
            // non-zero. For example, Param1 of 40 and an additional 8 add 48 in the window and 8
            // outside it.
            case 2:
              decimal addamt = bnktype.AdditionalAmount ?? 0;
              if (IsWithinDateRange(prfile, bnktype))
              {
                amtToAdd = EnforceBankMaximum(bankTotalAsDecimal, prbankrecord.Param1 + addamt,
                  prbankrecord.Param2);

                if (amtToAdd < 0 && !bnktype.AllowNegativeBalance)
                {
                  if (bankTotalAsDecimal > 0)
                  {
                    if ((bankTotalAsDecimal + amtToAdd) < 0)
                    {
                      amtToAdd = bankTotalAsDecimal * -1;
                    }
                  }
                  else
                  {
                    amtToAdd = 0;
                  }
                }

                if (amtToAdd == 0)
                  continue;

                AddNewBankHistory(prbankrecord, bnktype, amtToAdd);
                totalCalced += 1;
              }
              else if (addamt != 0)
              {
                amtToAdd = EnforceBankMaximum(bankTotalAsDecimal, addamt, prbankrecord.Param2);
                if (amtToAdd < 0 && !bnktype.AllowNegativeBalance)
                {
                  if (bankTotalAsDecimal > 0)
                  {
                    if ((bankTotalAsDecimal + amtToAdd) < 0)
                    {
                      amtToAdd = bankTotalAsDecimal * -1;
                    }
                  }
                  else
                  {
                    amtToAdd = 0;
                  }
                }

                if (amtToAdd == 0)
                  continue;

                AddNewBankHistory(prbankrecord, bnktype, amtToAdd);
                totalCalced += 1;
              }

              break;

            // Type 3 first cuts a balance above Param3 back to Param3 with a PRZ row. For example,
            // a balance of 50 with Param3 of 40 posts -10. The balance is lowered before the
            // accrual is capped, so the cap sees the reset total.
            case 3:
              if (bankTotalAsDecimal > prbankrecord.Param3.GetValueOrDefault(0))
              {
                amtToAdd = (bankTotalAsDecimal - prbankrecord.Param3.GetValueOrDefault(0)) *
                           -1;
                if (amtToAdd < 0)
                {
                  AddNewBankHistory(prbankrecord, bnktype, amtToAdd, true);
                  bankTotalAsDecimal += amtToAdd;
                  // Resets are counted apart from accruals; one employee can add to both counts in
                  // the same run.
                  totalReset += 1;
                }
              }

              amtToAdd = prbankrecord.Param1.GetValueOrDefault(0);
              amtToAdd = EnforceBankMaximum(bankTotalAsDecimal, amtToAdd,
                prbankrecord.Param2);
              if (amtToAdd < 0 && !bnktype.AllowNegativeBalance)
              {
                if (bankTotalAsDecimal > 0)
                {
                  if ((bankTotalAsDecimal + amtToAdd) < 0)
                  {
                    amtToAdd = bankTotalAsDecimal * -1;
                  }
                }
                else
                {
                  amtToAdd = 0;
                }
              }

              if (amtToAdd == 0)
                continue;

              AddNewBankHistory(prbankrecord, bnktype, amtToAdd);
              totalCalced += 1;
              break;

            // Type 4 combines the others: inside the anniversary window it resets to Param3 as in
            // type 3 and then adds Param1 plus AdditionalAmount. Outside the window there is no
            // reset, and only a non-zero AdditionalAmount is added.
            case 4:
              decimal dollaramt = bnktype.AdditionalAmount.GetValueOrDefault();
              if (IsWithinDateRange(prfile, bnktype))
              {
                if (bankTotalAsDecimal > prbankrecord.Param3.GetValueOrDefault(0))
                {
                  amtToAdd = (bankTotalAsDecimal - prbankrecord.Param3.GetValueOrDefault(0)) *
                             -1;
                  if (amtToAdd < 0)
                  {
                    AddNewBankHistory(prbankrecord, bnktype, amtToAdd, true);
                    totalReset += 1;
                    bankTotalAsDecimal += amtToAdd;
                  }
                }

                amtToAdd = prbankrecord.Param1.GetValueOrDefault(0) + dollaramt;

                amtToAdd = EnforceBankMaximum(bankTotalAsDecimal, amtToAdd, prbankrecord.Param2);
                if (amtToAdd < 0 && !bnktype.AllowNegativeBalance)
                {
                  if (bankTotalAsDecimal > 0)
                  {
                    if ((bankTotalAsDecimal + amtToAdd) < 0)
                    {
                      amtToAdd = bankTotalAsDecimal * -1;
                    }
                  }
                  else
                  {
                    amtToAdd = 0;
                  }
                }

                if (amtToAdd == 0)
                  continue;

                AddNewBankHistory(prbankrecord, bnktype, amtToAdd);
                totalCalced += 1;
              }
              else if (dollaramt != 0)
              {
                amtToAdd = EnforceBankMaximum(bankTotalAsDecimal, dollaramt,
                  prbankrecord.Param2);
                if (amtToAdd < 0 && !bnktype.AllowNegativeBalance)
                {
                  if (bankTotalAsDecimal > 0)
                  {
                    if ((bankTotalAsDecimal + amtToAdd) < 0)
                    {
                      amtToAdd = bankTotalAsDecimal * -1;
                    }
                  }
                  else
                  {
                    amtToAdd = 0;
                  }
                }

                if (amtToAdd == 0)
                  continue;

                AddNewBankHistory(prbankrecord, bnktype, amtToAdd);
                totalCalced += 1;
              }

              break;
            // Type 5 grants Param1 for each whole block of Param2 hours worked since the start
            // date. Earnings already posted in that period are then subtracted. For example, 170
            // hours with Param2 of 40 gives 4 blocks; with Param1 of 2 that earns 8, and if 6 was
            // already posted, 2 is added. There is no cap or negative check here, so the
            // difference can also be negative.
            case 5:
              amtToAdd = 0;
              HoursByEmployee? empHours =
                HoursByEmployeeTable.Rows.FirstOrDefault(fd =>
                  string.Equals(fd.EmpNbr, prfile.EmpNbr, StringComparison.OrdinalIgnoreCase));
              if (empHours is not null)
              {
                decimal divHours = prbankrecord.Param2.GetValueOrDefault();
                // A zero hour block would divide by zero, so such employees get nothing.
                if (divHours != 0)
                {
                  decimal truncHours = decimal.Truncate(empHours.TotalHours.GetValueOrDefault() / divHours);
                  decimal totalToAdd = truncHours * prbankrecord.Param1.GetValueOrDefault();
                  amtToAdd = totalToAdd;
                  BankHist? prevAddEarned =
                    BankAddTotalsTable.Rows.FirstOrDefault(fd =>
                      string.Equals(fd.EmpNbr, prfile.EmpNbr, StringComparison.OrdinalIgnoreCase) && 
                      string.Equals(fd.BankCode, bnktype.BankCode, StringComparison.OrdinalIgnoreCase));

                  if (prevAddEarned is not null)
                  {
                    amtToAdd = totalToAdd - prevAddEarned.Amount.GetValueOrDefault();
                  }
                }
              }

              if (amtToAdd != 0)
              {
                AddNewBankHistory(prbankrecord, bnktype, amtToAdd);
                totalCalced += 1;
              }
              break;
          }
        }
      }

      // History rows exist only if some bank produced a non-zero amount; otherwise the user is
      // told nothing was calculated.
      if (BankHistTable.Rows.Count > 0)
      {
        int jrnline = 1;
        DateTime effdate = EffectiveDate.Date;

        // The payroll year start for the effective date's year is stamped on each row. It stays
        // null if the table has no row for that year.
        DateTime? prYearStartDate = await WahooConnection.ExecuteScalerAsync<DateTime?>(
          $"SELECT PRStartDate FROM PRYearStartDates WHERE PRYear={EffectiveDate.Year}");

        // The next PRB journal number is taken first and then locked. If another session holds it,
        // the run stops before anything is written and the calculated rows are not saved.
        int bankJournalNumber =
          await CogMsdbHelpers.GetNextJrnlNbrUpdateLocked(WahooConnection, "PRB");
        JournalLock journalstatus = new(WahooConnection, WpfWindow, MenuId.BankCalculations);

        bool result = (await journalstatus.LockAsync("PRB", bankJournalNumber)).success;
        if (!result)
        {
          WpfMessageBox.Show(WpfWindow,
            $"Journal {bankJournalNumber} is currently in use{Environment.NewLine}Unable to create journal. Canceling calculation.",
            "Journal in Use", MessageBoxButton.OK, MessageBoxImage.Error);
          HideBusy();
          return;
        }

        // Journal lines are numbered from 1 in the order the rows were created. All rows share the
        // effective date, with the time part removed.
        foreach (BankHist bankHist in BankHistTable.Rows)
        {
          bankHist.JrnlNbr = bankJournalNumber;
          bankHist.JrnlLine = jrnline;
          jrnline += 1;
          bankHist.EffDate = effdate;
          bankHist.PRYearStartDate = prYearStartDate;
        }

        int transid = 0;
        int savestatus = 0;
        Exception? err = null;

        try
        {
          // The history rows and the single journal description row are written in one
          // transaction, so either both are committed or a failure rolls both back.
          transid = await WahooConnection.TransactionMaintAsync(0, TransactionActionEnum.Begin);
          await BankHistTable.UpdateAsync(transid);

          JrnlDscr jrnldscr = JrnlDscrTable.NewRow();
          jrnldscr.JrnlDescription = journalDescription;
          jrnldscr.JrnlNbr = bankJournalNumber;
          jrnldscr.SOE = "PRB";
          await JrnlDscrTable.UpdateAsync(transid);

          await WahooConnection.TransactionMaintAsync(transid, TransactionActionEnum.Commit);

          await journalstatus.UnlockAsync();
          CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show("Calculate Banks " +
            "Successful " + Environment.NewLine + "------------------------------- " +
            Environment.NewLine + "Journal Nbr:      " + bankJournalNumber + " " +
            Environment.NewLine + "Banks Calculated: " + totalCalced + " " +
            Environment.NewLine +
            "Banks Reset:    " + totalReset + " " +
            Environment.NewLine +
            "Effective Date:   " + EffectiveDate.Date.ToShortDateString() + " " +
            Environment.NewLine +
            "Entered Date:        " + DateTime.Today.Date.ToShortDateString() + " " +
            Environment.NewLine +
            "Posted By:        " + StaticData.GaltezaUserName + " " + Environment.NewLine,
          " Successful Calculation", MessageBoxButton.OK, MessageBoxImage.Information);
        }
        catch (Exception ex)
        {
          // The failure is recorded and handled after the try block, so the rollback runs with the
          // same transaction id that Begin returned.
          savestatus = 1;
          err = ex;
        }

        if (savestatus is 1 && err is not null)
        {
          await WahooConnection.TransactionMaintAsync(transid,
            TransactionActionEnum.Rollback);
          // Clearing both tables discards the unsaved rows, so a retry starts from empty tables.
          JrnlDscrTable.Rows.Clear();
          BankHistTable.Rows.Clear();
          HideBusy(true);
          _logger?.LogError(err, "There was an issue with writing to the database.");
          WpfMessageBox.Show(WpfWindow,
            "There was an issue saving the results of the bank calculation. Please try again.",
            "Calculation Save Error", MessageBoxButton.OK, MessageBoxImage.Error,
            MessageBoxResult.OK, MessageBoxOptions.None, 0, err);
          return;
        }
      }
      else
      {
        WpfMessageBox.Show("There were no banks to calculate with the given parameters.",
          " No Calculation", MessageBoxButton.OK, MessageBoxImage.Information);
      }
    }
    catch (Exception ex)
    {
      // Errors while loading or calculating are logged and shown. Execution then falls through to
      // close the window, as a completed calculation does.
      HideBusy(true);
      _logger?.LogError(ex, "There was an issue with calculating the selected bank.");
      WpfMessageBox.Show(WpfWindow,
        "There was an issue with calculating the selected bank. Please try again.",
        "Calculation Error", MessageBoxButton.OK, MessageBoxImage.Error,
        MessageBoxResult.OK, MessageBoxOptions.None, 0, ex);
    }

    // Reached after a successful save, after the "no banks" message, or after a handled error.
    // Validation failures, cancelling, a locked journal and a save error return earlier and leave
    // the window open.
    HideBusy();
    WpfWindow.Close();
  }

  /// <summary>
  /// Creates a new history record based on the selected bank calc row.
  /// </summary>
  /// <param name="prb">The selected Enumeration.</param>
  /// <param name="bankType">The Bank Types record to use for the new row.</param>
  /// <param name="amount">The value for the accrual for the history record.</param>
  /// <param name="zero">True if the row is being created to reset a bank when hours exceed the cap.</param>
  /// <returns>The new Bank History record.</returns>
  private BankHist AddNewBankHistory(PrBanks prb, BnkTypesForCalc bankType, decimal? amount, bool zero = false)
  {
    // The row is created through BankHistTable.NewRow. These are the rows CalculateBanksAsync
    // counts, numbers and saves as the journal.
    BankHist newBankHist = BankHistTable.NewRow();
    newBankHist.Amount = amount;
    newBankHist.EmpNbr = prb.EmpNbr;
    newBankHist.BankCode = bankType.BankCode;             
    // Reset rows, where zero is true, are tagged PRZ and accruals PRB. The previous-earnings query
    // sums PRB rows only, so resets do not reduce type 5 earnings.
    newBankHist.Source = zero ? "PRZ" : "PRB";
    // The bank's anniversary window, additional amount and the employee's merged parameters are
    // copied in, so each history row keeps the inputs that produced its amount.
    newBankHist.LowCalcForDate = bankType.LowAnniversaryDate;
    newBankHist.HighCalcForDate = bankType.HighAnniversaryDate;
    newBankHist.AdditionalAmount = bankType.AdditionalAmount;
    newBankHist.Param1 = prb.Param1;
    newBankHist.Param2 = prb.Param2;
    newBankHist.Param3 = prb.Param3;
    newBankHist.Param4 = prb.Param4;
    newBankHist.Param5 = prb.Param5;
    newBankHist.SParam1 = prb.SParam1;
    newBankHist.SParam2 = prb.SParam2;
    newBankHist.SParam3 = prb.SParam3;
    newBankHist.CalcType = bankType.CalcType;
    newBankHist.PostDate = DateTime.Today;
    newBankHist.PostBy = Galteza.Data.Common.StaticData.GaltezaUserName;

    return newBankHist;
  }

  /// <summary>
  /// Enforces the maximum bank total per employee.
  /// </summary>
  /// <param name="pbankTotal">The bank total for the employee.</param>
  /// <param name="pamountToAdd">The amount to add for the bank.</param>
  /// <param name="pbankMax">The maximum hours one can accrue for a bank.</param>
  /// <returns>The hour amount for the bank.</returns>
  private decimal EnforceBankMaximum(decimal? pbankTotal, decimal? pamountToAdd, decimal? pbankMax)
  {
    // With no maximum the amount passes through unchanged. Over the cap, it becomes the gap up to
    // the cap. For example, a balance of 70, an amount of 20 and a maximum of 80 give 10. A
    // balance of 90 with a maximum of 80 gives -10, which lowers the bank to the cap. Null inputs
    // count as zero.
    if (pbankMax is not null &&
        pbankTotal.GetValueOrDefault() + pamountToAdd.GetValueOrDefault() >
          pbankMax.GetValueOrDefault())
    {
      pamountToAdd = pbankMax.GetValueOrDefault() - pbankTotal.GetValueOrDefault();
    }

    return pamountToAdd.GetValueOrDefault();
  }

  /// <summary>
  /// Checks to see if the current employee is within the correct date range for accrual.
  /// </summary>
  /// <param name="emp">The Employee to check.</param>
  /// <param name="bnk">The bank to check.</param>
  /// <returns>True if the employee is within the correct ranges.</returns>
  private bool IsWithinDateRange(PrFile? emp, BnkTypesForCalc bnk)
  {
    // An employee without a hire date is never inside the window, so types 2 and 4 fall back to
    // the additional amount only.
    if (emp is null) 
      return false;

    if (emp.DateOfHire is null)
      return false;

    // Each bound takes its year from the bank date, or from today when the bank date is null. A
    // null low date becomes 1 January of the current year, because the month and day come from
    // DateTime.MinValue. A null high date becomes 31 December, because they come from
    // DateTime.MaxValue.
    DateTime loweranniversary = new (bnk.LowAnniversaryDate.GetValueOrDefault(DateTime.Today).Year,
      bnk.LowAnniversaryDate.GetValueOrDefault(DateTime.MinValue).Month,
      bnk.LowAnniversaryDate.GetValueOrDefault(DateTime.MinValue).Day);
    DateTime higheranniversary = new (bnk.HighAnniversaryDate.GetValueOrDefault(DateTime.Today).Year,
      bnk.HighAnniversaryDate.GetValueOrDefault(DateTime.MaxValue).Month,
      bnk.HighAnniversaryDate.GetValueOrDefault(DateTime.MaxValue).Day);

    // 29 February moves to the 28th so the bounds compare the same way in every year.
    if (loweranniversary.Month == 2 && loweranniversary.Day == 29)
    {
      loweranniversary = loweranniversary.AddDays(-1);
    }

    if (higheranniversary.Month == 2 && higheranniversary.Day == 29)
    {
      higheranniversary = higheranniversary.AddDays(-1);
    }

    // A hire date of 29 February is changed to the 28th on the employee row itself. This lets the
    // anniversaries below be built in years that are not leap years, where February 29 would
    // throw.
    if (emp.DateOfHire.Value.Month == 2)
    {
      if (emp.DateOfHire.Value.Day == 29)
      {
        emp.DateOfHire = emp.DateOfHire.Value.AddDays(-1);
      }
    }

    // The hire anniversary is tried in both the low and the high year, so a window that crosses a
    // year end still matches. For example, with a window from 1 November 2023 to 31 January 2024,
    // a 15 January hire date fails in 2023 but matches in 2024.
    DateTime anniversaryInLowYear = new (bnk.LowAnniversaryDate.GetValueOrDefault(DateTime.Today).Year, emp.DateOfHire.Value.Month, emp.DateOfHire.Value.Day);
    DateTime anniversaryInHighYear = new (bnk.HighAnniversaryDate.GetValueOrDefault(DateTime.Today).Year, emp.DateOfHire.Value.Month, emp.DateOfHire.Value.Day);

    if (anniversaryInLowYear >= loweranniversary && anniversaryInLowYear <= higheranniversary)
    {
      return true;
    }

    return anniversaryInHighYear >= loweranniversary && anniversaryInHighYear <= higheranniversary;
  }

  /// <summary>
  /// Runs the Refresh command.
  /// </summary>
  public async Task OnRefreshAsync()
  {
    try
    {
      ShowBusy(" Loading Bank Types");

      // Clearing the selections also hides the anniversary inputs, through the bank change
      // handler.
      SelectedDepartment = null;
      SelectedBank = null;

      // These two queries are prepared without reading results. CalculateBanksAsync only adds new
      // rows to these tables, and it adds them through NewRow.
      await JrnlDscrTable.PrepareWahooQueryOnly("select * from JrnlDscr where JrnlDscrId=-1");
      await BankHistTable.PrepareWahooQueryOnly("select * from BankHist where BankHistId=-1");
      BnkTypesTable.Rows.SuppressChangeNotifications = true;
      // Bank types without a calculation type are excluded, so every bank offered has a rule in
      // the calculation switch.
      await BnkTypesTable.PrepareWahooQueryAndReadResults("select * from BnkTypes WHERE CalcType IS NOT NULL");
      BnkTypesTable.Rows.SuppressChangeNotifications = false;
      DepartmentsTable.Rows.SuppressChangeNotifications = true;
      await DepartmentsTable.PrepareWahooQueryAndReadResults("SELECT * FROM Departments");

      // A row with DeptNbr -1 is placed ahead of the loaded departments. It is added only when at
      // least one department was read.
      Departments allEmployees = new ()
      {
        WahooModified = WahooRecordStatus.Unchanged,
        DeptNbr = -1
      };
      if (DepartmentsTable.Rows.Count > 0)
      {
        DepartmentsTable.Rows.Insert(0, allEmployees);
      }

      DepartmentsTable.Rows.SuppressChangeNotifications = false;
    }
    catch (Exception ex)
    {
      _logger?.LogError(ex, "There was an issue with loading the bank journals.");
      WpfMessageBox.Show(WpfWindow,
        "There was an issue with loading the bank journals. Please try again.", "Load Error",
        MessageBoxButton.OK, MessageBoxImage.Error,
        MessageBoxResult.OK, MessageBoxOptions.None, 0, ex);
    }
    finally
    {
      // Runs on success and on failure, so the overlay set at the start is always removed.
      HideBusy();
    }
  }

  #endregion

  #region Base class overrides
  public override async Task OnLoadedAsync(object? passed)
  {
    try
    {
      await base.OnLoadedAsync(passed);

      // Load user security
      RefreshUserSecurityRights(MenuId.BankCalculations);

      // Each table is configured before OnRefreshAsync queries it. The calculation later reuses
      // the same table objects.
      WahooTableConfiguration(JrnlDscrTable);
      WahooTableConfiguration(PrBanksTable);
      WahooTableConfiguration(PrFileTable);
      WahooTableConfiguration(BnkTypesTable);
      WahooTableConfiguration(PrTypesTable);
      WahooTableConfiguration(BankHistTable);
      WahooTableConfiguration(BankTotalsTable);
      WahooTableConfiguration(DepartmentsTable);
      WahooTableConfiguration(BankAddTotalsTable);
      WahooTableConfiguration(HoursByEmployeeTable);

      await OnRefreshAsync();
    }
    catch (Exception ex)
    {
      // A failure here is logged and reported, leaving the window open with whatever data loaded.
      HideBusy(true);
      _logger?.LogError(ex, "Unable to load Bank Calculation.");
      WpfMessageBox.Show(WpfWindow, "Unable to load Bank Calculation.", "Load Error",
        MessageBoxButton.OK, MessageBoxImage.Error,
        MessageBoxResult.OK, MessageBoxOptions.None, 0, ex);
    }
  }

  #endregion
}
