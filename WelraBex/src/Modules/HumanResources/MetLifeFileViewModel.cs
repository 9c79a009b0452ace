/*
 * Builds a fixed-layout text export of employee leave, disability and absence coverage from
 * payroll data. It writes one header line, one detail line per selected employee, and a trailer
 * carrying the detail count. The command asks for a save path first, then calls LoadTables to
 * query the employee, supervisor and paid-quantity tables. FillEmployeeData then turns each loaded
 * employee row into a detail record, reading the paid-quantity tables for hours. All of these
 * steps share the view model's tables and MetLifeRecordList, so LoadTables must finish before
 * FillEmployeeData runs.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CogUiFramework.CogUiBase.WpfMessageBox;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Tables;
using WelraBex.Common;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using System.IO;
using System.Windows;
using WahooORM;

namespace WelraBex.Modules.HumanResources;

public partial class MetLifeFileViewModel : GaltezaBaseViewModel
{
    /// <summary>
    /// Optional logger: the parameterless constructor leaves it null, and every use goes through ?.
    /// so logging is simply skipped then.
    /// </summary>
    private readonly ILogger<MetLifeFileViewModel>? _logger;

    // MetLife File Header.
    [ObservableProperty]
    public partial int AccountNumber { get; set; } = 262885;

    /// <summary>
    /// Account number and name feed the header record, and the account number also feeds each
    /// detail record and the trailer.
    /// </summary>
    [ObservableProperty]
    public partial string AccountName { get; set; } = "Sample Road Agency";

    private const string ElbenoWorkEmail = "leave@employer.example";
    private const string ElbenoWorkPhone = "555-010-0199";

    /// <summary>
    /// Fixed approver ids written into every detail record; FillEmployeeData swaps their order for
    /// the one employee whose dash-stripped SSN equals the first id.
    /// </summary>
    private const string AbsenceApprovalId1 = "000000001";
    private const string AbsenceApprovalId2 = "000000002";

    /// <summary>
    /// What State the employee work at. 
    /// Probably Michigan as they should be broken out by state.
    /// </summary>
    [ObservableProperty]
    public partial string WorkState { get; set; } = "MI";

    /// <summary>
    /// True: Export employee changes from last export date.
    /// False: Export new employees.
    /// </summary>
    [ObservableProperty]
    public partial bool IsChangesOnly { get; set; }

    /// <summary>
    /// Rebuilt on each export; its count becomes the trailer's TotalRecordCount.
    /// </summary>
    [ObservableProperty]
    public partial ObservableCollection<MetLifeEmployeeDetailRecord>? MetLifeRecordList { get; set; } = [];

    [ObservableProperty]
    public partial SynchronizedObservableCollection<PayrollInfo>? PayrollInfoList { get; set; }

    [ObservableProperty]
    public partial int SelectedPayrollId { get; set; }

    [ObservableProperty]
    public partial DateTime SelectedDate { get; set; } = DateTime.Today;

    /// <summary>
    /// Query results reused across exports; the terminated rows are merged into _prFileTable before
    /// records are built.
    /// </summary>
    private readonly WahooTable<PrFileWSupervisors> _prFileTable = [];
    private readonly WahooTable<PrFileWSupervisors> _prFileTerminatedTable = [];
    private readonly WahooTable<GLTrans> _paidPrsTable = [];
    private readonly WahooTable<GLTrans> _weeklyPaidPrsTable = [];
    private readonly WahooTable<PrSupervisors> _supervisorsTable = [];

    /// <summary>
    /// Fallback start for short- and long-term disability coverage when the employee has no
    /// effective date, and the earliest possible absence-management start.
    /// </summary>
    private readonly DateOnly _dateBeganMetLife = new(2024, 2, 1);

    /// <summary>
    /// Chains to the parameterless constructor, then stores the logger.
    /// </summary>
    public MetLifeFileViewModel(ILogger<MetLifeFileViewModel>? logger) : this() => _logger = logger;

    public MetLifeFileViewModel()
    {
    }

    /// <summary>
    /// Free text field. Comma separated employee types to exclude from the export.
    /// </summary>
    [ObservableProperty]
    public partial string? ExcludedPayCodes { get; set; } = string.Empty;

    /// <summary>
    /// Names the file after SelectedDate in yyyyMMdd form; the dialog may still change the final
    /// path.
    /// </summary>
    [RelayCommand]
    private Task CreateMetLifeFileAsync() => GenerateFile($"MetLife_Elbeno_{SelectedDate:yyyyMMdd}");

    /// <summary>
    /// Create the export file
    /// </summary>
    /// <param name="fileName">Filename before extension.</param>
    private async Task GenerateFile(string fileName)
    {
        // Stops before any dialog or busy indicator when no name is given.
        if (string.IsNullOrEmpty(fileName))
        {
            WpfMessageBox.Show(WpfWindow, "No File Name Entered.", "No File Name");
            return;
        }

        try
        {
            // The busy indicator is hidden on both the success path and the cancel path, and with
            // HideBusy(true) in the catch block.
            ShowBusy("Please wait until the export is finished");

            var sfd = new SaveFileDialog()
            {
                Filter = "Text File (*.txt)|*.txt",
                FileName = fileName,
                ClientGuid = FileDialogGuids.MetLife
            };

            // Nothing is queried or written if the user cancels the dialog.
            if (sfd.ShowDialog() == true)
            {
                // Cleared first so a second export does not append to the previous run's records.
                MetLifeRecordList = [];

                await LoadTables();
                // Must follow LoadTables, because it reads all the loaded tables.
                FillEmployeeData();

                // Create header record
                var transmissionHeaderRecord = new MetLifeHeaderRecord
                {
                    UisCustomerNumber = AccountNumber,
                    DateFileCreated = DateOnly.FromDateTime(SelectedDate),
                    EmployerName = AccountName,
                    ChangesOnlyIndicator = IsChangesOnly
                };

                // Trailer Record
                var transmissionTrailerRecord = new MetLifeTrailerRecord
                {
                    UisCustomerNumber = AccountNumber,
                    TotalRecordCount = MetLifeRecordList.Count
                };

                // Combine text
                var toWrite = new System.Text.StringBuilder();

                // The header comes before every detail line and the trailer after them. The
                // trailer's count covers detail lines only, not the header or trailer.
                toWrite.AppendLine(transmissionHeaderRecord.ToString());

                foreach (var f in MetLifeRecordList)
                {
                    toWrite.AppendLine(f.ToString());
                }

                toWrite.AppendLine(transmissionTrailerRecord.ToString());

                // Overwrites any existing file at the chosen path with the whole buffered text in
                // one write.
                await File.WriteAllTextAsync(sfd.FileName, toWrite.ToString());

                WpfMessageBox.Show(WpfWindow, "File exported successfully.", "Export Successful");
            }

            HideBusy();
        }
        catch (Exception ex)
        {
            // Any failure in loading, record building or writing ends here, including the generic
            // exception that LoadTables throws.
            HideBusy(true);

            _logger?.LogError(ex, "There was an issue with the MetLife export.");
            WpfMessageBox.Show(WpfWindow, "There was an issue with the MetLife export. Please try again.", "Export Error", MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);
        }
    }

    private async Task LoadTables()
    {
        // Turns the free-text list into a quoted SQL IN list. For example, " t, x'y " becomes
        // "T,X'Y" once whitespace is removed. Doubling the quote gives "T,X''Y", and splitting at
        // the comma gives "T','X''Y". The result is finally wrapped as 'Z','R','T','X''Y'.
        var excl = ExcludedPayCodes?.ToUpper();

        if (!string.IsNullOrEmpty(excl))
        {
            excl = WhiteSpaceRegex().Replace(excl, string.Empty);
            excl = excl.Replace("'", "''");
            excl = excl.Replace(",", "','");
        }

        // Types Z and R are always excluded, whether or not the user lists any codes.
        if (!string.IsNullOrEmpty(excl))
        {
            excl = @"'Z','R','" + excl + @"'";
        }
        else
        {
            excl = @"'Z','R'";
        }

        try
        {
            // Notifications are turned off while rows load and turned back on afterwards.
            this.WahooTableConfiguration(_prFileTable);
            _prFileTable.Rows.SuppressChangeNotifications = true;
            // Active employees of any type not excluded, who are either not terminated or
            // terminated after SelectedDate, joined to their department name.
            await _prFileTable.PrepareWahooQueryAndReadResults($"SELECT *, Departments.Name AS DeptName FROM prfile LEFT JOIN Departments on prfile.DeptNbr = Departments.DeptNbr " +
                $"WHERE Type NOT IN ({excl}) AND ActiveStatus='A' AND (TerminationDate IS NULL OR TerminationDate > '{SelectedDate:s}') ORDER BY EmpNbr");
            _prFileTable.Rows.SuppressChangeNotifications = false;

            this.WahooTableConfiguration(_prFileTerminatedTable);
            _prFileTerminatedTable.Rows.SuppressChangeNotifications = true;
            // Employees terminated in the 30 days up to SelectedDate whose termination is
            // unreported or was reported on SelectedDate. This query applies no type or
            // active-status filter. Because its termination range ends at SelectedDate and the
            // active query needs a later date, the two row sets do not overlap.
            await _prFileTerminatedTable.PrepareWahooQueryAndReadResults($"SELECT *, Departments.Name AS DeptName FROM prfile LEFT JOIN Departments on prfile.DeptNbr = Departments.DeptNbr " +
                $"WHERE TerminationDate >= '{SelectedDate.AddDays(-30):yyyyMMdd}' AND TerminationDate <= '{SelectedDate:s}' AND " +
                $"(FmlaTerminationReported IS NULL OR FmlaTerminationReported = '{SelectedDate:s}') ORDER BY EmpNbr");
            _prFileTerminatedTable.Rows.SuppressChangeNotifications = false;

            // Terminated rows are appended after the active ones, so each group stays sorted by
            // EmpNbr but the combined list is not.
            _prFileTable.Rows.AddRange(_prFileTerminatedTable.Rows);

            this.WahooTableConfiguration(_supervisorsTable);
            _supervisorsTable.Rows.SuppressChangeNotifications = true;
            await _supervisorsTable.PrepareWahooQueryAndReadResults($"Select * from PrSupervisors");
            _supervisorsTable.Rows.SuppressChangeNotifications = false;

            this.WahooTableConfiguration(_paidPrsTable);
            _paidPrsTable.Rows.SuppressChangeNotifications = true;
            // One summed quantity per employee over the 12 months ending on SelectedDate; the
            // window excludes its start date and includes SelectedDate.
            await _paidPrsTable.PrepareWahooQueryAndReadResults($"select EmpNbr, sum(Qty) as Qty from GLTransPaidPRs where EffDate > '{SelectedDate.AddMonths(-12):yyyyMMdd}' AND EffDate <= '{SelectedDate:yyyyMMdd}' group by EmpNbr");
            _paidPrsTable.Rows.SuppressChangeNotifications = false;

            this.WahooTableConfiguration(_weeklyPaidPrsTable);
            _weeklyPaidPrsTable.Rows.SuppressChangeNotifications = true;
            // This query keeps per-date quantities so FillEmployeeData can pick out a single week.
            // Quantities on the same date for one employee are summed into one row.
            await _weeklyPaidPrsTable.PrepareWahooQueryAndReadResults($"select EmpNbr, sum(Qty) as Qty, EffDate from GLTransPaidPRs where EffDate > '{SelectedDate.AddMonths(-12):yyyyMMdd}' AND EffDate <= '{SelectedDate:yyyyMMdd}' group by EmpNbr, EffDate");
            _paidPrsTable.Rows.SuppressChangeNotifications = false;
        }
        catch
        {
            // Replaces any database error with a user-facing message, which GenerateFile's catch
            // then logs and shows.
            throw new Exception("There was an issue accessing the database. Please check the submitted values and try again.");
        }
    }

    private void FillEmployeeData()
    {
        foreach (var row in _prFileTable.Rows)
        {
            // Finds the latest Friday strictly before SelectedDate. Going back seven days and
            // walking forward can only land between SelectedDate minus 7 and minus 1. For example,
            // a Wednesday SelectedDate goes back to the prior Wednesday, then forward two days to
            // that week's Friday. If SelectedDate is itself a Friday, the result is the previous
            // Friday.
            var adjustedEndDate = SelectedDate.AddDays(-7);
            while (adjustedEndDate.DayOfWeek != DayOfWeek.Friday)
            {
                adjustedEndDate = adjustedEndDate.AddDays(1);
            }

            // Monday of that same week, so the window covers Monday to Friday inclusive.
            var adjustedStartDate = adjustedEndDate.AddDays(-4);

            // Sums this employee's daily rows in that week, matching employee numbers without
            // regard to case. Missing quantities count as zero, and the int cast drops the
            // fraction, so 38.75 becomes 38.
            var weeksHours = (int)_weeklyPaidPrsTable.Rows
                .Where(rw => rw.EffDate >= adjustedStartDate && rw.EffDate <= adjustedEndDate && string.Equals(rw.EmpNbr, row.EmpNbr, StringComparison.OrdinalIgnoreCase))
                .Sum(rw => rw.Qty ?? 0);

            // Marital status is case-sensitive here: only S, M or H pass through, and anything
            // else, including lowercase m, becomes U.
            List<string> validStatuses = ["S", "M", "H"];

            // Keeps the employee whose SSN matches the first approver id from being listed as
            // their own first approver, by swapping the two ids.
            if (string.Equals(FormatSsn(row.SSN), AbsenceApprovalId1, StringComparison.OrdinalIgnoreCase))
            {
                row.PrimarySupervisorNbr = AbsenceApprovalId2;
                row.SecondarySupervisorNbr = AbsenceApprovalId1;
            }
            else
            {
                row.PrimarySupervisorNbr = AbsenceApprovalId1;
                row.SecondarySupervisorNbr = AbsenceApprovalId2;
            }

            // Salary is annual pay in cents, built from the rate, scheduled hours and 52 weeks.
            // The salary date is the last raise date, or the hire date when no raise is recorded.
            // Disability stop dates stay null when none is recorded. The federal tax code passes
            // any non-empty marital status through unchanged, unlike MaritalStatus.
            var employeeDetail = new MetLifeEmployeeDetailRecord
            {
                CustomerNumber = AccountNumber,
                Ssn = FormatSsn(row.SSN),
                PersonnelId = row.EmpNbr,
                RelationshipCode = 0,
                LastName = FormatName(row.LastName),
                FirstName = FormatName(row.FirstName),
                Birthdate = GetDate(row.DateOfBirth),
                MaritalStatus = string.IsNullOrEmpty(row.MaritalStatus) || !validStatuses.Contains(row.MaritalStatus) ?
                    "U" :
                    row.MaritalStatus,
                Sex = row.Sex?.ToUpper(),
                EmploymentDate = GetDate(row.DateOfHire),
                MailingAddressLine1 = row.Address1,
                MailingCity = row.City,
                MailingState = row.State?.ToUpper(),
                MailingZip = FormatZip(row.ZipCode),
                WorkState = WorkState,
                FedMaritalTaxCode = string.IsNullOrEmpty(row.MaritalStatus) ? "U" : row.MaritalStatus,
                WorkStatusCode = GetWorkStatusCode(row),
                SalaryAmount = GetEarnings(row.Rate, row.IsFullTime == true, false),
                SalaryMode = "Y",
                SalaryEffDate = row.DateOfLastRaise is null ? GetDate(row.DateOfHire) : GetDate(row.DateOfLastRaise),
                WeeklyScheduledWorkHours = GetScheduledHours(row.IsFullTime == true),
                StdCoverage = "ST",
                StdCoverageStartDate = GetDate(row.StdEffectiveDate) ?? _dateBeganMetLife,
                StdCoverageStopDate = GetDate(row.StdTerminationDate),
                StdReportNumber = 321255,
                StdSubCode = 21,
                StdSubPoint = "0001",
                LtdCoverage = "LT",
                LtdCoverageStartDate = GetDate(row.LtdEffectiveDate) ?? _dateBeganMetLife,
                LtdCoverageStopDate = GetDate(row.LtdTerminationDate),
                LtdReportNumber = 262885,
                LtdSubCode = 21,
                LtdSubPoint = "0001",
                JobStatusCode = row.IsFullTime == true ? "F" : "P",
                HoursWorkedInPast12Months = GetHoursWorked(row.EmpNbr),
                AbsenceManagementCoverage = "AM",
                AbsenceManagementCoverageStartDate = GetAbsenceManagementStartDate(_dateBeganMetLife, GetDate(row.DateOfHire)),
                AbsenceManagementCoverageStopDate = GetDate(row.TerminationDate),
                AbsenceManagementReportNumber = 321254,
                AbsenceManagementSubCode = 21,
                AbsenceManagementSubPoint = "0001",
                OriginalHireDate = GetDate(row.DateOfHire),
                RegularOrTemporary = GetEmploymentType(row),
                WorkPhone = FormatPhoneNumber(ElbenoWorkPhone),
                WorkEmail = ElbenoWorkEmail,
                ActualWeeklyHoursWorked = weeksHours,
                LeaveAbsence1ApproverId = row.PrimarySupervisorNbr ?? string.Empty,
                LeaveAbsence1ApprovalFlowType = "APPROVER1",
                LeaveAbsence1ApprovalFlowLevel = 1,
                LeaveAbsence2ApproverId = row.SecondarySupervisorNbr ?? string.Empty,
                LeaveAbsence2ApprovalFlowType = "APPROVER2",
                LeaveAbsence2ApprovalFlowLevel = 2
            };

            // MetLifeRecordList was set to an empty collection in GenerateFile just before this
            // runs.
            MetLifeRecordList?.Add(employeeDetail);
        }
    }

    /// <summary>
    /// Arms are checked in order, so an employee with both a retirement date and a termination date
    /// gets R.
    /// </summary>
    private static string GetWorkStatusCode(PrFile empFile) => empFile switch
    {
        { RetiredDate: not null } => "R",
        { TerminationDate: not null } => "T",
        _ => "A"
    };

    /// <summary>
    /// The later of the program start and the hire date. When the hire date is null the comparison
    /// is false, so the program start is used.
    /// </summary>
    private static DateOnly? GetAbsenceManagementStartDate(DateOnly? dateBeganMetLife, DateOnly? empHireDate) =>
        empHireDate > dateBeganMetLife ? empHireDate : dateBeganMetLife;

    /// <summary>
    /// A null SeasonalFlag counts as false, giving R.
    /// </summary>
    private static string GetEmploymentType(PrFile empFile) => empFile.SeasonalFlag.GetValueOrDefault() ? "S" : "R";

    private static DateOnly? GetDate(DateTime? dt) => dt is null ? null : DateOnly.FromDateTime(dt.GetValueOrDefault());

    private static int GetScheduledHours(bool isFullTime) => isFullTime ? 40 : 24;

    /// <summary>
    /// With round false the annual amount is returned in cents. A rate of 20 full-time gives 20 ×
    /// 40 × 52 = 41600, returned as 4160000; part-time at 24 hours gives 24960, returned as
    /// 2496000. A null rate counts as zero.
    /// </summary>
    private static int GetEarnings(decimal? rate, bool isFullTime, bool round)
    {
        var earnings = rate!.GetValueOrDefault() * GetScheduledHours(isFullTime) * 52;

        return round ? (int)Math.Round(earnings, MidpointRounding.AwayFromZero) : (int)(earnings * 100);
    }

    /// <summary>
    /// Unlike the weekly lookup, this matches employee numbers with exact, case-sensitive equality.
    /// An employee with no paid rows gets 0, and halves round up, so 1039.5 becomes 1040.
    /// </summary>
    private int GetHoursWorked(string empNbr)
    {
        var firstFile = _paidPrsTable.Rows.FirstOrDefault(fd => fd.EmpNbr == empNbr);
        var qty = firstFile?.Qty;

        return (int)Math.Round(qty.GetValueOrDefault(), MidpointRounding.AwayFromZero);
    }

    /// <summary>
    /// Only dashes and parentheses are removed; spaces and other characters stay, and an empty
    /// input gives null.
    /// </summary>
    private static string? FormatPhoneNumber(string? phoneNumber)
    {
        if (!string.IsNullOrEmpty(phoneNumber))
        {
            phoneNumber = phoneNumber.Replace(@"-", string.Empty);
            phoneNumber = phoneNumber.Replace(@"(", string.Empty);
            phoneNumber = phoneNumber.Replace(@")", string.Empty);

            return phoneNumber;
        }

        return null;
    }

    /// <summary>
    /// Capitalises only the first character and lowercases the rest, so "sMITH" becomes "Smith".
    /// </summary>
    private static string FormatName(string? name)
    {
        if (!string.IsNullOrEmpty(name))
        {
            return char.ToUpper(name[0]) + name.Substring(1).ToLower();
        }

        return string.Empty;
    }

    private static string FormatSsn(string? ssn)
    {
        if (!string.IsNullOrEmpty(ssn))
        {
            ssn = ssn.Replace("-", string.Empty);

            return ssn;
        }

        return string.Empty;
    }

    /// <summary>
    /// Values of five characters or fewer are returned unchanged. Longer values lose their dash
    /// only if nine digits remain, so "12345-6789" becomes "123456789" while a seven-character
    /// value is kept as entered.
    /// </summary>
    private static string FormatZip(string? zip)
    {
        if (string.IsNullOrEmpty(zip))
        {
            return string.Empty;
        }

        if (zip.Length <= 5)
        {
            return zip;
        }

        var digits = zip.Replace("-", string.Empty);
        return digits.Length == 9 ? digits : zip;
    }

    /// <summary>
    /// Runs the base load step; any failure is logged and shown instead of being thrown to the
    /// caller.
    /// </summary>
    public override async Task OnLoadedAsync(object? passed)
    {
        try
        {
            await base.OnLoadedAsync(passed);

            ShowBusy("Loading MetLife");
            HideBusy();
        }
        catch (Exception ex)
        {
            HideBusy(true);

            _logger?.LogError(ex, "Unable to load MetLife Export File.");
            WpfMessageBox.Show(WpfWindow, "Unable to load MetLife Export File.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);
        }
    }

    /// <summary>
    /// Matches any single whitespace character, so LoadTables strips every space, tab and line
    /// break from the exclusion list.
    /// </summary>
    [GeneratedRegex(@"\s")]
    private static partial Regex WhiteSpaceRegex();

    /// <summary>
    /// Employee row with two approver-id fields that FillEmployeeData fills in before building each
    /// record.
    /// </summary>
    public class PrFileWSupervisors : PrFile
    {
        [WahooIgnore]
        public string? PrimarySupervisorNbr { get; set; }

        [WahooIgnore]
        public string? SecondarySupervisorNbr { get; set; }
    }
}
