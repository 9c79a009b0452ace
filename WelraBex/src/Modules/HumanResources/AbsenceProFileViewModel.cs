/*
 * Builds an employee absence export as an .xlsx workbook. A save dialog picks the target file,
 * then three queries load active employees, recently terminated employees not yet reported, and
 * each employee's paid hours over the past twelve months. Each loaded employee row becomes one
 * formatted record. While records are built, terminated rows are stamped with the selected date,
 * and the employee table is written back only when a stamp was made. Company values are created on
 * load and copied into the account properties that the records use.
 */
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using Galteza.Data.Common;
using Galteza.Data.Tables;
using WelraBex.Common;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using WahooORM;

namespace WelraBex.Modules.HumanResources;

public partial class AbsenceProFileViewModel : GaltezaBaseViewModel
{
   /// <summary>
   /// Null when the parameterless constructor is used, which is why each logging call goes through
   /// ?.
   /// </summary>
   private readonly ILogger<AbsenceProFileViewModel>? _logger;
   /// <summary>
   /// Holds the active employees plus the appended terminated ones; FillEmployeeData walks its
   /// rows, and UpdateAsync saves its changes.
   /// </summary>
   private readonly WahooTable<PrFile> _prFileTable = [];
   /// <summary>
   /// Only a staging result: its rows are copied into _prFileTable right after loading.
   /// </summary>
   private readonly WahooTable<PrFile> _prFileTerminatedTable = [];
   /// <summary>
   /// One row per employee with EmpNbr and the summed Qty of paid payroll entries in the
   /// twelve-month window.
   /// </summary>
   private readonly WahooTable<GLTrans> _paidPrsTable = [];

   [ObservableProperty] private ObservableCollection<AbsenceProRecord> _absenceProRecordList = [];
   [ObservableProperty] private SynchronizedObservableCollection<PayrollInfo> _payrollInfoList = [];
   [ObservableProperty] private AbsenceProCompanyData _companyData = default!;
   [ObservableProperty] private int _selectedPayrollId;
   [ObservableProperty] private DateTime _selectedDate = DateTime.Today;
   [ObservableProperty] private int _accountNumber;
   [ObservableProperty] private string _accountName = string.Empty;
   /// <summary>
   /// Comma-separated pay type codes typed by the user; LoadTables turns them into a SQL IN list.
   /// </summary>
   [ObservableProperty] private string _excludedPayCodes = string.Empty;
   /// <summary>
   /// Set by GetTerminationDate when a record carries a termination date; GenerateFile reads it to
   /// decide whether to save the employee table.
   /// </summary>
   public bool TerminationRecordsReported { get; set; }

   #region Constructors

   public AbsenceProFileViewModel()
   {
   }

   public AbsenceProFileViewModel(ILogger<AbsenceProFileViewModel> logger) : this()
   {
      _logger = logger;
   }

   #endregion Constructors

   #region Private Members 

   /// <summary>
   /// The test and regular exports differ only by the TEST marker in the suggested file name; the
   /// date part is SelectedDate formatted as yyyyMMdd.
   /// </summary>
   [RelayCommand]
   private Task CreateAbsenceProTestFileAsync() => GenerateFile(fileName: $"Compsych_{CompanyData?.CompanyName}_TEST_{SelectedDate:yyyyMMdd}");

   [RelayCommand]
   private Task CreateAbsenceProFileAsync() => GenerateFile(fileName: $"Compsych_{CompanyData?.CompanyName}_{SelectedDate:yyyyMMdd}");

   private async Task GenerateFile(string fileName)
   {
      if (string.IsNullOrEmpty(fileName))
      {
         _ = CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow, messageBoxText: " No File Name Entered.", caption: "No File Name");
         return;
      }

      try
      {
         ShowBusy("Please wait until the export is finished");

         SaveFileDialog sfd = new()
         {
            Filter = $"Excel file (*.xlsx)|*.xlsx",
            FileName = fileName,
            ClientGuid = FileDialogGuids.AbsencePro
         };

         if (sfd.ShowDialog().GetValueOrDefault())
         {
            // A fresh list each run keeps records from an earlier export out of this file.
            AbsenceProRecordList = [];
            // Loading must finish first, because building the records reads all three tables.
            await LoadTables();
            await FillEmployeeData();

            // Saves the FmlaTerminationReported stamps made during FillEmployeeData; the stamped
            // terminated rows were appended to _prFileTable, so they are part of this update.
            if (TerminationRecordsReported)
               await _prFileTable.UpdateAsync();

            ExcelExport.WriteAbsenceProExcelFile(AbsenceProRecordList, ExcelFileType.Xlsx, filePath: sfd.FileName);

            _ = CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow, messageBoxText: $"File exported successfully.",
               caption: "Export Successful");
         }

         HideBusy();
      }
      catch (Exception ex)
      {
         HideBusy(true);
         _logger?.LogError(exception: ex, message: "There was an issue with the AbsencePro export.");
         _ = CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow, messageBoxText: $"There was an issue with the AbsencePro export. Please try again.",
            caption: "Export Error", icon: MessageBoxImage.Error, ex: ex);
      }
   }

   /// <summary>
   /// Builds the excluded-type list. For example, "a, b" becomes "A, B", then "A,B" once whitespace
   /// is removed, then "A','B", and finally "'Z','A','B'"; empty or null input gives just "'Z'".
   /// </summary>
   private async Task LoadTables()
   {
      string? excludedCodes = ExcludedPayCodes?.ToUpper();
      excludedCodes = WhitespaceRegex().Replace(excludedCodes ?? string.Empty, "");
      // Doubling single quotes keeps a quote typed inside a code from ending the SQL string
      // literal.
      excludedCodes = excludedCodes.Replace("'", "''");
      excludedCodes = excludedCodes.Replace(",", "','");

      // Always exclude the Z codes
      excludedCodes = excludedCodes.Length > 0 ? "'Z','" + excludedCodes + "'" : "'Z'";

      try
      {
         WahooTableConfiguration(_prFileTable);
         _prFileTable.Rows.SuppressChangeNotifications = true;
         // Active employees are those whose type is not excluded, whose status is 'A', and who are
         // not terminated by SelectedDate. The LEFT JOIN keeps employees without a matching
         // department, and their DeptName is then null.
         await _prFileTable.PrepareWahooQueryAndReadResults(
            tableSql: $"SELECT *, Departments.Name AS DeptName FROM prfile LEFT JOIN Departments on prfile.DeptNbr = Departments.DeptNbr " +
                      $"WHERE Type NOT IN ({excludedCodes}) AND ActiveStatus='A' AND (TerminationDate IS NULL OR TerminationDate > '{SelectedDate:s}') ORDER BY EmpNbr");
         _prFileTable.Rows.SuppressChangeNotifications = false;

         WahooTableConfiguration(_prFileTerminatedTable);
         _prFileTerminatedTable.Rows.SuppressChangeNotifications = true;
         // Selects terminations from 30 days before SelectedDate up to and including it, limited
         // to rows not yet reported or reported on this same date. An export repeated for the same
         // date therefore includes them again, while a row stamped with a different date is left
         // out.
         await _prFileTerminatedTable.PrepareWahooQueryAndReadResults(
            tableSql: $"SELECT *, Departments.Name AS DeptName FROM prfile LEFT JOIN Departments on prfile.DeptNbr = Departments.DeptNbr " +
                      $"WHERE TerminationDate >= '{SelectedDate.AddDays(-30).ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' AND " +
                      $"TerminationDate <= '{SelectedDate:s}' AND " +
                      $"(FmlaTerminationReported IS NULL OR FmlaTerminationReported = '{SelectedDate:s}') ORDER BY EmpNbr");
         _prFileTerminatedTable.Rows.SuppressChangeNotifications = false;
         // The two queries' TerminationDate conditions exclude each other, so no employee appears
         // twice; the sheet lists active employees sorted by EmpNbr, followed by terminated ones
         // sorted by EmpNbr.
         _prFileTable.Rows.AddRange(_prFileTerminatedTable.Rows);

         WahooTableConfiguration(_paidPrsTable);
         _paidPrsTable.Rows.SuppressChangeNotifications = true;
         // The window is more than 12 months before SelectedDate and up to and including
         // SelectedDate, so the start day itself is not counted.
         await _paidPrsTable.PrepareWahooQueryAndReadResults(
            tableSql:
            $"select EmpNbr, sum(Qty) as Qty from GLTransPaidPRs where EffDate > '{SelectedDate.AddMonths(-12).ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' AND EffDate <= '{SelectedDate.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' group by EmpNbr");
         _paidPrsTable.Rows.SuppressChangeNotifications = false;
      }
      catch (Exception)
      {
         // Any database failure surfaces as this generic message; GenerateFile logs and shows only
         // this exception.
         throw new Exception("There was an issue accessing the database. Please check the submitted values and try again.");
      }
   }

   /// <summary>
   /// Produces one record per employee row, in row order. The spouse lookup is awaited inside the
   /// initializer, so each row with a spouse costs one extra database round trip.
   /// </summary>
   private async Task FillEmployeeData()
   {
      foreach (PrFile? row in _prFileTable.Rows)
      {
         // Null flags fall to the second choice: FmlaExempt null gives Nonexempt, and IsFullTime
         // null gives P with 24 hours and 3 days.
         AbsenceProRecord empData = new()
         {
            AccountNumber = AccountNumber,
            AccountName = AccountName,
            EmpNbr = row.EmpNbr,
            EmpSsn = FormatSsn(row.SSN),
            FirstName = FormatName(row.FirstName),
            MiddleInitial = row.MI?.ToUpper(),
            LastName = FormatName(row.LastName),
            HomeAddressLine1 = row.Address1,
            HomeAddressLine2 = row.Address2,
            HomeCity = row.City,
            HomeState = row.State?.ToUpper(),
            HomeZip = FormatZip(row.ZipCode),
            HomeCountry = "USA",
            PrimaryPhone = FormatPhoneNumber(row.PhoneNbr),
            Gender = FormatGender(row.Sex?.ToUpper()),
            DOB = GetDate(row.DateOfBirth),
            WorkCity = CompanyData?.WorkCity,
            WorkState = CompanyData?.WorkState,
            BusinessUnit = row.DeptName,
            Organization = CompanyData?.EmpGroup7,
            EmployeeGroup1 = row.FmlaExempt.GetValueOrDefault() ? "Exempt" : "Nonexempt",
            EmployeeGroup2 = FormatPayType(row.PayCode),
            EmployeeGroup3 = row.UnionName,
            EmployeeGroup7 = CompanyData?.Organization,
            FullTimePartTimeStatus = row.IsFullTime.GetValueOrDefault() ? "F" : "P",
            HireDate = GetDate(row.DateOfHire),
            TerminationDate = GetTerminationDate(row),
            HoursWorkedPrev12Months = GetHoursWorked(row.EmpNbr),
            JobTitle = FormatJobTitle(row.JobDesc),
            ScheduledHoursPerWeek = GetScheduledHours(row.IsFullTime.GetValueOrDefault()),
            ScheduledDaysPerWeek = GetScheduledDays(row.IsFullTime.GetValueOrDefault()),
            SpouseEmployed = row.SpouseEmployeeNbr is null ? "No" : "Yes",
            SpouseEmpNbr = await GetSpouseEmpNumber(row.SpouseEmployeeNbr),
            StdEarnings = GetStdEarnings(row.Rate, row.IsFullTime.GetValueOrDefault()),
            StdEligibilityDate = row.HasStdPolicy.GetValueOrDefault() is false || row.StdEffectiveDate is null
               ? null
               : GetDate(row.StdEffectiveDate),
            LtdEligibilityDate = row.HasLtdPolicy.GetValueOrDefault() is false || row.LtdEffectiveDate is null
               ? null
               : GetDate(row.LtdEffectiveDate)
         };

         AbsenceProRecordList?.Add(empData);
      }
   }

   /// <summary>
   /// Keeps only the calendar date and drops the time of day.
   /// </summary>
   private static DateOnly? GetDate(DateTime? dt)
   {
      return dt.HasValue ? new DateOnly(dt.GetValueOrDefault().Year, dt.GetValueOrDefault().Month, dt.GetValueOrDefault().Day) : null;
   }

   /// <summary>
   /// Also mutates the row, and so marks it for write-back. Active rows never qualify, because
   /// their TerminationDate is null or after SelectedDate.
   /// </summary>
   private DateOnly? GetTerminationDate(PrFile empRecord)
   {
      if (empRecord.TerminationDate.HasValue && empRecord.TerminationDate <= SelectedDate)
      {
         // Set the FmlaTerminationReported on the terminated employee
         empRecord.FmlaTerminationReported = SelectedDate.Date;

         TerminationRecordsReported = true;
         return GetDate(empRecord.TerminationDate);
      }

      return null;
   }

   /// <summary>
   /// Resolves the spouse's PrFileId to the spouse's EmpNbr; a null id skips the query and returns
   /// null.
   /// </summary>
   private async Task<string?> GetSpouseEmpNumber(int? spouseEmpId)
   {
      return spouseEmpId is not null
         ? await WahooConnection.ExecuteScalerAsync<string>($"SELECT EmpNbr FROM PrFile WHERE PrFileId = {spouseEmpId}")
         : null;
   }

   private static decimal GetScheduledHours(bool isFullTime)
   {
      return isFullTime ? 40m : 24m;
   }

   private static decimal? GetStdEarnings(decimal? rate, bool isFullTime)
   {
      return rate is null ? null : rate * GetScheduledHours(isFullTime) * 52;
   }

   private static int GetScheduledDays(bool isFullTime)
   {
      return isFullTime ? 5 : 3;
   }

   /// <summary>
   /// Employees with no paid entries in the window get null rather than zero.
   /// </summary>
   private decimal? GetHoursWorked(string empNbr)
   {
      return _paidPrsTable.Rows.FirstOrDefault(fd => fd.EmpNbr == empNbr)?.Qty;
   }

   /// <summary>
   /// Only -, ( and ) are stripped. "(555)123-4567" becomes "5551234567" and then "555-123-4567".
   /// Fewer than ten characters are returned unformatted, and characters past the tenth are
   /// dropped.
   /// </summary>
   private static string FormatPhoneNumber(string? phoneNumber)
   {
      if (string.IsNullOrEmpty(phoneNumber))
         return string.Empty; // Remove phone number when empty or null

      phoneNumber = phoneNumber.Replace("-", string.Empty);
      phoneNumber = phoneNumber.Replace("(", string.Empty);
      phoneNumber = phoneNumber.Replace(")", string.Empty);

      if (phoneNumber.Length < 10)
         return phoneNumber;

      // Format [Phone Nbr] - 123-456-7890      
      return phoneNumber[..3] + "-" + phoneNumber.Substring(3, 3) + "-" + phoneNumber.Substring(6, 4);
   }

   /// <summary>
   /// Only the first character is capitalised, e.g. "mcDONALD" gives "Mcdonald".
   /// </summary>
   private static string FormatName(string? name)
   {
      if (string.IsNullOrEmpty(name))
         return string.Empty;

      // In case the Name is all uppercase, convert name to all lower name to start
      // then format the first character to be uppercase
      string lowerName = name.ToLower();
      char firstChar = char.ToUpper(lowerName[0]);

      return firstChar + lowerName[1..];
   }

   /// <summary>
   /// Expects at least nine characters once dashes are removed; characters past the ninth are
   /// dropped.
   /// </summary>
   private static string FormatSsn(string? ssn)
   {
      if (string.IsNullOrEmpty(ssn))
         return string.Empty;

      // Format [SSN] - 123-45-6789
      string employeeSsn = ssn.Replace("-", string.Empty);
      return employeeSsn[..3] + "-" + employeeSsn.Substring(3, 2) + "-" + employeeSsn.Substring(5, 4);
   }

   /// <summary>
   /// "150026122" gives "15002-6122", while an eight-digit "15002-612" is returned as typed.
   /// </summary>
   private static string? FormatZip(string? zip)
   {
      if (string.IsNullOrEmpty(zip)) return string.Empty;

      // If the zip code is only five characters long, quit and return the existing zip value.
      if (zip.Length <= 5) return zip;

      string overFiveZip = zip.Replace("-", "");

      // If the zip code is longer than five, it must be 9 characters long to be valid. (15002-6122) If not, quit and return the existing value.
      if (overFiveZip.Length != 9) return zip;

      return overFiveZip[..5] + "-" + overFiveZip.Substring(5, 4);
   }

   /// <summary>
   /// The caller has already uppercased the value; anything other than F or M, including null,
   /// becomes empty.
   /// </summary>
   private static string? FormatGender(string? gender)
   {
      if (!string.IsNullOrEmpty(gender))
      {
         if (gender.Equals("F") || gender.Equals("M"))
            return gender;

         return string.Empty;
      }

      return string.Empty;
   }

   /// <summary>
   /// Only "S", in any case, maps to Salary; null and every other code map to Hourly.
   /// </summary>
   private static string FormatPayType(string? payType)
   {
      return string.Equals(payType, "S", StringComparison.OrdinalIgnoreCase) ? "Salary" : "Hourly";
   }

   /// <summary>
   /// Titles longer than 50 characters are cut to their first 50.
   /// </summary>
   private static string FormatJobTitle(string? jobTitle)
   {
      if (string.IsNullOrEmpty(jobTitle))
         return string.Empty;

      if (jobTitle.Length <= 50)
         return jobTitle;

      return jobTitle[..50];
   }

   [GeneratedRegex(@"\s")]
   private static partial Regex WhitespaceRegex();

   #endregion

   /// <summary>
   /// Creates the company data and copies its account number and name into the editable properties;
   /// FillEmployeeData reads these copies rather than CompanyData.
   /// </summary>
   public override async Task OnLoadedAsync(object? passed)
   {
      try
      {
         await base.OnLoadedAsync(passed);
         ShowBusy("Loading Absence Pro");

         CompanyData = new AbsenceProCompanyData();
         AccountNumber = CompanyData.AccountNumber;
         AccountName = CompanyData.AccountName;

         HideBusy();
      }
      catch (Exception ex)
      {
         HideBusy(true);
         _logger?.LogError(exception: ex, message: "Unable to load Absence Pro.");
         _ = CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow, messageBoxText: $"Unable to load Absence Pro.", caption: "Load Error", icon: MessageBoxImage.Error, ex: ex);
      }
   }
}
