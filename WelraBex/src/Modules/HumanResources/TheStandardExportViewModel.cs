/*
 * Builds Excel exports for one selected payroll in two optional layouts, a money purchase file and
 * a 457G file, and keeps the screen's inputs between sessions. OnLoadedAsync fills the payroll
 * list and restores the inputs from one NamedPair section. ExportDataAsync then reads the matching
 * employees and that payroll's paid transactions, builds one record per employee for each chosen
 * layout, writes the files and stores the inputs back through SaveSetting. SaveSetting edits the
 * same NamedPair table the load filled, so saved keys are updated in place only once OnLoadedAsync
 * has run.
 */
using System.Globalization;
using System.Text;
using System.IO;
using System.Windows;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Controllers;
using Galteza.Data.Converters;
using Galteza.Data.Tables;
using WelraBex.Common;
using WahooORM;
using StaticData = Galteza.Data.Common.StaticData;

namespace WelraBex.Modules.HumanResources;

public partial class TheStandardExportViewModel : GaltezaBaseViewModel
{
    // Named pair section for persisting export settings
    private const string NpSectionName = "SRSPREXPORT";

    /// <summary>
    /// Null when the parameterless constructor is used; every use goes through ?. so logging is
    /// then skipped.
    /// </summary>
    private readonly ILogger<TheStandardExportViewModel>? _logger;
    /// <summary>
    /// Starting folder for the save dialog, restored from the SrsPrExportDirectory setting and
    /// replaced by the folder of each completed export.
    /// </summary>
    private string _exportDirectory = string.Empty;

    private readonly WahooTable<PrFile> _employeeTable = new();
    public WahooTable<PayrollInfo> PayrollInfoTable { get; } = new();
    /// <summary>
    /// Not readonly because OnLoadedAsync replaces it with the rows loaded for NpSectionName.
    /// </summary>
    private WahooTable<NamedPair> _namedPairTable = new();
    /// <summary>
    /// Both record lists are cleared at the start of each export, so a second run does not carry
    /// over the first run's records.
    /// </summary>
    private readonly List<MoneyPurchaseLayout> _moneyPurchaseDataList = [];
    private readonly List<Pr457GLayout> _pr457GDataList = [];

    // Bool Properties
    [ObservableProperty]
    private bool _isExportMoneyPurchase = true;

    /// <summary>
    /// When this is null, the export shows a warning and stops before any query.
    /// </summary>
    [ObservableProperty]
    private PayrollInfo? _selectedPayrollInfo;

    [ObservableProperty]
    private bool _isExportPr457G;

    // Other properties
    [ObservableProperty]
    private string? _dedCodesToUse;

    /// <summary>
    /// Comma list of employee types; emp.Type must equal an entry exactly, spaces included, for
    /// that employee's amounts to be zeroed.
    /// </summary>
    [ObservableProperty]
    private string? _empTypesToExclude;

    /// <summary>
    /// An employee counts as eligible (ExcludedEmployees 0) only when the days since hire are
    /// strictly greater than this value.
    /// </summary>
    [ObservableProperty]
    private double _nbrDaysWorkedBeforeElig;

    /// <summary>
    /// Serves both as the hours cap and as the threshold for money purchase contributions; while it
    /// is null, every comparison against it is false.
    /// </summary>
    [ObservableProperty]
    private decimal? _maxHoursToReport;

    [ObservableProperty]
    private bool _reportActualHoursWorked;

    /// <summary>
    /// Copied onto each 457G record and multiplied by 100 when deduction codes are given, so 0.05
    /// is reported as 5.
    /// </summary>
    [ObservableProperty]
    private decimal _defContribPreTaxRate = 0;

    [ObservableProperty]
    private decimal _moneyPurContribRate = 0;

    /// <summary>
    /// Chains to the parameterless constructor, then keeps the logger.
    /// </summary>
    public TheStandardExportViewModel(ILogger<TheStandardExportViewModel>? logger)
        : this()
    {
        _logger = logger;
    }

    public TheStandardExportViewModel()
    {
    }

    /// <summary>
    /// The toolkit generates ExportDataCommand from this method for the view to bind to.
    /// </summary>
    [RelayCommand]
    private async Task ExportDataAsync()
    {
        // Every exit path below, the two early returns, the normal end and the catch, calls
        // HideBusy to clear this.
        ShowBusy("Please wait until the export is finished");

        try
        {
            _moneyPurchaseDataList.Clear();
            _pr457GDataList.Clear();

            WahooTableConfiguration(_employeeTable);

            if (SelectedPayrollInfo == null)
            {
                WpfMessageBox.Show(
                    WpfWindow,
                    "Please choose a payroll before exporting.",
                    "No payroll selected",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);

                HideBusy();
                return;
            }

            var prId = SelectedPayrollInfo.PayrollID;

            // Empty codes only prompt for confirmation; if the user continues, no 457G deduction
            // lookup is made.
            if (string.IsNullOrEmpty(DedCodesToUse))
            {
                if (WpfMessageBox.Show(WpfWindow, "No deduction codes were entered, are you sure you want to continue with the export?", "No Deduction Codes Entered", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                {
                    HideBusy();
                    return;
                }
            }

            // ClientGuid gives this dialog its own remembered folder, separate from other save
            // dialogs.
            var sfd = new SaveFileDialog
            {
                Filter = "Excel file (*.xls)|*.xls", InitialDirectory = _exportDirectory, ClientGuid = FileDialogGuids.TheStandard
            };

            // Cancelling the dialog skips the export and the settings save, but the busy indicator
            // is still cleared below.
            if (sfd.ShowDialog() is true)
            {
                // Both bounds come from the same date, so the retired and terminated ranges in the
                // query cover one day; without HighEarningsEffDate, that day is today.
                var startDate = (SelectedPayrollInfo.HighEarningsEffDate ?? DateTime.Now).Date;
                var endDate = (SelectedPayrollInfo.HighEarningsEffDate ?? DateTime.Now).Date;

                // Selects employees paid in this payroll who are active, non-seasonal and not type
                // Z, plus anyone retired or terminated within the date range; distinct removes the
                // duplicates the join makes for each transaction.
                await _employeeTable.PrepareWahooQueryAndReadResults(
                    $"select distinct prf.* from prfile as prf inner join gltrans as glt on prf.EmpNbr=glt.EmpNbr where (glt.Flag4 ={prId} and glt.SOE='PR' and glt.SOEType='PR' and prf.Type <> 'Z' and ActiveStatus='A' and SeasonalFlag=0) or (retireddate >='{startDate.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' and RetiredDate <= '{endDate.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}') or (TerminationDate >='{startDate.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' and TerminationDate <= '{endDate.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}')"
                );

                var prTransactions = new WahooTable<GLTrans>(WahooConnection) { UserId = StaticData.GaltezaUserId };
                // The payroll's paid transactions are read once and then filtered per employee in
                // memory.
                await prTransactions.PrepareWahooQueryAndReadResults($"SELECT * FROM [GLTransPaidPRs] where prid={prId}");

                var nowdate = DateTime.Now;
                // For "401K,ROTH" this yields '401K','ROTH' for the SQL in clause; emptypesstring
                // for a null text is a single empty entry.
                var dedcodestring = ToSqlInList(DedCodesToUse!);
                var emptypesstring = SplitCommaList(EmpTypesToExclude!).ToList();
                foreach (var emp in _employeeTable.Rows)
                {
                    // A hire date 100 days ago gives about 100 days; a null hire date gives about
                    // zero, so that employee is excluded unless the threshold is negative.
                    var timespan = nowdate.Subtract(emp.DateOfHire ?? DateTime.Now);
                    var days = timespan.TotalDays;

                    var empTransactions = prTransactions.Rows.Where(prt => prt.EmpNbr == emp.EmpNbr).ToList();
                    // amt is that employee's total pay and hrs the total quantity over the
                    // payroll's transactions; both are zero when the employee has none.
                    var amt = empTransactions.Sum(trans => trans.Amount);
                    var hrs = empTransactions.Sum(trans => trans.Qty);

                    if (IsExportMoneyPurchase)
                    {
                        // Dashes are stripped from the ZIP and SSN, the SSN digits become an
                        // integer, and a date of 1/1/0001 counts as no date.
                        var moneyPurchRec = new MoneyPurchaseLayout(emp.FirstName!, emp.LastName!, emp.MI!)
                        {
                            StreetAddress1 = emp.Address1,
                            StreetAddress2 = emp.Address2,
                            ZipCode = emp.ZipCode?.Replace("-", ""),
                            City = emp.City,
                            State = emp.State,
                            SocialSecurityNumber = !string.IsNullOrEmpty(emp.SSN) ? Convert.ToInt32(emp.SSN.Replace("-", "")) : 0,
                            DivisionCode = emp.MiscField1,
                            DateOfBirth = emp.DateOfBirth,
                            DateOfHire = emp.DateOfHire,
                            DateOfTermination = emp.TerminationDate == new DateTime(1, 1, 1) ? null : emp.TerminationDate,
                            EmpNbr = emp.EmpNbr,
                            ExcludedEmployees = days > NbrDaysWorkedBeforeElig ? 0 : 1,
                            TotalComp = emp.Type != null && emptypesstring.Contains(emp.Type) ? 0 : amt
                        };

                        // Falls back to the retirement date when there is no termination date.
                        if (moneyPurchRec.DateOfTermination is null)
                        {
                            moneyPurchRec.DateOfTermination = emp.RetiredDate == new DateTime(1, 1, 1) ? null : emp.RetiredDate;
                        }

                        // With the cap 1000 and not reporting actual hours, 1200 hours are
                        // reported as 1000 and 800 stay at 800, or 0 for an excluded type.
                        if (ReportActualHoursWorked)
                        {
                            moneyPurchRec.Hours = hrs;
                        }
                        else if (hrs >= MaxHoursToReport)
                        {
                            moneyPurchRec.Hours = MaxHoursToReport;
                        }
                        else
                        {
                            moneyPurchRec.Hours = emp.Type != null && emptypesstring.Contains(emp.Type) ? 0 : hrs;
                        }

                        // For 1000 hours at rate 20 and contribution rate 0.05, this gives
                        // 1000.00; a null product becomes 0.
                        moneyPurchRec.MoneyPurchaseContributions = PerformRounding((moneyPurchRec.Hours * emp.Rate * MoneyPurContribRate) ?? 0);
                        // The gap between total pay and hours times rate; for 1000 × 20 = 20000
                        // against amt 21500, this is 1500.00, and it is 0 when the product is 0.
                        moneyPurchRec.NonRegularPay = moneyPurchRec.Hours * emp.Rate == 0 ? 0 : PerformRounding(Math.Abs(((moneyPurchRec.Hours * emp.Rate) - amt) ?? 0));
                        // With zero hours, all pay counts as non-regular; a null Hours is left as
                        // computed above.
                        if (moneyPurchRec.Hours == 0 && moneyPurchRec.Hours != null)
                        {
                            moneyPurchRec.NonRegularPay = amt;
                        }

                        // Contributions are kept only when the hours reach the cap, so 800 hours
                        // under a cap of 1000 get 0.
                        if (moneyPurchRec.Hours < MaxHoursToReport)
                        {
                            moneyPurchRec.MoneyPurchaseContributions = 0;
                        }

                        // Excluded types are marked excluded and have their amounts zeroed,
                        // whatever was computed above.
                        if ((emp.Type != null && emptypesstring.Contains(emp.Type)))
                        {
                            moneyPurchRec.ExcludedEmployees = 1;
                            moneyPurchRec.MoneyPurchaseContributions = 0;
                            moneyPurchRec.NonRegularPay = 0;
                        }

                        _moneyPurchaseDataList.Add(moneyPurchRec);
                    }

                    if (IsExportPr457G)
                    {
                        // Filled from the same employee fields and hours rules as the money
                        // purchase record.
                        var pr457Grec = new Pr457GLayout(emp.FirstName!, emp.LastName!, emp.MI!)
                        {
                            StreetAddress1 = emp.Address1,
                            StreetAddress2 = emp.Address2,
                            ZipCode = emp.ZipCode?.Replace("-", ""),
                            City = emp.City,
                            State = emp.State,
                            SocialSecurityNumber = !string.IsNullOrEmpty(emp.SSN) ? Convert.ToInt32(emp.SSN.Replace("-", "")) : 0,
                            DivisionCode = emp.MiscField1,
                            DateOfBirth = emp.DateOfBirth,
                            DateOfHire = emp.DateOfHire,
                            DateOfTermination = emp.TerminationDate == new DateTime(1, 1, 1) ? null : emp.TerminationDate,
                            EmpNbr = emp.EmpNbr,
                            ExcludedEmployees = days > NbrDaysWorkedBeforeElig ? 0 : 1,
                            TotalComp = emp.Type != null && emptypesstring.Contains(emp.Type) ? 0 : amt
                        };

                        if (pr457Grec.DateOfTermination is null)
                        {
                            pr457Grec.DateOfTermination = emp.RetiredDate == new DateTime(1, 1, 1) ? null : emp.RetiredDate;
                        }

                        if (ReportActualHoursWorked)
                        {
                            pr457Grec.Hours = hrs;
                        }
                        else if (hrs >= MaxHoursToReport)
                        {
                            pr457Grec.Hours = MaxHoursToReport;
                        }
                        else
                        {
                            pr457Grec.Hours = emp.Type != null && emptypesstring.Contains(emp.Type) ? 0 : hrs;
                        }

                        pr457Grec.ContributionRatePreTax = DefContribPreTaxRate;

                        if (string.IsNullOrEmpty(DedCodesToUse))
                        {
                            //Skip this record because DedCode is empty
                            pr457Grec.ExcludedEmployees = 1;
                            pr457Grec.EmployeeDeferrals = 0;
                        }
                        else
                        {
                            // One dedhist query is made per employee, restricted to the chosen
                            // deduction codes and this payroll.
                            var dedcodetable = new WahooTable<DedHist>();
                            WahooTableConfiguration(dedcodetable);

                            await dedcodetable.PrepareWahooQueryAndReadResults(
                                "select * from dedhist where empnbr='" + Convert.ToString(pr457Grec.EmpNbr)?.Replace("'", "''") + "' and dedcode in (" + dedcodestring + ") and PayrollID=" + prId
                            );

                            // An employee with no matching deductions in this payroll is marked
                            // excluded, whatever the hire date gave.
                            pr457Grec.ExcludedEmployees = dedcodetable.Rows.Count == 0 ? 1 : 0;

                            // Deferrals are the rounded sum of those deduction amounts; a null sum
                            // becomes 0.
                            pr457Grec.EmployeeDeferrals = PerformRounding(dedcodetable.Rows.Sum(rw => rw.Amount) ?? 0);
                            pr457Grec.ContributionRatePreTax *= 100;

                            if (emp.Type != null && emptypesstring.Contains(emp.Type))
                            {
                                pr457Grec.ExcludedEmployees = 1;
                                pr457Grec.EmployeeDeferrals = 0;
                                pr457Grec.Hours = 0;
                                pr457Grec.ContributionRatePreTax = 0;
                            }

                            // Only records from this branch are added to the 457G list.
                            _pr457GDataList.Add(pr457Grec);
                        }
                    }
                }

                if (IsExportMoneyPurchase)
                {
                    // Both writers receive the same chosen file name.
                    ExcelExport.WriteMoneyPurchaseExcelFile(_moneyPurchaseDataList, ExcelFileType.Xls, sfd.FileName);
                }

                if (IsExportPr457G)
                {
                    ExcelExport.Write457GExcelFile(_pr457GDataList, ExcelFileType.Xls, sfd.FileName);
                }

                // Remembered for the next dialog and saved below as SrsPrExportDirectory.
                _exportDirectory = Path.GetDirectoryName(sfd.FileName);

                // Save settings to NamedPair table
                SaveSetting("DedCodesToUse", DedCodesToUse);
                // The numbers are written with the invariant culture so they parse the same way
                // whatever the machine's culture.
                SaveSetting("DefContribPreTaxRate", DefContribPreTaxRate.ToString(System.Globalization.CultureInfo.InvariantCulture));
                SaveSetting("MoneyPurContribRate", MoneyPurContribRate.ToString(System.Globalization.CultureInfo.InvariantCulture));
                SaveSetting("NbrDaysWorkedBeforeElig", NbrDaysWorkedBeforeElig.ToString(System.Globalization.CultureInfo.InvariantCulture));
                SaveSetting("MaxHoursToReport", MaxHoursToReport?.ToString());
                SaveSetting("ReportActualHoursWorked", ReportActualHoursWorked.ToString());
                SaveSetting("EmpTypesToExclude", EmpTypesToExclude);
                SaveSetting("SrsPrExportDirectory", _exportDirectory);
                // SaveSetting only changes rows in memory; this call writes them to the database.
                await _namedPairTable.UpdateAsync();

                WpfMessageBox.Show(WpfWindow, "File exported successfully.", "Export Successful", MessageBoxButton.OK, MessageBoxImage.Information);
            }

            HideBusy();
        }
        catch (Exception e)
        {
            // Any failure, from the queries, the SSN conversion or the file writes, ends here with
            // the error logged and shown to the user.
            HideBusy();
            _logger?.LogError(e, "There was an issue with the Standard payroll export.");
            WpfMessageBox.Show(WpfWindow, "There was an issue with the export.", "Export Issue",
                MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, e);
        }
    }

    /// <summary>
    /// Updates the row whose KeyName matches, or adds a new row under NpSectionName; nothing is
    /// stored until UpdateAsync runs.
    /// </summary>
    private void SaveSetting(string settingsName, string? settingsValue)
    {
        var existing = _namedPairTable.Rows.FirstOrDefault(sid => sid.KeyName == settingsName);
        if (existing != null)
        {
            existing.NPValue = settingsValue;
        }
        else
        {
            var newRow = _namedPairTable.NewRow(true);
            newRow.SectionName = NpSectionName;
            newRow.KeyName = settingsName;
            newRow.NPValue = settingsValue;
        }
    }

    /// <summary>
    /// Rounds to cents with midpoints away from zero, so 2.345 becomes 2.35 and -2.345 becomes
    /// -2.35.
    /// </summary>
    private static decimal PerformRounding(decimal value) =>
        decimal.Round(value, 2, MidpointRounding.AwayFromZero);

    /// <summary>
    /// Quotes each comma-separated entry and doubles any single quote, then drops the trailing
    /// comma: "A,O'B" gives 'A','O''B'. Spaces are kept, so "A, B" gives 'A',' B', and an empty
    /// text gives ''.
    /// </summary>
    private static string ToSqlInList(string source)
    {
        var strb = new StringBuilder();
        var arrString = SplitCommaList(source);
        if (arrString == null)
        {
            return string.Empty;
        }

        foreach (var t in arrString)
        {
            strb.Append("'" + t.Replace("'", "''"));
            strb.Append("',");
        }

        var tovalue = strb.ToString();
        if (tovalue.Length > 0)
        {
            tovalue = tovalue.Remove(tovalue.Length - 1, 1);
        }

        return tovalue;
    }

    /// <summary>
    /// A null source is treated as empty, so the result always has at least one entry.
    /// </summary>
    private static string[] SplitCommaList(string source)
    {
        return (source ?? "").Split(',');
    }

    /// <summary>
    /// Loads the payroll list and the saved inputs; a failure here closes the window.
    /// </summary>
    public override async Task OnLoadedAsync(dynamic? passed = null)
    {
        try
        {
            await base.OnLoadedAsync((object?)passed);

            ShowBusy("Please wait data is being loaded");

            WahooTableConfiguration(_employeeTable);
            WahooTableConfiguration(PayrollInfoTable);

            // Change notifications are held off while the rows are read, then turned back on.
            PayrollInfoTable.Rows.SuppressChangeNotifications = true;
            await PayrollInfoTable.PrepareWahooQueryAndReadResults("select * from payrollinfo");
            PayrollInfoTable.Rows.SuppressChangeNotifications = false;

            // Load saved settings from NamedPair table
            _namedPairTable = await NamedPairController.GetSection(NpSectionName, WahooConnection);

            // Only known keys are applied; any other key in the section is ignored.
            foreach (var row in _namedPairTable.Rows)
            {
                switch (row.KeyName)
                {
                    case "DedCodesToUse":
                        DedCodesToUse = row.NPValue;
                        break;
                    case "DefContribPreTaxRate":
                        // A value that cannot be converted falls back to 0.
                        DefContribPreTaxRate = SafeConverters.SafeConvertStringToDecimal(row.NPValue) ?? 0;
                        break;
                    case "MoneyPurContribRate":
                        MoneyPurContribRate = SafeConverters.SafeConvertStringToDecimal(row.NPValue) ?? 0;
                        break;
                    case "NbrDaysWorkedBeforeElig":
                        NbrDaysWorkedBeforeElig = SafeConverters.SafeConvertStringToDouble(row.NPValue);
                        break;
                    case "MaxHoursToReport":
                        MaxHoursToReport = SafeConverters.SafeConvertStringToDecimal(row.NPValue) ?? 0;
                        break;
                    case "ReportActualHoursWorked":
                        // A null value gives false; text other than True or False throws and leads
                        // to the catch, which closes the window.
                        ReportActualHoursWorked = Convert.ToBoolean(row.NPValue);
                        break;
                    case "EmpTypesToExclude":
                        EmpTypesToExclude = row.NPValue;
                        break;
                    case "SrsPrExportDirectory":
                        _exportDirectory = row.NPValue;
                        break;
                }
            }

            HideBusy();
        }
        catch (Exception e)
        {
            // On failure the indicator is cleared, the error is logged and shown, and the window
            // is marked loaded and closed.
            HideBusy(true);
            _logger?.LogError(e, "Unable to load The Standard Payroll Export.");

            WpfMessageBox.Show(WpfWindow, "Unable to load The Standard Payroll Export.", "Load Error",
                MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, e);

            IsLoadedCompleted = true;

            WpfWindow.Close();
        }
    }
}
