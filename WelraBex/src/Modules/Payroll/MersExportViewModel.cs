/*
 * Builds MERS export files from payroll data in three command-driven steps. LoadPayrollDataAsync
 * reads employees, active employee deduction lines, the deduction types for the chosen file format
 * and the payrolls paid in the chosen month, then restores the plan number and ticked deduction
 * codes saved for that format. CalculateMersDataAsync reads earnings and deduction history for the
 * calculated payrolls and folds them into one MersRecord per SSN in CalculatedMersRecordList.
 * CreateMersPDIFileAsync turns that list into a CSV for the selected format, adding zero-amount
 * rows for eligible employees it lacks. The calculation also sets MaxPayDate, which dates the file
 * name and the placeholder rows, so it has to run before a file is created; plan number and
 * deduction choices are stored per format number through NamedPairController and read back on the
 * next load.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Controllers;
using Galteza.Data.CustomData;
using Galteza.Data.Tables;
using WelraBex.Common;
using Syncfusion.XlsIO;
using WahooORM;

namespace WelraBex.Modules.Payroll;

public partial class MersExportViewModel : GaltezaBaseViewModel
{
    /// <summary>
    /// Deduction types offered for the selected format, loaded where MersPlanID equals
    /// SelectedMersFileFormat; rows with IsSelectedForCalc set decide which deduction history the
    /// calculation reads, and their codes are saved back as the format's DeductionList.
    /// </summary>
    public WahooTable<DedTypes> DeductionsTable { get; }
    /// <summary>
    /// Payrolls whose pay date falls in the chosen month; only rows with CalculatedFlag feed the
    /// calculation, and their PayrollIDs form the IN list used by the earnings and deduction
    /// history queries.
    /// </summary>
    public WahooTable<PayrollInfo> PayrollListTable { get; }

    /// <summary>
    /// All PrFile rows; grouped by SSN in the calculation and filtered again during file creation,
    /// which adds zero-amount rows for eligible employees missing from the calculated list.
    /// </summary>
    private readonly WahooTable<PrFile> _employeeTable;
    /// <summary>
    /// One row per EmpNbr holding year-to-date Qty and Amount sums from GLTransPaidPRs; filled
    /// during the calculation and read for YTD hours and plan compensation both there and in file
    /// creation.
    /// </summary>
    private readonly WahooTable<GLTrans> _paidPrsTable;
    /// <summary>
    /// GLTrans earnings rows of the calculated payrolls; summed per employee into pay-period hours
    /// and gross compensation.
    /// </summary>
    private readonly WahooTable<GLTrans> _payrollEarningsTable;
    /// <summary>
    /// DedHist rows whose deduction type is ticked and flagged exempt or deferred; these feed the
    /// pre-tax side of each record.
    /// </summary>
    private readonly WahooTable<DedHist> _deductionHistoryPreTaxTable;
    /// <summary>
    /// DedHist rows whose deduction type is ticked and has neither the exempt nor the deferred
    /// flag; these feed the post-tax side of each record.
    /// </summary>
    private readonly WahooTable<DedHist> _deductionHistoryPostTaxTable;
    /// <summary>
    /// Per employee, the count of distinct DedHist effective dates in the year-to-date window;
    /// multiplied into estimated hours for pay codes other than H.
    /// </summary>
    private readonly WahooTable<PayrollsWorked> _periodsWorkedTable;
    /// <summary>
    /// Active PrDeds rows; joined with the ticked deduction types to decide which employees get
    /// calculated and to look up each loan's number.
    /// </summary>
    private readonly WahooTable<PrDeds> _employeeDeductionListTable;

    /// <summary>
    /// Source-generated SelectedMonth property; set on load to the entry whose Number matches
    /// today's month.
    /// </summary>
    [ObservableProperty]
    private MonthType _selectedMonth;

    /// <summary>
    /// Month used to build the payroll date range in LoadPayrollDataAsync; only 1 to 12 work there,
    /// since the DateTime constructor throws for anything else.
    /// </summary>
    [ObservableProperty]
    private int _selectedMonthNumber;

    /// <summary>
    /// The year picker also uses MonthType; the first YearList entry is chosen on load.
    /// </summary>
    [ObservableProperty]
    private MonthType _selectedYear;

    /// <summary>
    /// Year combined with SelectedMonthNumber to bound the payroll query and to size the month with
    /// DateTime.DaysInMonth.
    /// </summary>
    [ObservableProperty]
    private int _selectedYearNumber;

    /// <summary>
    /// Plan number written into every output row, the totals line and the file name; saved per
    /// format during calculation and reloaded with the payroll data, which replaces whatever was
    /// typed before.
    /// </summary>
    [ObservableProperty]
    private string _mersPlanNumber;

    // The window's first format (defined contribution) is picked when it opens.
    [ObservableProperty]
    private int _selectedMersFileFormat = 1;

    /// <summary>
    /// One MersRecord per SSN built by CalculateMersDataAsync; replaced with a new collection at
    /// each calculation and cleared when payroll data reloads. File creation maps it into the row
    /// type of the chosen format.
    /// </summary>
    [ObservableProperty]
    private SynchronizedObservableCollection<MersRecord> _calculatedMersRecordList;

    /// <summary>
    /// Choices bound to the year and month pickers; OnLoadedAsync picks the first year and the
    /// month whose Number equals the current month.
    /// </summary>
    public List<MonthType> YearList { get; }
    public List<MonthType> MonthList { get; }
    /// <summary>
    /// Latest HighEarningsEffDate among the calculated payrolls, or null when none of them has one;
    /// set by the calculation.
    /// </summary>
    private DateTime? MaxEarningsDate { get; set; }
    /// <summary>
    /// Latest pay date among calculated payrolls; names the output file and serves as CheckDate for
    /// placeholder rows. Until a calculation has run it holds the default DateTime, which formats
    /// as 01010001 in the file name.
    /// </summary>
    private DateTime MaxPayDate { get; set; }

    /// <summary>
    /// May be left unset by the parameterless constructor path, so every use goes through the
    /// null-conditional operator.
    /// </summary>
    private readonly ILogger<MersExportViewModel>? _logger;
    /// <summary>
    /// Runs the parameterless constructor first, which sets up the tables and lists, then keeps the
    /// logger.
    /// </summary>
    public MersExportViewModel(ILogger<MersExportViewModel> logger) : this()
    {
        _logger = logger;
    }

    /// <summary>
    /// Configures the Wahoo tables, then preselects the year and month; any failure is logged and
    /// shown in a message box, and the finally block hides the busy indicator on every path.
    /// </summary>
    public override async Task OnLoadedAsync(object passed)
    {
        ShowBusy("Loading data");
        try
        {
            await base.OnLoadedAsync(passed);
            // Security rights for the MERS export menu entry are refreshed right after the base
            // load and before any table is configured.
            RefreshUserSecurityRights(MenuId.MersExport);

            // Only the tables read at load and calculation time are configured here; _paidPrsTable
            // is configured later, just before its query in CalculateMersDataAsync.
            WahooTableConfiguration(_employeeTable);
            WahooTableConfiguration(DeductionsTable);
            WahooTableConfiguration(PayrollListTable);
            WahooTableConfiguration(_payrollEarningsTable);
            WahooTableConfiguration(_deductionHistoryPreTaxTable);
            WahooTableConfiguration(_deductionHistoryPostTaxTable);
            WahooTableConfiguration(_employeeDeductionListTable);
            WahooTableConfiguration(_periodsWorkedTable);

            // FirstOrDefault gives null on an empty list, and the month stays null if no entry
            // carries the current month number.
            SelectedYear = YearList.FirstOrDefault();
            SelectedMonth = MonthList.FirstOrDefault(month => month.Number.Equals(DateTime.Now.Month));
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "Unable to load Mers Export File.");
            WpfMessageBox.Show(WpfWindow, "Unable to load Mers Export File.", "Load Error", icon: MessageBoxImage.Error, exception: ex);
        }
        finally
        {
            HideBusy();
        }
    }

    /// <summary>
    /// Asks for an output folder, then writes one CSV for SelectedMersFileFormat, named with the
    /// suffix DC for 1, DB for 2, 457 for 3 and HCSP for 4. It reads CalculatedMersRecordList and
    /// MaxPayDate, so CalculateMersDataAsync must have run for the file to hold data.
    /// </summary>
    [RelayCommand]
    private async Task CreateMersPDIFileAsync()
    {
        ShowBusy("Setting save location");

        // ClientGuid lets the dialog keep its own remembered folder for this export, separate from
        // other dialogs.
        OpenFolderDialog folderBrowserDialog = new OpenFolderDialog
        {
            Title = "Please choose the folder that you would like the MERS file to save to.",
            ClientGuid = FileDialogGuids.MersExport
        };

        // ShowDialog returns bool?: null is treated as a failure to open and warned about, false
        // as a cancel that ends quietly, and true continues to file creation.
        var result = folderBrowserDialog.ShowDialog();
        if (result == null)
        {
            HideBusy();
            WpfMessageBox.Show(WpfWindow, "Unable to set save location", "Save Location Error", icon: MessageBoxImage.Warning);
            return;
        }

        if (!result.Value)
        {
            HideBusy();
            return;
        }

        // The dialog ran while the save-location busy text was up; it is swapped here for the file
        // creation text.
        HideBusy();
        ShowBusy("Creating MERS file");

        try
        {
            // Formats other than 1 to 4 match no case, so no file is written, yet the success
            // message below still appears.
            switch (SelectedMersFileFormat)
            {
                case 1:
                    // Maps each calculated record to a DC row: dashes are stripped from the SSN,
                    // amounts are written with two decimals and nulls become 0.00, and the two
                    // loan amounts are added into one column. Example: LoanAmount1 120.5 and
                    // LoanAmount2 null give 120.50. YTD hours are rounded to whole hours. A null
                    // CalculatedMersRecordList makes the whole list null.
                    var defContribList = CalculatedMersRecordList?.Select(defContribItem => new MersDefinedContributionRecordNew
                    {
                        PlanNumber = MersPlanNumber,
                        EmployeeSSN = defContribItem.SocialSecurityNumber?.Replace("-", null),
                        PayFrequency = defContribItem.PayFrequency,
                        LastName = defContribItem.LastName,
                        FirstName = defContribItem.FirstName,
                        MiddleName = defContribItem.MiddleName,
                        NameSuffix = string.Empty,
                        DateOfBirth = defContribItem.DateOfBirth,
                        Gender = defContribItem.Gender,
                        AddressLine = defContribItem.Address,
                        AddressLine2 = defContribItem.Address2,
                        City = defContribItem.City,
                        State = defContribItem.State,
                        Zip = defContribItem.Zip,
                        CountryCode = string.Empty,
                        MobileNumber = defContribItem.PhoneNumber.FixPhone(),
                        WorkEmailAddress = defContribItem.EmailAddress,
                        HireDate = defContribItem.OriginalDateOfHire,
                        TerminationDate = defContribItem.DateOfTermination,
                        TerminationReasonCode = string.Empty,
                        RehireDate = defContribItem.DateOfRehire,
                        CheckDate = defContribItem.CheckDate,
                        Amount1BTK02MandatoryPreTax = (defContribItem.PreTaxContributionAmount ?? 0).ToString("F2"),
                        Amount2ATK02MandatoryAfterTax = (defContribItem.PostTaxContributionAmount ?? 0).ToString("F2"),
                        Amount3ATK01VoluntaryAfterTax = "0.00",
                        Amount4ERM01EmployerMatch = (defContribItem.EmployerContributionAmountMatching ?? 0).ToString("F2"),
                        Amount5ERO01EmployerNonMatch = (defContribItem.EmployerContributionAmountNonMatching ?? 0).ToString("F2"),
                        Amount6LON01LoanRepayments = ((defContribItem.LoanAmount1 ?? 0) + (defContribItem.LoanAmount2 ?? 0)).ToString("F2"),
                        YTDHoursWorked = (int)Math.Round(defContribItem.YTDHoursWorked ?? 0, 0),
                        YTDPlanCompensation = defContribItem.YTDPlanCompensation,
                        SalaryAmount = defContribItem.SalaryAmount,
                        SalaryAmountQualifier = defContribItem.SalaryAmountQualifier,
                        ParticipationDate = defContribItem.DateOfEligibility,
                        EligibilityCode = string.Empty,
                        LOAReasonCode = string.Empty,
                        LOAStartDate = null,
                        LOAEndDate = null,
                        TransferFlag = "N"
                    }).ToList();
                    // Adds zero-amount rows for employees who are not type Z, have status A, are
                    // full time or have no full-time value, are not retired before today, and
                    // either list no eligibility or list MersPlanNumber among comma-separated
                    // entries. Entries are compared exactly, so Eligibility P1,P2 matches plan P2,
                    // but P1, P2 with a space does not.
                    foreach (var emp in _employeeTable.Rows.Where(emp => !string.Equals(emp.Type, "Z", StringComparison.OrdinalIgnoreCase)).Where(emp => string.Equals(emp.ActiveStatus, "A", StringComparison.OrdinalIgnoreCase)).Where(emp => emp.IsFullTime ?? true).Where(emp => emp.RetiredDate == null || emp.RetiredDate >= DateTime.Today).Where(emp => string.IsNullOrEmpty(emp.Eligibility) || emp.Eligibility.Split(',').Contains(MersPlanNumber)))
                    {
                        string? empSsnNoDash = emp.SSN?.Replace("-", null);
                        // Employees already present by dash-free SSN are skipped, so a calculated
                        // record is never duplicated; when the list is null every employee is
                        // skipped because there is nothing to add to.
                        if (defContribList == null || defContribList.Any(fd => string.Equals(fd.EmployeeSSN, empSsnNoDash, StringComparison.CurrentCulture)))
                        {
                            continue;
                        }

                        // Placeholder row: demographics come straight from PrFile, CheckDate from
                        // MaxPayDate and every amount is 0.00; hours, compensation, pay frequency
                        // and salary are filled in below.
                        var defContributionItem = new MersDefinedContributionRecordNew
                        {
                            PlanNumber = MersPlanNumber,
                            EmployeeSSN = empSsnNoDash,
                            LastName = emp.LastName,
                            FirstName = emp.FirstName,
                            MiddleName = emp.MI,
                            NameSuffix = string.Empty,
                            DateOfBirth = emp.DateOfBirth,
                            Gender = emp.Sex,
                            AddressLine = emp.Address1,
                            AddressLine2 = emp.Address2,
                            City = emp.City,
                            State = emp.State,
                            Zip = emp.ZipCode,
                            CountryCode = string.Empty,
                            MobileNumber = emp.PhoneNbr.FixPhone(),
                            WorkEmailAddress = emp.Email,
                            HireDate = emp.DateOfHire,
                            TerminationDate = emp.TerminationDate,
                            TerminationReasonCode = string.Empty,
                            CheckDate = MaxPayDate,
                            Amount1BTK02MandatoryPreTax = "0.00",
                            Amount2ATK02MandatoryAfterTax = "0.00",
                            Amount3ATK01VoluntaryAfterTax = "0.00",
                            Amount4ERM01EmployerMatch = "0.00",
                            Amount5ERO01EmployerNonMatch = "0.00",
                            Amount6LON01LoanRepayments = "0.00",
                            EligibilityCode = string.Empty,
                            TransferFlag = string.Empty
                        };

                        // Year-to-date sums from the paid-PR query; without a matching row YTD
                        // hours and compensation stay unset on the placeholder.
                        var empPayrolls = _paidPrsTable.Rows.FirstOrDefault(fd => string.Equals(fd.EmpNbr, emp.EmpNbr, StringComparison.CurrentCulture));
                        if (empPayrolls != null)
                        {
                            defContributionItem.YTDHoursWorked = (int)Math.Round(empPayrolls.Qty ?? 0);
                            defContributionItem.YTDPlanCompensation = empPayrolls.Amount ?? 0;
                        }

                        // Pay frequency letter from pays per year: 52 gives W, 26 B, 12 M, 6 S, 4
                        // Q and 1 A; any other count, such as 24, falls back to B.
                        defContributionItem.PayFrequency = emp.AnnualNbrPays switch
                        {
                            52 => "W",
                            26 => "B", // Semi-monthly is not recognized, so biweekly is used
                            12 => "M",
                            6 => "S",
                            4 => "Q",
                            1 => "A",
                            _ => "B"
                        };

                        // Hourly by default: the rate is reported as the salary amount with
                        // qualifier H.
                        defContributionItem.SalaryAmountQualifier = "H";
                        defContributionItem.SalaryAmount = emp.Rate;

                        // For any pay code other than H, the qualifier becomes the pay frequency
                        // letter and YTD hours become periods worked × a multiplier picked from
                        // AnnualNbrPays × 40. Example: 26 pays and 10 periods worked give 10 × 2 ×
                        // 40 = 800; an employee with no periods-worked row gets 0.
                        if (!string.Equals(emp.PayCode, "H", StringComparison.OrdinalIgnoreCase))
                        {
                            int payPeriodsPerYear = emp.AnnualNbrPays switch
                            {
                                52 => 1,
                                26 => 2,
                                12 => 4,
                                6 => 26,
                                4 => 13,
                                1 => 52,
                                _ => 2,
                            };
                            defContributionItem.SalaryAmountQualifier = defContributionItem.PayFrequency;
                            defContributionItem.YTDHoursWorked = (_periodsWorkedTable.Rows.FirstOrDefault(fd => string.Equals(fd.EmpNbr, emp.EmpNbr, StringComparison.CurrentCulture))?.NumofPayPeriods ?? 0) * payPeriodsPerYear * 40;
                        }

                        // ElectionWorkerFlag is nullable; only an explicit true sets the
                        // eligibility code.
                        if (emp.ElectionWorkerFlag == true)
                        {
                            defContributionItem.EligibilityCode = "N"; // If an election worker, then they cannot participate in the plan
                        }

                        // Any zip that does not match the US pattern, including a missing one
                        // coalesced to an empty string, is given country code CA.
                        if (IsOutsideUS(emp.ZipCode ?? string.Empty))
                        {
                            defContributionItem.CountryCode = "CA";
                        }

                        defContribList.Add(defContributionItem);
                    }

                    // The header names 38 columns; each data line below is the row's own ToString
                    // output.
                    var dcFileWriter = new StringBuilder();
                    dcFileWriter.AppendLine("PlanNumber,EmployeeSSN,PayFrequency,LastName,FirstName,MiddleName,NameSuffix,DateOfBirth,Gender,AddressLine,AddressLine2,City,State,Zip,CountryCode,MobileNumber,WorkEmailAddress,HireDate,TerminationDate,TerminationReasonCode,RehireDate,CheckDate,Amount1BTK02MandatoryPreTax,Amount2ATK02MandatoryAfterTax,Amount3ATK01VoluntaryAfterTax,Amount4ERM01EmployerMatch,Amount5ERO01EmployerNonMatch,Amount6LON01LoanRepayments,YTDHoursWorked,YTDPlanCompensation,SalaryAmount,SalaryAmountQualifier,ParticipationDate,EligibilityCode,LOAReasonCode,LOAStartDate,LOAEndDate,TransferFlag");
                    if (defContribList != null)
                    {
                        foreach (var item in defContribList)
                        {
                            dcFileWriter.AppendLine(item.ToString());
                        }
                    }

                    // Totals line: the plan number, then 22 commas so the first sum lands under
                    // Amount1BTK02MandatoryPreTax, the six amount columns summed by parsing their
                    // F2 strings back to decimal, then empty trailing columns. Example: pre-tax
                    // values 10.00 and 5.50 give 15.50. With a null list the sums print as empty
                    // fields.
                    var dcTotals = $"{MersPlanNumber},,,,,,,,,,,,,,,,,,,,,,{defContribList?.Sum(sm => Convert.ToDecimal(sm.Amount1BTK02MandatoryPreTax)):F2},{defContribList?.Sum(sm => Convert.ToDecimal(sm.Amount2ATK02MandatoryAfterTax)):F2},{defContribList?.Sum(sm => Convert.ToDecimal(sm.Amount3ATK01VoluntaryAfterTax)):F2},{defContribList?.Sum(sm => Convert.ToDecimal(sm.Amount4ERM01EmployerMatch)):F2},{defContribList?.Sum(sm => Convert.ToDecimal(sm.Amount5ERO01EmployerNonMatch)):F2},{defContribList?.Sum(sm => Convert.ToDecimal(sm.Amount6LON01LoanRepayments)):F2},,,,,,,,,,,";
                    dcFileWriter.AppendLine(dcTotals.Trim());

                    // The name joins plan number, MaxPayDate as MMddyyyy and _DC.csv;
                    // WriteAllTextAsync replaces any existing file with that name.
                    await File.WriteAllTextAsync(Path.Combine(folderBrowserDialog.FolderName, $"{MersPlanNumber}_{MaxPayDate:MMddyyyy}_DC.csv"), dcFileWriter.ToString());
                    break;
                case 2:
                    // DB rows carry only SSN, wages, contributions, termination date and a Service
                    // flag that is Y when gross compensation is above zero and N when it is zero,
                    // negative or null. No placeholder rows or totals line are added for this
                    // format.
                    var defBenefitList = CalculatedMersRecordList
                        ?.Select(defBenefitItem => new MersDefinedBenefitRecord
                        {
                            SSN = defBenefitItem.SocialSecurityNumber?.Replace("-", null),
                            Wages = defBenefitItem.GrossCompensation ?? 0,
                            PostTaxContribution = defBenefitItem.PostTaxContributionAmount ?? 0,
                            PreTaxContribution = defBenefitItem.PreTaxContributionAmount ?? 0,
                            MuniDefined = string.Empty,
                            TerminationDate = defBenefitItem.DateOfTermination,
                            Service = defBenefitItem.GrossCompensation > 0 ? "Y" : "N"
                        }).ToList();

                    // Seven-column header; data lines come from each row's ToString.
                    var dbFileWriter = new StringBuilder();
                    dbFileWriter.AppendLine("SSN,Termination Date,Wages,Pre-Tax Contributions,Post-Tax Contributions,Service,Muni Defined");
                    if (defBenefitList != null)
                    {
                        foreach (var item in defBenefitList)
                        {
                            dbFileWriter.AppendLine(item.ToString());
                        }
                    }

                    // Same naming pattern as the DC file, with the _DB.csv suffix.
                    await File.WriteAllTextAsync(Path.Combine(folderBrowserDialog.FolderName, $"{MersPlanNumber}_{MaxPayDate:MMddyyyy}_DB.csv"), dbFileWriter.ToString());
                    break;
                case 3:
                    // The 457 mapping follows the DC one but has five amount columns: post-tax
                    // contributions go to the Roth column, there is no voluntary after-tax column,
                    // and TransferFlag is empty instead of N.
                    var record457List = CalculatedMersRecordList
                        ?.Select(m457Item => new Mers457RecordNew
                        {
                            PlanNumber = MersPlanNumber,
                            EmployeeSSN = m457Item.SocialSecurityNumber?.Replace("-", null),
                            PayFrequency = m457Item.PayFrequency,
                            LastName = m457Item.LastName,
                            FirstName = m457Item.FirstName,
                            MiddleName = m457Item.MiddleName,
                            NameSuffix = string.Empty,
                            DateOfBirth = m457Item.DateOfBirth,
                            Gender = m457Item.Gender,
                            AddressLine = m457Item.Address,
                            AddressLine2 = m457Item.Address2,
                            City = m457Item.City,
                            State = m457Item.State,
                            Zip = m457Item.Zip,
                            CountryCode = string.Empty,
                            MobileNumber = m457Item.PhoneNumber.FixPhone(),
                            WorkEmailAddress = m457Item.EmailAddress,
                            HireDate = m457Item.OriginalDateOfHire,
                            TerminationDate = m457Item.DateOfTermination,
                            TerminationReasonCode = string.Empty,
                            RehireDate = m457Item.DateOfRehire,
                            CheckDate = m457Item.CheckDate,
                            Amount1BTK01EmployeePreTax = (m457Item.PreTaxContributionAmount ?? 0).ToString("F2"),
                            Amount2RTH01EmployeeRoth = (m457Item.PostTaxContributionAmount ?? 0).ToString("F2"),
                            Amount3ERM01EmployerMatch = (m457Item.EmployerContributionAmountMatching ?? 0).ToString("F2"),
                            Amount4ERO01EmployerNonMatch = (m457Item.EmployerContributionAmountNonMatching ?? 0).ToString("F2"),
                            Amount5LON01LoanRepayments = ((m457Item.LoanAmount1 ?? 0) + (m457Item.LoanAmount2 ?? 0)).ToString("F2"),
                            YTDHoursWorked = (int)Math.Round(m457Item.YTDHoursWorked ?? 0),
                            YTDPlanCompensation = m457Item.YTDPlanCompensation,
                            SalaryAmount = m457Item.SalaryAmount,
                            SalaryAmountQualifier = m457Item.SalaryAmountQualifier,
                            ParticipationDate = m457Item.DateOfEligibility,
                            EligibilityCode = string.Empty,
                            LOAReasonCode = string.Empty,
                            LOAStartDate = null,
                            LOAEndDate = null,
                            TransferFlag = string.Empty
                        }).ToList();

                    // Same employee filter and duplicate check as the DC case, keyed on the
                    // dash-free SSN.
                    foreach (var emp in _employeeTable.Rows.Where(emp => !string.Equals(emp.Type, "Z", StringComparison.OrdinalIgnoreCase)).Where(emp => string.Equals(emp.ActiveStatus, "A", StringComparison.OrdinalIgnoreCase)).Where(emp => emp.IsFullTime ?? true).Where(emp => emp.RetiredDate == null || emp.RetiredDate >= DateTime.Today).Where(emp => string.IsNullOrEmpty(emp.Eligibility) || emp.Eligibility.Split(',').Contains(MersPlanNumber)))
                    {
                        string? empSsnNoDash = emp.SSN?.Replace("-", null);
                        if (record457List == null || record457List.Any(fd => string.Equals(fd.EmployeeSSN, empSsnNoDash, StringComparison.CurrentCulture)))
                        {
                            continue;
                        }

                        // Zero-amount placeholder dated with MaxPayDate; YTD fields, pay frequency
                        // and salary are set below exactly as for DC rows.
                        var record457Item = new Mers457RecordNew
                        {
                            PlanNumber = MersPlanNumber,
                            EmployeeSSN = empSsnNoDash,
                            LastName = emp.LastName,
                            FirstName = emp.FirstName,
                            MiddleName = emp.MI,
                            NameSuffix = string.Empty,
                            DateOfBirth = emp.DateOfBirth,
                            Gender = emp.Sex,
                            AddressLine = emp.Address1,
                            AddressLine2 = emp.Address2,
                            City = emp.City,
                            State = emp.State,
                            Zip = emp.ZipCode,
                            CountryCode = string.Empty,
                            MobileNumber = emp.PhoneNbr.FixPhone(),
                            WorkEmailAddress = emp.Email,
                            HireDate = emp.DateOfHire,
                            TerminationDate = emp.TerminationDate,
                            TerminationReasonCode = string.Empty,
                            CheckDate = MaxPayDate,
                            Amount1BTK01EmployeePreTax = "0.00",
                            Amount2RTH01EmployeeRoth = "0.00",
                            Amount3ERM01EmployerMatch = "0.00",
                            Amount4ERO01EmployerNonMatch = "0.00",
                            Amount5LON01LoanRepayments = "0.00",
                            EligibilityCode = string.Empty,
                            LOAReasonCode = string.Empty,
                            LOAStartDate = null,
                            LOAEndDate = null,
                            TransferFlag = string.Empty
                        };

                        // Year-to-date paid sums; without a row the YTD fields stay unset.
                        var empPayrolls = _paidPrsTable.Rows.FirstOrDefault(fd => string.Equals(fd.EmpNbr, emp.EmpNbr, StringComparison.CurrentCulture));
                        if (empPayrolls != null)
                        {
                            record457Item.YTDHoursWorked = (int)Math.Round(empPayrolls.Qty ?? 0, 0);
                            record457Item.YTDPlanCompensation = empPayrolls.Amount ?? 0;
                        }

                        // Same pays-per-year mapping as elsewhere, with B as the fallback for
                        // unlisted counts.
                        record457Item.PayFrequency = emp.AnnualNbrPays switch
                        {
                            52 => "W",
                            26 => "B", // Semi-monthly is not recognized, so biweekly is used
                            12 => "M",
                            6 => "S",
                            4 => "Q",
                            1 => "A",
                            _ => "B"
                        };

                        record457Item.SalaryAmountQualifier = "H";
                        record457Item.SalaryAmount = emp.Rate;

                        // Non-hourly pay codes swap the qualifier to the frequency letter and
                        // estimate hours as periods worked × multiplier × 40.
                        if (!string.Equals(emp.PayCode, "H", StringComparison.OrdinalIgnoreCase))
                        {
                            int payPeriodsPerYear = emp.AnnualNbrPays switch
                            {
                                52 => 1,
                                26 => 2,
                                12 => 4,
                                6 => 26,
                                4 => 13,
                                1 => 52,
                                _ => 2,
                            };
                            record457Item.SalaryAmountQualifier = record457Item.PayFrequency;
                            record457Item.YTDHoursWorked = (_periodsWorkedTable.Rows.FirstOrDefault(fd => string.Equals(fd.EmpNbr, emp.EmpNbr, StringComparison.CurrentCulture))?.NumofPayPeriods ?? 0) * payPeriodsPerYear * 40;
                        }

                        if (emp.ElectionWorkerFlag == true)
                        {
                            record457Item.EligibilityCode = "N"; // If an election worker, then they cannot participate in the plan
                        }

                        // A zip failing the US pattern gives country code CA.
                        if (IsOutsideUS(emp.ZipCode ?? string.Empty))
                        {
                            record457Item.CountryCode = "CA";
                        }

                        record457List.Add(record457Item);
                    }

                    // The header names 37 columns, one fewer amount column than the DC file.
                    var file457Writer = new StringBuilder();
                    file457Writer.AppendLine("PlanNumber,EmployeeSSN,PayFrequency,LastName,FirstName,MiddleName,NameSuffix,DateOfBirth,Gender,AddressLine,AddressLine2,City,State,Zip,CountryCode,MobileNumber,WorkEmailAddress,HireDate,TerminationDate,TerminationReasonCode,RehireDate,CheckDate,Amount1BTK01EmployeePreTax,Amount2RTH01EmployeeRoth,Amount3ERM01EmployerMatch,Amount4ERO01EmployerNonMatch,Amount5LON01LoanRepayments,YTDHoursWorked,YTDPlanCompensation,SalaryAmount,SalaryAmountQualifier,ParticipationDate,EligibilityCode,LOAReasonCode,LOAStartDate,LOAEndDate,TransferFlag");
                    if (record457List != null)
                    {
                        foreach (var item in record457List)
                        {
                            file457Writer.AppendLine(item.ToString());
                        }
                    }

                    // Again 22 commas place the five sums under Amount1 through Amount5 before the
                    // trailing empty columns.
                    var record457Totals = $"{MersPlanNumber},,,,,,,,,,,,,,,,,,,,,,{record457List?.Sum(sm => Convert.ToDecimal(sm.Amount1BTK01EmployeePreTax)):F2},{record457List?.Sum(sm => Convert.ToDecimal(sm.Amount2RTH01EmployeeRoth)):F2},{record457List?.Sum(sm => Convert.ToDecimal(sm.Amount3ERM01EmployerMatch)):F2},{record457List?.Sum(sm => Convert.ToDecimal(sm.Amount4ERO01EmployerNonMatch)):F2},{record457List?.Sum(sm => Convert.ToDecimal(sm.Amount5LON01LoanRepayments)):F2},,,,,,,,,,,,";
                    file457Writer.AppendLine(record457Totals.Trim());

                    // Same naming pattern, with the _457.csv suffix.
                    await File.WriteAllTextAsync(Path.Combine(folderBrowserDialog.FolderName, $"{MersPlanNumber}_{MaxPayDate:MMddyyyy}_457.csv"), file457Writer.ToString());
                    break;
                case 4:
                    // HCSP rows carry three amounts: pre-tax, the combined employer contribution,
                    // and medical leave conversions converted to decimal before formatting; LOA
                    // fields are left at their defaults.
                    var hsaRecordList = CalculatedMersRecordList
                        ?.Select(hcspItem => new MersHcspRecordNew()
                        {
                            PlanNumber = MersPlanNumber,
                            EmployeeSSN = hcspItem.SocialSecurityNumber?.Replace("-", null),
                            PayFrequency = hcspItem.PayFrequency,
                            LastName = hcspItem.LastName,
                            FirstName = hcspItem.FirstName,
                            MiddleName = hcspItem.MiddleName,
                            NameSuffix = string.Empty,
                            DateOfBirth = hcspItem.DateOfBirth,
                            Gender = hcspItem.Gender,
                            AddressLine = hcspItem.Address,
                            AddressLine2 = hcspItem.Address2,
                            City = hcspItem.City,
                            State = hcspItem.State,
                            Zip = hcspItem.Zip,
                            CountryCode = string.Empty,
                            MobileNumber = hcspItem.PhoneNumber.FixPhone(),
                            WorkEmailAddress = hcspItem.EmailAddress,
                            HireDate = hcspItem.OriginalDateOfHire,
                            TerminationDate = hcspItem.DateOfTermination,
                            TerminationReasonCode = string.Empty,
                            RehireDate = hcspItem.DateOfRehire,
                            CheckDate = hcspItem.CheckDate,
                            Amount1BTK02MandatoryPreTax = (hcspItem.PreTaxContributionAmount ?? 0).ToString("F2"),
                            Amount2ERO01Employer = (hcspItem.EmployerContributionAmount ?? 0).ToString("F2"),
                            Amount3BTK01LeaveConversion = Convert.ToDecimal(hcspItem.MedicalLeaveConversions ?? 0).ToString("F2"),
                            YTDHoursWorked = (int)Math.Round(hcspItem.YTDHoursWorked ?? 0, 0),
                            YTDPlanCompensation = hcspItem.YTDPlanCompensation,
                            SalaryAmount = hcspItem.SalaryAmount,
                            SalaryAmountQualifier = hcspItem.SalaryAmountQualifier,
                            ParticipationDate = hcspItem.DateOfEligibility,
                            EligibilityCode = string.Empty,
                            TransferFlag = string.Empty
                        }).ToList();

                    // Same employee filter and dash-free SSN duplicate check as the DC and 457
                    // cases.
                    foreach (var emp in _employeeTable.Rows.Where(emp => !string.Equals(emp.Type, "Z", StringComparison.OrdinalIgnoreCase)).Where(emp => string.Equals(emp.ActiveStatus, "A", StringComparison.OrdinalIgnoreCase)).Where(emp => emp.IsFullTime ?? true).Where(emp => emp.RetiredDate == null || emp.RetiredDate >= DateTime.Today).Where(emp => string.IsNullOrEmpty(emp.Eligibility) || emp.Eligibility.Split(',').Contains(MersPlanNumber)))
                    {
                        string? empSsnNoDash = emp.SSN?.Replace("-", null);
                        if (hsaRecordList == null || hsaRecordList.Any(h => string.Equals(h.EmployeeSSN, empSsnNoDash, StringComparison.CurrentCulture)))
                        {
                            continue;
                        }

                        // Placeholder with all three amounts at 0.00 and CheckDate from
                        // MaxPayDate.
                        var hsaRecordItem = new MersHcspRecordNew
                        {
                            PlanNumber = MersPlanNumber,
                            EmployeeSSN = empSsnNoDash,
                            LastName = emp.LastName,
                            FirstName = emp.FirstName,
                            MiddleName = emp.MI,
                            NameSuffix = string.Empty,
                            DateOfBirth = emp.DateOfBirth,
                            Gender = emp.Sex,
                            AddressLine = emp.Address1,
                            AddressLine2 = emp.Address2,
                            City = emp.City,
                            State = emp.State,
                            Zip = emp.ZipCode,
                            CountryCode = string.Empty,
                            MobileNumber = emp.PhoneNbr.FixPhone(),
                            WorkEmailAddress = emp.Email,
                            HireDate = emp.DateOfHire,
                            TerminationDate = emp.TerminationDate,
                            TerminationReasonCode = string.Empty,
                            CheckDate = MaxPayDate,
                            Amount1BTK02MandatoryPreTax = "0.00",
                            Amount2ERO01Employer = "0.00",
                            Amount3BTK01LeaveConversion = "0.00",
                            EligibilityCode = string.Empty,
                            TransferFlag = string.Empty
                        };

                        // Year-to-date paid sums; without a row the YTD fields stay unset.
                        var empPayrolls = _paidPrsTable.Rows.FirstOrDefault(fd => string.Equals(fd.EmpNbr, emp.EmpNbr, StringComparison.CurrentCulture));
                        if (empPayrolls != null)
                        {
                            hsaRecordItem.YTDHoursWorked = (int)Math.Round(empPayrolls.Qty ?? 0);
                            hsaRecordItem.YTDPlanCompensation = empPayrolls.Amount ?? 0;
                        }

                        hsaRecordItem.PayFrequency = emp.AnnualNbrPays switch
                        {
                            52 => "W",
                            26 => "B", // Semi-monthly is not recognized, so biweekly is used
                            12 => "M",
                            6 => "S",
                            4 => "Q",
                            1 => "A",
                            _ => "B"
                        };

                        hsaRecordItem.SalaryAmountQualifier = "H";
                        hsaRecordItem.SalaryAmount = emp.Rate;

                        // Non-hourly pay codes swap the qualifier to the frequency letter and
                        // estimate hours as periods worked × multiplier × 40.
                        if (!string.Equals(emp.PayCode, "H", StringComparison.OrdinalIgnoreCase))
                        {
                            int payPeriodsPerYear = emp.AnnualNbrPays switch
                            {
                                52 => 1,
                                26 => 2,
                                12 => 4,
                                6 => 26,
                                4 => 13,
                                1 => 52,
                                _ => 2,
                            };
                            hsaRecordItem.SalaryAmountQualifier = hsaRecordItem.PayFrequency;
                            hsaRecordItem.YTDHoursWorked = (_periodsWorkedTable.Rows.FirstOrDefault(fd => string.Equals(fd.EmpNbr, emp.EmpNbr, StringComparison.CurrentCulture))?.NumofPayPeriods ?? 0) * payPeriodsPerYear * 40;
                        }

                        if (emp.ElectionWorkerFlag == true)
                        {
                            hsaRecordItem.EligibilityCode = "N"; // If an election worker, then they cannot participate in the plan
                        }

                        if (IsOutsideUS(emp.ZipCode ?? string.Empty))
                        {
                            hsaRecordItem.CountryCode = "CA";
                        }

                        hsaRecordList.Add(hsaRecordItem);
                    }

                    // The header names 35 columns: the shared leading fields, three amounts and
                    // the shared trailing fields.
                    var hsaFileWriter = new StringBuilder();
                    hsaFileWriter.AppendLine("PlanNumber,EmployeeSSN,PayFrequency,LastName,FirstName,MiddleName,NameSuffix,DateOfBirth,Gender,AddressLine,AddressLine2,City,State,Zip,CountryCode,MobileNumber,WorkEmailAddress,HireDate,TerminationDate,TerminationReasonCode,RehireDate,CheckDate,Amount1BTK02MandatoryPreTax,Amount2ERO01Employer,Amount3BTK01LeaveConversion,YTDHoursWorked,YTDPlanCompensation,SalaryAmount,SalaryAmountQualifier,ParticipationDate,EligibilityCode,LOAReasonCode,LOAStartDate,LOAEndDate,TransferFlag");
                    if (hsaRecordList != null)
                    {
                        foreach (var item in hsaRecordList)
                        {
                            hsaFileWriter.AppendLine(item.ToString());
                        }
                    }

                    // The three sums fall under the three amount columns; unlike the other totals
                    // lines this one is appended without Trim.
                    var hsaRecordTotals = $"{MersPlanNumber},,,,,,,,,,,,,,,,,,,,,,{hsaRecordList?.Sum(sm => Convert.ToDecimal(sm.Amount1BTK02MandatoryPreTax)):F2},{hsaRecordList?.Sum(sm => Convert.ToDecimal(sm.Amount2ERO01Employer)):F2},{hsaRecordList?.Sum(sm => Convert.ToDecimal(sm.Amount3BTK01LeaveConversion)):F2},,,,,,,";
                    hsaFileWriter.AppendLine(hsaRecordTotals);

                    // Same naming pattern, with the _HCSP.csv suffix.
                    await File.WriteAllTextAsync(Path.Combine(folderBrowserDialog.FolderName, $"{MersPlanNumber}_{MaxPayDate:MMddyyyy}_HCSP.csv"), hsaFileWriter.ToString());
                    break;
            }

            // Reached after any completed switch, including one that matched no case; the busy
            // indicator is hidden after the message box closes.
            WpfMessageBox.Show(WpfWindow, "Successfully created the MERS file.", "File created successfully", icon: MessageBoxImage.Information);
            HideBusy();
        }
        catch (Exception ex)
        {
            // On any failure in mapping or writing, the busy indicator is hidden first so the
            // error box is not covered, then the error is logged and shown.
            HideBusy();
            _logger?.LogError(ex, "There was an issue with creating the MERS file.");
            WpfMessageBox.Show(WpfWindow, "There was an issue with creating the MERS file. Please try again.", "Unable to Create File", icon: MessageBoxImage.Error,
                exception: ex);
        }
    }

    /// <summary>
    /// Builds CalculatedMersRecordList from the calculated payrolls: saves the plan number and
    /// ticked deductions for the format, reads earnings, split deduction history, YTD paid sums and
    /// periods worked, then walks employees grouped by SSN summing contributions, employer match,
    /// non-match and loans. LoadPayrollDataAsync must have filled the employee, deduction and
    /// payroll tables first.
    /// </summary>
    [RelayCommand]
    private async Task CalculateMersDataAsync()
    {
        // Holds the PayrollIDs of calculated payrolls as a SQL IN list. Example: calculated
        // payrolls 7 and 9 give (7, 9); with none calculated it is (), which the check below
        // catches.
        var empIds = $"({string.Join(", ", PayrollListTable.Rows.Where(prInfo => prInfo.CalculatedFlag).Select(t => t.PayrollID))})";

        (WpfWindow as MersExportWindow)?.sfGrid.ClearFilters();

        // Ruling out () also guarantees at least one calculated row, so the Max calls below never
        // run on an empty sequence.
        if (PayrollListTable.Rows.Count == 0 || empIds == "()")
        {
            WpfMessageBox.Show(WpfWindow, "There are no payrolls for the selected month and year. Please make sure there is at least one payroll calculated for the selected period.",
                "No payrolls calculated", icon: MessageBoxImage.Warning);
            return;
        }

        // hold required deduction data
        var joinedDeductionAndEmployeeList = _employeeDeductionListTable.Rows.Join(DeductionsTable.Rows.Where(dedType => dedType.IsSelectedForCalc), emp => emp.DedCode, ded => ded.DedCode, (emp, ded) => new { Employee = emp, Deduction = ded }).ToList();

        // The join above pairs active PrDeds rows with ticked deduction types by DedCode; an
        // employee with no such pair is left out of the calculation. The join runs before the busy
        // indicator and outside the try block.
        ShowBusy("Calculating MERS data");

        try
        {
            // A fresh collection replaces the old one, so earlier results are gone even if this
            // run fails partway.
            CalculatedMersRecordList = new();

            // Latest pay date and latest earnings effective date among calculated payrolls; Max
            // over nullable dates skips nulls and gives null only when all are null.
            DateTime maxPayDate = PayrollListTable.Rows.Where(wh => wh.CalculatedFlag).Max(mx => mx.PayDate);
            DateTime? maxEarningsDate = PayrollListTable.Rows.Where(wh => wh.CalculatedFlag).Max(mx => mx.HighEarningsEffDate);
            MaxPayDate = maxPayDate;
            MaxEarningsDate = maxEarningsDate;

            // Saves the plan number keyed by the format number so LoadPayrollDataAsync can restore
            // it; a null plan number is saved as an empty string.
            string specFormat = SelectedMersFileFormat.ToString();
            await Galteza.Data.Controllers.NamedPairController.SetValue(specFormat, "PlanNumber", MersPlanNumber ?? string.Empty, await StaticData.CreateWahooConnection());

            string deductionCodeString;

            // Get all deduction codes that are selected for calculation.
            deductionCodeString = string.Join(",", DeductionsTable.Rows.Where(d => d.IsSelectedForCalc).Select(t => t.DedCode));

            // Saves the ticked codes comma-joined, for example D1,D2, under the same format key;
            // the load splits on commas to tick them again.
            specFormat = SelectedMersFileFormat.ToString();
            await Galteza.Data.Controllers.NamedPairController.SetValue(specFormat, "DeductionList", deductionCodeString, await StaticData.CreateWahooConnection());

            // Get deductions selected for calculation, split into exempt or deferred ones and all others.
            var loanDedCodeString = $"('{string.Join("', '", DeductionsTable.Rows.Where(d => d.IsSelectedForCalc && (d.ExemptFlag.GetValueOrDefault() || d.DeferredCompFlag.GetValueOrDefault())).Select(t => t.DedCode?.Replace("'", "''")))}')";
            // Builds two quoted IN lists from ticked types, with single quotes doubled: exempt or
            // deferred types for the pre-tax table, all others for the post-tax table. Example:
            // ticked D1 (exempt) and D2 give ('D1') and ('D2'); a side with no codes gets (''),
            // matching only an empty code.
            var postTaxLoanDedCodeString = $"('{string.Join("', '", DeductionsTable.Rows.Where(d => d.IsSelectedForCalc && (!d.ExemptFlag.GetValueOrDefault() && !d.DeferredCompFlag.GetValueOrDefault())).Select(t => t.DedCode?.Replace("'", "''")))}')";

            // Earnings are GLTrans rows with SOE and SOEType PR whose flag4 is among the payroll
            // IDs and whose MERSEXEMPT is not 1, a null counting as 0.
            await _payrollEarningsTable.PrepareWahooQueryAndReadResults($"select * from {nameof(GLTrans)} where SOE='PR' and SOEType='PR' and flag4 in {empIds} and COALESCE(MERSEXEMPT, 0) <> 1");
            // Deduction history of the same payrolls, split between the two tables by the two code
            // lists.
            await _deductionHistoryPreTaxTable.PrepareWahooQueryAndReadResults($"select * from {nameof(DedHist)} where PayrollID in {empIds} and DedCode in {loanDedCodeString}");
            await _deductionHistoryPostTaxTable.PrepareWahooQueryAndReadResults($"select * from {nameof(DedHist)} where PayrollID in {empIds} and DedCode in {postTaxLoanDedCodeString}");

            // Start of the year-to-date window: January 1 of the latest pay date's year.
            var date = new DateTime(maxPayDate.Year, 1, 1);

            //grab the paid prs
            WahooTableConfiguration(_paidPrsTable);
            // Filled with notifications suppressed: per employee, Qty and Amount summed over paid
            // PRs dated from the window start through maxPayDate with MersExempt 0 and Taxable 1,
            // dates written as yyyyMMdd.
            _paidPrsTable.Rows.SuppressChangeNotifications = true;
            await _paidPrsTable.PrepareWahooQueryAndReadResults($"select EmpNbr, sum(Qty) as Qty,SUM(Amount) AS Amount from GLTransPaidPRs where EffDate >= '{date.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' AND EffDate <= '{maxPayDate.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' " +
                                                                       "and MersExempt=0 and Taxable=1 group by EmpNbr");

            // Counts distinct DedHist effective dates per employee in the same window, with dates
            // in sortable s form; read later as periods worked for non-hourly pay codes.
            _periodsWorkedTable.Rows.SuppressChangeNotifications = true;
            await _periodsWorkedTable.PrepareWahooQueryAndReadResults($"select Count(Distinct(EffDate)) as NumofPayPeriods,EmpNbr from DedHist where EffDate between '{date:s}' and '{maxPayDate:s}' group by EmpNbr");

            // Grouping by SSN gives one MersRecord per person even with several employee numbers;
            // employees without an SSN share a group whose record is dropped later because it has
            // no SSN.
            var groupedEmployeeList = _employeeTable.Rows.GroupBy(et => et.SSN);

            // Copies the loan-payment flag and contribution source from each row's deduction type
            // onto the history row, so the filters below read them directly. The load turns a null
            // loan flag into false, so non-loan rows pass the Equals(false) checks.
            foreach (var deductionHistoryRow in _deductionHistoryPreTaxTable.Rows)
            {
                deductionHistoryRow.MersLoanPaymentFlag = DeductionsTable.Rows.FirstOrDefault(dd => dd.DedCode.Equals(deductionHistoryRow.DedCode))?.MersLoanPaymentFlag;
                deductionHistoryRow.ContributionSource = DeductionsTable.Rows.FirstOrDefault(dd => dd.DedCode.Equals(deductionHistoryRow.DedCode))?.ContributionSource;
            }

            // Same copy for the post-tax table; every row here has a ticked code, so its deduction
            // type is found.
            foreach (var deductionHistoryRow in _deductionHistoryPostTaxTable.Rows)
            {
                deductionHistoryRow.MersLoanPaymentFlag = DeductionsTable.Rows.FirstOrDefault(dd => dd.DedCode.Equals(deductionHistoryRow.DedCode))?.MersLoanPaymentFlag;
                deductionHistoryRow.ContributionSource = DeductionsTable.Rows.FirstOrDefault(dd => dd.DedCode.Equals(deductionHistoryRow.DedCode))?.ContributionSource;
            }

            foreach (var ssnGroup in groupedEmployeeList)
            {
                // One record collects the whole SSN group and is added to the list only after the
                // group is done.
                MersRecord record = new();

                // ytdPreTax, ytdPostTax and payHours add up across every qualifying employee row
                // in the group.
                decimal? ytdPreTax = 0, ytdPostTax = 0, payHours = 0;
                // payPostTax adds up across the group as well, while matchingTotal,
                // nonMatchingTotal and payTotal are reassigned for each qualifying row, so the
                // last such row's values remain.
                decimal? payPostTax = 0, payTotal = 0, matchingTotal = 0, nonMatchingTotal = 0;
                // Set once any qualifying row in the group has status A; lets an active person
                // with zero contributions still be listed.
                var isActiveEmployee = false;

                // Employee data set calculation
                foreach (var emp in ssnGroup)
                {
                    // Check to make sure the employee should be calculated.
                    if (joinedDeductionAndEmployeeList.Any(ee => ee.Employee.EmpNbr.Equals(emp.EmpNbr)))
                    {
                        // Only employees with at least one active PrDeds row for a ticked
                        // deduction type are folded into the record.
                        if (!isActiveEmployee && string.Equals(emp.ActiveStatus, "A", StringComparison.OrdinalIgnoreCase))
                        {
                            isActiveEmployee = true;
                        }

                        // Employee data set calculation
                        record.FullName = emp.LastFirstFullName;

                        // Demographics are overwritten by each qualifying row, so the last
                        // qualifying row of the group supplies them.
                        record.FirstName = emp.FirstName;
                        record.LastName = emp.LastName;
                        record.MiddleName = emp.MI;
                        record.Gender = emp.Sex;
                        record.Address = emp.Address1;
                        record.Address2 = emp.Address2;
                        record.City = emp.City;
                        record.State = emp.State;
                        record.Zip = emp.ZipCode;
                        record.PhoneNumber = emp.PhoneNbr;
                        record.DateOfBirth = emp.DateOfBirth;
                        record.DateOfTermination = emp.TerminationDate;
                        record.EmailAddress = emp.Email;
                        record.SocialSecurityNumber = emp.SSN;
                        record.OriginalDateOfHire = emp.DateOfHire;

                        // Keeps the source PrFile row on the record.
                        record.PrFileRecord = emp;

                        // Set year-to-date hours and plan compensation
                        var empPaid = _paidPrsTable.Rows.FirstOrDefault(fd => string.Equals(fd.EmpNbr, emp.EmpNbr, StringComparison.CurrentCulture));
                        // YTD hours and compensation from the paid-PR sums; an employee without
                        // sums leaves whatever an earlier row in the group set.
                        if (empPaid is not null)
                        {
                            record.YTDHoursWorked = empPaid.Qty ?? 0.0m;
                            record.YTDPlanCompensation = empPaid.Amount ?? 0.0m;
                        }

                        // Every record gets the same check date, the latest calculated pay date.
                        record.CheckDate = maxPayDate;

                        // Status code by format: 457 uses 3 for terminated, 1 for active and 2
                        // otherwise; HCSP checks status M first, then T, A or I; other formats use
                        // T, A or I. Any termination date counts as terminated, so status A with a
                        // termination date gives 3 in the 457 format.
                        record.ParticipantStatus = SelectedMersFileFormat switch
                        {
                            3 => emp.TerminationDate is not null ? "3" : emp.ActiveStatus == "A" ? "1" : "2",
                            4 => emp.ActiveStatus == "M" ? "M" : emp.TerminationDate is not null ? "T" : emp.ActiveStatus == "A" ? "A" : "I",
                            _ => emp.TerminationDate is not null ? "T" : emp.ActiveStatus == "A" ? "A" : "I"
                        };

                        // Earnings rows for this employee number; Qty adds to pay-period hours and
                        // Amount to gross compensation across the group.
                        var empEarnings = _payrollEarningsTable.Rows.Where(eep => emp.EmpNbr.Equals(eep.EmpNbr)).ToList();

                        payHours = payHours!.Value + (empEarnings.Sum(th => th.Qty) ?? 0.0m);
                        payPostTax = payPostTax!.Value + (empEarnings.Sum(th => th.Amount) ?? 0.0m);

                        // Same pays-per-year mapping as in file creation, with B for any unlisted
                        // count.
                        record.PayFrequency = emp.AnnualNbrPays switch
                        {
                            52 => "W",
                            26 => "B", // Semi-monthly is not recognized, so biweekly is used
                            12 => "M",
                            6 => "S",
                            4 => "Q",
                            1 => "A",
                            _ => "B"
                        };

                        // Hourly by default; the rate goes out as the salary amount.
                        record.SalaryAmountQualifier = "H";
                        record.SalaryAmount = emp.Rate;

                        // Non-hourly pay codes take the frequency letter as qualifier and replace
                        // YTD hours with periods worked × multiplier × 40. Example: 12 pays and 3
                        // periods worked give 3 × 4 × 40 = 480.
                        if (!string.Equals(emp.PayCode, "H", StringComparison.OrdinalIgnoreCase))
                        {
                            int payPeriodsPerYear = emp.AnnualNbrPays switch
                            {
                                52 => 1,
                                26 => 2,
                                12 => 4,
                                6 => 26,
                                4 => 13,
                                1 => 52,
                                _ => 2,
                            };
                            record.SalaryAmountQualifier = record.PayFrequency;
                            record.YTDHoursWorked = (_periodsWorkedTable.Rows.FirstOrDefault(fd => string.Equals(fd.EmpNbr, emp.EmpNbr, StringComparison.CurrentCulture))?.NumofPayPeriods ?? 0) * payPeriodsPerYear * 40;
                        }

                        // A zip failing the US pattern, including an empty one, gives country code
                        // CA.
                        if (IsOutsideUS(emp.ZipCode ?? string.Empty))
                        {
                            record.CountryCode = "CA";
                        }

                        // Section for calculating and setting PostTax/PreTax in record object
                        var dhpre = _deductionHistoryPreTaxTable.Rows.Where(d => d.EmpNbr.Equals(emp.EmpNbr) && d.MersLoanPaymentFlag.Equals(false) && d.ContributionSource.Equals(0)).Sum(d => d.Amount ?? 0.0m);
                        // Contribution source 0 rows that are not loan payments are the employee's
                        // own contributions, added to the pre-tax or post-tax total according to
                        // the table they came from.
                        var dhpost = _deductionHistoryPostTaxTable.Rows.Where(d => d.EmpNbr.Equals(emp.EmpNbr) && d.MersLoanPaymentFlag.Equals(false) && d.ContributionSource.Equals(0)).Sum(d => d.Amount ?? 0.0m);

                        // Running totals across the group, since each employee number adds its own
                        // history.
                        ytdPreTax = ytdPreTax!.Value + dhpre;
                        ytdPostTax = ytdPostTax!.Value + dhpost;

                        // Source 3 rows give a matched employer amount of Amount × Param5 / 100 +
                        // Param3. Example: 200 with Param5 50 and Param3 10 gives 110.
                        var dhme1pre = _deductionHistoryPreTaxTable.Rows.Where(d => d.EmpNbr.Equals(emp.EmpNbr) && d.MersLoanPaymentFlag.Equals(false) && d.ContributionSource.Equals(3)).Select(ded => (((ded.Amount ?? 0) * ded.Param5) / 100) + ded.Param3).Sum();
                        var dhme1post = _deductionHistoryPostTaxTable.Rows.Where(d => d.EmpNbr.Equals(emp.EmpNbr) && d.MersLoanPaymentFlag.Equals(false) && d.ContributionSource.Equals(3)).Select(ded => (((ded.Amount ?? 0) * ded.Param5) / 100) + ded.Param3).Sum();
                        // The source 3 Amount itself also adds to the employee's pre-tax or
                        // post-tax total.
                        ytdPreTax = ytdPreTax!.Value + _deductionHistoryPreTaxTable.Rows.Where(d => d.EmpNbr.Equals(emp.EmpNbr) && d.MersLoanPaymentFlag.Equals(false) && d.ContributionSource.Equals(3)).Sum(d => d.Amount ?? 0.0m);
                        ytdPostTax = ytdPostTax!.Value + _deductionHistoryPostTaxTable.Rows.Where(d => d.EmpNbr.Equals(emp.EmpNbr) && d.MersLoanPaymentFlag.Equals(false) && d.ContributionSource.Equals(3)).Sum(d => d.Amount ?? 0.0m);

                        // Source 2 rows feed the non-matching employer total and source 1 rows the
                        // matching total.
                        var dhme2prefed = _deductionHistoryPreTaxTable.Rows.Where(d => d.EmpNbr.Equals(emp.EmpNbr) && d.MersLoanPaymentFlag.Equals(false) && d.ContributionSource.Equals(2)).Sum(d => d.Amount ?? 0.0m);
                        var dhme2postfed = _deductionHistoryPostTaxTable.Rows.Where(d => d.EmpNbr.Equals(emp.EmpNbr) && d.MersLoanPaymentFlag.Equals(false) && d.ContributionSource.Equals(2)).Sum(d => d.Amount ?? 0.0m);
                        var dhme2pre = _deductionHistoryPreTaxTable.Rows.Where(d => d.EmpNbr.Equals(emp.EmpNbr) && d.MersLoanPaymentFlag.Equals(false) && d.ContributionSource.Equals(1)).Sum(d => d.Amount ?? 0.0m);
                        var dhme2post = _deductionHistoryPostTaxTable.Rows.Where(d => d.EmpNbr.Equals(emp.EmpNbr) && d.MersLoanPaymentFlag.Equals(false) && d.ContributionSource.Equals(1)).Sum(d => d.Amount ?? 0.0m);
                        // Match is the source 3 computed amounts plus source 1, non-match is
                        // source 2, and payTotal is their sum. Example: 110 computed and 40 from
                        // source 1 give match 150; with 25 from source 2, payTotal is 175.
                        matchingTotal = dhme1post + dhme1pre + dhme2pre + dhme2post;
                        nonMatchingTotal = dhme2prefed + dhme2postfed;
                        payTotal = matchingTotal + nonMatchingTotal;

                        // Loan rows are those with MersLoanPaymentFlag true for this employee,
                        // from both tables, kept only when the employee's first joined PrDeds row
                        // has status A.
                        var loanDedHistListTotals = _deductionHistoryPostTaxTable.Rows.Where(dd => dd.MersLoanPaymentFlag.Equals(true) && dd.EmpNbr.Equals(emp.EmpNbr) && joinedDeductionAndEmployeeList.FirstOrDefault(ee => ee.Employee.EmpNbr.Equals(emp.EmpNbr))?.Employee.Status == "A");
                        var loanDedHistListTotalsPre = _deductionHistoryPreTaxTable.Rows.Where(dd => dd.MersLoanPaymentFlag.Equals(true) && dd.EmpNbr.Equals(emp.EmpNbr) && joinedDeductionAndEmployeeList.FirstOrDefault(ee => ee.Employee.EmpNbr.Equals(emp.EmpNbr))?.Employee.Status == "A");

                        // Post-tax loan rows come first in the combined list, then pre-tax ones.
                        var loanDedHistList = loanDedHistListTotals.ToList();
                        loanDedHistList.AddRange(loanDedHistListTotalsPre);

                        // Each distinct DedCode among the loan rows counts as one loan, in order
                        // of first appearance.
                        var grpLoanDedHistList = loanDedHistList.GroupBy(ee => ee.DedCode).ToList();

                        // Logic for checking the number of active loans
                        if (grpLoanDedHistList.Count > 2)
                        {
                            // More than two loans stops loan filling for this employee: a warning
                            // names the employee number and record.Clear() is called on the shared
                            // group record.
                            WpfMessageBox.Show(WpfWindow, "There are more than two active loan deductions for employee: " + emp.EmpNbr + ". " + Environment.NewLine + "There can only be two active loan deductions on an individual employee at the same time." + Environment.NewLine + "This employee will not be calculated until there are two or fewer active loan deductions.",
                                "Too many active loan deductions", icon: MessageBoxImage.Warning);
                            record.Clear();
                        }
                        else
                        {
                            // One loan: its number comes from SParam3 on the employee's PrDeds row
                            // for that code, and its amount is summed across all its history rows.
                            if (grpLoanDedHistList.Count >= 1)
                            {
                                record.LoanNumber1 = joinedDeductionAndEmployeeList.FirstOrDefault(ee => ee.Employee.EmpNbr.Equals(emp.EmpNbr) && ee.Deduction.DedCode.Equals(grpLoanDedHistList.First().Key))?.Employee.SParam3;

                                record.LoanAmount1 = grpLoanDedHistList.First().Sum(ee => ee.Amount);
                            }

                            // Exactly two loans: the first group fills slot 1 and the last group
                            // fills slot 2.
                            if (grpLoanDedHistList.Count > 1)
                            {
                                record.LoanNumber2 = joinedDeductionAndEmployeeList.FirstOrDefault(ee => ee.Employee.EmpNbr.Equals(emp.EmpNbr) && ee.Deduction.DedCode.Equals(grpLoanDedHistList.Last().Key))?.Employee.SParam3;
                                record.LoanAmount2 = grpLoanDedHistList.Last().Sum(ee => ee.Amount);
                            }
                        }
                    }
                }

                // Set employee totals for MERS grouped record
                if (!string.IsNullOrEmpty(record.SocialSecurityNumber))
                {
                    // Only records with an SSN are stored; the employer contribution amount is the
                    // sum of match and non-match.
                    record.EmployerContributionAmount = payTotal;
                    record.EmployerContributionAmountNonMatching = nonMatchingTotal;
                    record.EmployerContributionAmountMatching = matchingTotal;
                    record.PayPeriodHours = payHours;
                    record.GrossCompensation = payPostTax;
                    record.PostTaxContributionAmount = ytdPostTax;
                    record.PreTaxContributionAmount = ytdPreTax;

                    // This sum is used only to test for zero.
                    var contrTotal = record.EmployerContributionAmount + record.EmployerContributionAmountNonMatching + record.EmployerContributionAmountMatching +
                                     record.PostTaxContributionAmount + record.PreTaxContributionAmount;
                    // Records with no contributions are kept only for people with an active
                    // qualifying row.
                    if (contrTotal != 0 || isActiveEmployee)
                    {
                        CalculatedMersRecordList.Add(record);
                    }
                }
            }

            // Hidden on success here and in the catch on failure.
            HideBusy();
        }
        catch (Exception ex)
        {
            HideBusy();
            _logger?.LogError(ex, "There was an issue with calculating the MERS data.");
            WpfMessageBox.Show(WpfWindow, "There was an issue with calculating the MERS data. Please try again.", "Unable to Calculate", icon: MessageBoxImage.Error,
                exception: ex);
        }
    }

    /// <summary>
    /// Reloads the inputs for the chosen format and month: employees, active deduction lines, the
    /// format's deduction types and the month's payrolls, then restores the saved plan number and
    /// ticked deductions. It clears any earlier calculation, so a calculation must run again before
    /// a file is made.
    /// </summary>
    [RelayCommand]
    private async Task LoadPayrollDataAsync()
    {
        ShowBusy("Loading payroll data");

        var payrollGrid = WpfWindow as MersExportWindow;
        // Grid filters are cleared so the reloaded rows are all visible.
        payrollGrid?.payrollgrid.ClearFilters();
        payrollGrid?.dedcodegrid.ClearFilters();

        // The old results are dropped because they were built from the previous selection.
        CalculatedMersRecordList?.Clear();

        // Notifications stay off during the bulk reads and are turned back on once all four tables
        // are filled.
        _employeeTable.Rows.SuppressChangeNotifications = true;
        _employeeDeductionListTable.Rows.SuppressChangeNotifications = true;
        DeductionsTable.Rows.SuppressChangeNotifications = true;
        PayrollListTable.Rows.SuppressChangeNotifications = true;

        try
        {
            await _employeeTable.PrepareWahooQueryAndReadResults("select * from PrFile");
            await _employeeDeductionListTable.PrepareWahooQueryAndReadResults("select * from PrDeds where Status = 'A'");

            // Load the deduction codes for the selected MERS file format.
            await DeductionsTable.PrepareWahooQueryAndReadResults($"select * from {nameof(DedTypes)} where MersPlanID={SelectedMersFileFormat} order by DedCode");
            // Defaults a null MersLoanPaymentFlag to false so the calculation's loan and non-loan
            // filters can match the type, and marks each row Modified.
            foreach (var dedType in DeductionsTable.Rows)
            {
                dedType.MersLoanPaymentFlag ??= false;
                dedType.WahooModified = WahooRecordStatus.Modified;
            }

            // Load Payrolls
            await PayrollListTable.PrepareWahooQueryAndReadResults($"select * from PayrollInfoCalculation where PayDate >= '{new DateTime(SelectedYearNumber, SelectedMonthNumber, 1).Date:s}' " +
                                                                   $"and PayDate <= '{new DateTime(SelectedYearNumber, SelectedMonthNumber, DateTime.DaysInMonth(SelectedYearNumber, SelectedMonthNumber)):s}'");
            
            // The payroll query above spans day 1 through the last day of the chosen month, found
            // with DateTime.DaysInMonth, so February of a leap year runs to the 29th.
            DeductionsTable.Rows.SuppressChangeNotifications = false;
            PayrollListTable.Rows.SuppressChangeNotifications = false;
            _employeeTable.Rows.SuppressChangeNotifications = false;
            _employeeDeductionListTable.Rows.SuppressChangeNotifications = false;

            // Load stored markings if any exist for the last time this file format was used.
            var specFormat = SelectedMersFileFormat.ToString();
            // Restores the plan number saved under this format number, replacing the current entry
            // with whatever is returned.
            var specPlanNbr = await Galteza.Data.Controllers.NamedPairController.GetValue<string>(specFormat, "PlanNumber", await StaticData.CreateWahooConnection());
            MersPlanNumber = specPlanNbr;

            specFormat = SelectedMersFileFormat.ToString();
            // Ticked codes saved under the same format key, as a comma-joined list.
            var loads = await Galteza.Data.Controllers.NamedPairController.GetValue<string>(specFormat, "DeductionList", await StaticData.CreateWahooConnection());

            // Ticks each saved code that still exists among this format's types, compared exactly;
            // codes no longer present are ignored. Example: saved D1,D9 with only D1 loaded ticks
            // D1.
            if (loads is not null)
            {
                var splitLoads = loads.Split(',');
                for (int i = 0; i < splitLoads.Length; i++)
                {
                    var item = splitLoads[i];
                    var deduction = DeductionsTable.Rows.FirstOrDefault(ded => ded.DedCode.Equals(item));
                    if (deduction is not null)
                    {
                        deduction.IsSelectedForCalc = true;
                    }
                }
            }

            HideBusy();
        }
        catch (Exception ex)
        {
            HideBusy();
            _logger?.LogError(ex, "There was an issue with loading the payroll data.");
            WpfMessageBox.Show(WpfWindow, "There was an issue with loading the payroll data. Please try again.", "Unable to Load Payroll Data", icon: MessageBoxImage.Error, exception: ex);
        }
    }

    #region Helper Methods

    /// <summary>
    /// Name and number pair used by the month and year pickers.
    /// </summary>
    public class MonthType(string monthName, int monthNumber)
    {
        public string Name { get; set; } = monthName;
        public int Number { get; set; } = monthNumber;
    }

    /// <summary>
    /// True when the zip does not match five digits with an optional hyphen and four digits; 12345
    /// and 12345-6789 count as US, while an empty string or a letter-bearing postal code does not.
    /// </summary>
    private static bool IsOutsideUS(string zipCode) => !UsZipCodeRegex().IsMatch(zipCode);

    /// <summary>
    /// Source-generated regex anchored at both ends, so extra characters before or after the digits
    /// break the match.
    /// </summary>
    [GeneratedRegex(@"^\d{5}(?:-\d{4})?$")]
    private static partial Regex UsZipCodeRegex();

    /// <summary>
    /// Applies an Excel number format to each listed column index of a Syncfusion worksheet;
    /// returns at once when the sheet has no columns.
    /// </summary>
    private static void SetDateFormat(IWorksheet worksheet, IEnumerable<int> dateTimeColumns, string dateFormat = "YYYYMMDD")
    {
        if (worksheet.Columns.Length == 0)
        {
            return;
        }

        foreach (var dateColumn in dateTimeColumns)
        {
            worksheet.Columns[dateColumn].CellStyle.NumberFormat = dateFormat;
        }
    }

    #endregion

    #region To/From String Helper Functions

    /// <summary>
    /// Row shape for the periods-worked query; its property names match the query's aliases
    /// NumofPayPeriods and EmpNbr.
    /// </summary>
    public class PayrollsWorked : WahooRecord
    {
        public string EmpNbr { get; set; } = string.Empty;
        public int? NumofPayPeriods { get; set; }
    }
    /// <summary>
    /// Builds the same DC row as the format 1 projection in CreateMersPDIFileAsync, with
    /// TransferFlag N.
    /// </summary>
    private MersDefinedContributionRecordNew CreateDefinedContributionMersRecord(MersRecord defContribItem)
    {
        return new MersDefinedContributionRecordNew
        {
            PlanNumber = MersPlanNumber,
            EmployeeSSN = defContribItem.SocialSecurityNumber?.Replace("-", null),
            PayFrequency = defContribItem.PayFrequency,
            LastName = defContribItem.LastName,
            FirstName = defContribItem.FirstName,
            MiddleName = defContribItem.MiddleName,
            NameSuffix = string.Empty,
            DateOfBirth = defContribItem.DateOfBirth,
            Gender = defContribItem.Gender,
            AddressLine = defContribItem.Address,
            AddressLine2 = defContribItem.Address2,
            City = defContribItem.City,
            State = defContribItem.State,
            Zip = defContribItem.Zip,
            CountryCode = string.Empty,
            MobileNumber = defContribItem.PhoneNumber.FixPhone(),
            WorkEmailAddress = defContribItem.EmailAddress,
            HireDate = defContribItem.OriginalDateOfHire,
            TerminationDate = defContribItem.DateOfTermination,
            TerminationReasonCode = string.Empty,
            RehireDate = defContribItem.DateOfRehire,
            CheckDate = defContribItem.CheckDate,
            Amount1BTK02MandatoryPreTax = (defContribItem.PreTaxContributionAmount ?? 0).ToString("F2"),
            Amount2ATK02MandatoryAfterTax = (defContribItem.PostTaxContributionAmount ?? 0).ToString("F2"),
            Amount3ATK01VoluntaryAfterTax = "0.00",
            Amount4ERM01EmployerMatch = (defContribItem.EmployerContributionAmountMatching ?? 0).ToString("F2"),
            Amount5ERO01EmployerNonMatch = (defContribItem.EmployerContributionAmountNonMatching ?? 0).ToString("F2"),
            Amount6LON01LoanRepayments = ((defContribItem.LoanAmount1 ?? 0) + (defContribItem.LoanAmount2 ?? 0)).ToString("F2"),
            YTDHoursWorked = (int)Math.Round(defContribItem.YTDHoursWorked ?? 0, 0),
            YTDPlanCompensation = defContribItem.YTDPlanCompensation,
            SalaryAmount = defContribItem.SalaryAmount,
            SalaryAmountQualifier = defContribItem.SalaryAmountQualifier,
            ParticipationDate = defContribItem.DateOfEligibility,
            EligibilityCode = string.Empty,
            LOAReasonCode = string.Empty,
            LOAStartDate = null,
            LOAEndDate = null,
            TransferFlag = "N"
        };
    }
    /// <summary>
    /// Builds the same 457 row as the format 3 projection, with post-tax amounts in the Roth column
    /// and an empty TransferFlag.
    /// </summary>
    private Mers457RecordNew CreateMers457Record(MersRecord m457Item)
    {
        return new Mers457RecordNew
        {
            PlanNumber = MersPlanNumber,
            EmployeeSSN = m457Item.SocialSecurityNumber?.Replace("-", null),
            PayFrequency = m457Item.PayFrequency,
            LastName = m457Item.LastName,
            FirstName = m457Item.FirstName,
            MiddleName = m457Item.MiddleName,
            NameSuffix = string.Empty,
            DateOfBirth = m457Item.DateOfBirth,
            Gender = m457Item.Gender,
            AddressLine = m457Item.Address,
            AddressLine2 = m457Item.Address2,
            City = m457Item.City,
            State = m457Item.State,
            Zip = m457Item.Zip,
            CountryCode = string.Empty,
            MobileNumber = m457Item.PhoneNumber.FixPhone(),
            WorkEmailAddress = m457Item.EmailAddress,
            HireDate = m457Item.OriginalDateOfHire,
            TerminationDate = m457Item.DateOfTermination,
            TerminationReasonCode = string.Empty,
            RehireDate = m457Item.DateOfRehire,
            CheckDate = m457Item.CheckDate,
            Amount1BTK01EmployeePreTax = (m457Item.PreTaxContributionAmount ?? 0).ToString("F2"),
            Amount2RTH01EmployeeRoth = (m457Item.PostTaxContributionAmount ?? 0).ToString("F2"),
            Amount3ERM01EmployerMatch = (m457Item.EmployerContributionAmountMatching ?? 0).ToString("F2"),
            Amount4ERO01EmployerNonMatch = (m457Item.EmployerContributionAmountNonMatching ?? 0).ToString("F2"),
            Amount5LON01LoanRepayments = ((m457Item.LoanAmount1 ?? 0) + (m457Item.LoanAmount2 ?? 0)).ToString("F2"),
            YTDHoursWorked = (int)Math.Round(m457Item.YTDHoursWorked ?? 0),
            YTDPlanCompensation = m457Item.YTDPlanCompensation,
            SalaryAmount = m457Item.SalaryAmount,
            SalaryAmountQualifier = m457Item.SalaryAmountQualifier,
            ParticipationDate = m457Item.DateOfEligibility,
            EligibilityCode = string.Empty,
            LOAReasonCode = string.Empty,
            LOAStartDate = null,
            LOAEndDate = null,
            TransferFlag = string.Empty
        };
    }
    /// <summary>
    /// Builds the same HCSP row as the format 4 projection, with the combined employer contribution
    /// and converted leave conversions.
    /// </summary>
    private MersHcspRecordNew CreateHsaMersRecord(MersRecord hcspItem)
    {
        return new MersHcspRecordNew
        {
            PlanNumber = MersPlanNumber,
            EmployeeSSN = hcspItem.SocialSecurityNumber?.Replace("-", null),
            PayFrequency = hcspItem.PayFrequency,
            LastName = hcspItem.LastName,
            FirstName = hcspItem.FirstName,
            MiddleName = hcspItem.MiddleName,
            NameSuffix = string.Empty,
            DateOfBirth = hcspItem.DateOfBirth,
            Gender = hcspItem.Gender,
            AddressLine = hcspItem.Address,
            AddressLine2 = hcspItem.Address2,
            City = hcspItem.City,
            State = hcspItem.State,
            Zip = hcspItem.Zip,
            CountryCode = string.Empty,
            MobileNumber = hcspItem.PhoneNumber.FixPhone(),
            WorkEmailAddress = hcspItem.EmailAddress,
            HireDate = hcspItem.OriginalDateOfHire,
            TerminationDate = hcspItem.DateOfTermination,
            TerminationReasonCode = string.Empty,
            RehireDate = hcspItem.DateOfRehire,
            CheckDate = hcspItem.CheckDate,
            Amount1BTK02MandatoryPreTax = (hcspItem.PreTaxContributionAmount ?? 0).ToString("F2"),
            Amount2ERO01Employer = (hcspItem.EmployerContributionAmount ?? 0).ToString("F2"),
            Amount3BTK01LeaveConversion = Convert.ToDecimal(hcspItem.MedicalLeaveConversions ?? 0).ToString("F2"),
            YTDHoursWorked = (int)Math.Round(hcspItem.YTDHoursWorked ?? 0, 0),
            YTDPlanCompensation = hcspItem.YTDPlanCompensation,
            SalaryAmount = hcspItem.SalaryAmount,
            SalaryAmountQualifier = hcspItem.SalaryAmountQualifier,
            ParticipationDate = hcspItem.DateOfEligibility,
            EligibilityCode = string.Empty,
            TransferFlag = string.Empty
        };
    }

    #endregion
}
