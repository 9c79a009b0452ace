/*
 * Builds ACA health-coverage reporting output for the selected employees and report year. The
 * output is either merged PDF forms shown in a viewer or electronic files written to a folder the
 * user picks. The CreateFile command is the entry point. It checks preconditions, validates each
 * employee through ValidateEmployee and calls GenerateReportAsync. It then branches on IsEfile to
 * the PDF path or to CreateEfile. SelectedForm feeds the derived flags IsPrintActive, Is1094C and
 * IsEfile, and it also decides which form-specific rules ValidateEmployee applies.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Collections.Generic;
using WahooORM;
using System.Windows;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;
using Microsoft.Win32;
using System;
using System.Linq;
using CogUiFramework.CogUiBase.WpfMessageBox;
using Galteza.Data;
using Galteza.Data.Common;
using System.Collections.ObjectModel;
using Galteza.Data.Tables;
using WelraBex.Common;
using WelraBex.Common.Pdf;
using Galteza.Data.CustomData;

namespace WelraBex.Modules.HumanResources;

public partial class HealthCareReportViewModel : GaltezaBaseViewModel
{
    public WahooTable<PrFile> EmployeeTable { get; } = new WahooTable<PrFile>();

    /// <summary>
    /// Summary rows for the report. CreateEfile copies its rows with ToList and hands that list to
    /// Create10945B or Create10945C.
    /// </summary>
    private WahooTable<HealthcareReportSummary> _healthcareReportSummaryList = new();

    [ObservableProperty] private HealthcareTaxReportingViewModel _mainViewModel;

    [ObservableProperty] private string _tccNumber;

    [ObservableProperty] private int _selectedReportYear;

    [ObservableProperty] private SynchronizedObservableCollection<PdfForm> _acaPdfFormList = new();

    [ObservableProperty] private bool _printInstructions = true;

    /// <summary>
    /// Holds the UI selection as plain objects. CreateFile casts each item to PrFile, so any
    /// non-null item of another type makes the cast throw.
    /// </summary>
    [ObservableProperty] ObservableCollection<object> _selectedEmployees;

    [ObservableProperty] private bool _isTest;

    /// <summary>
    /// Always returns false, so anything bound to it stays off.
    /// </summary>
    public bool ShowTestScenarios => false;

    [ObservableProperty] private bool _isAuthoritativeTransmit;

    /// <summary>
    /// Changing the form raises change notifications for the three computed flags below, so
    /// bindings on IsPrintActive, Is1094C and IsEfile refresh whenever this value changes.
    /// </summary>
    [ObservableProperty] [NotifyPropertyChangedFor(nameof(IsPrintActive))] [NotifyPropertyChangedFor(nameof(Is1094C))] [NotifyPropertyChangedFor(nameof(IsEfile))]
    private int _selectedForm;

    /// <summary>
    /// The literal 2 is kept as written. In CreateFile that value is the case whose PDF is saved as
    /// "1095C.pdf".
    /// </summary>
    public bool IsPrintActive => SelectedForm == ReportingFormType.Report1095B || SelectedForm == 2 || SelectedForm == ReportingFormType.Report1094C;
    public bool Is1094C => SelectedForm == ReportingFormType.Report1094C || SelectedForm == ReportingFormType.Form1094C_FormatEcoveredIndividuals;
    /// <summary>
    /// Compares the raw numeric value, so any SelectedForm above 3 is treated as an e-file form no
    /// matter which constant it is.
    /// </summary>
    public bool IsEfile => SelectedForm > 3;

    /// <summary>
    /// Stays null when the parameterless constructor is used, which is why the error handler in
    /// CreateEfile logs through the null-conditional operator.
    /// </summary>
    protected readonly ILogger<HealthCareReportViewModel> _logger;

    public HealthCareReportViewModel()
    {
    }

    public HealthCareReportViewModel(ILogger<HealthCareReportViewModel> logger) : this()
    {
        _logger = logger;
    }

    /// <summary>
    /// Stored as a public property rather than a local, so the last folder dialog stays reachable
    /// after CreateEfile returns.
    /// </summary>
    public OpenFolderDialog FolderBrowserDialog { get; set; }

    /// <summary>
    /// Entry point for generating forms. The checks run in a fixed order and each failed check
    /// hides the busy indicator before returning. Only employees who pass every check reach the
    /// report and output steps.
    /// </summary>
    [RelayCommand]
    // ReSharper disable once UnusedMember.Local
    private async Task CreateFile()
    {
        var empList = new List<PrFile>();
        ShowBusy("Creating ACA File");
        // Test e-files skip selection, TCC and employee validation entirely; CreateEfile receives
        // the still-empty list.
        if (IsTest && IsEfile)
        {
            await CreateEfile(empList);
            HideBusy();
            return;
        }

        if (Is1094C && IsAuthoritativeTransmit)
        {
            // Reads the Year column for the selected year. Generation continues only if the
            // returned value equals SelectedReportYear.
            var table1094CData =
                await WahooConnection.ExecuteScalerAsync<int>(
                    $"Select Year from {Healthcare1094CData.TableName} where Year={SelectedReportYear}");

            if (table1094CData != SelectedReportYear)
            {
                WpfMessageBox.Show(WpfWindow,
                    "Please enter 1094 C info for the selected year before generating the authoritative transmittal of the 1094 C.",
                    "No 1094 C Info", MessageBoxButton.OK, MessageBoxImage.Warning);
                HideBusy();
                return;
            }
        }

        if (SelectedEmployees == null || !SelectedEmployees.Any())
        {
            WpfMessageBox.Show(WpfWindow, "Please select at least one employee to report.",
                "No Employees Selected", MessageBoxButton.OK, MessageBoxImage.Warning);
            HideBusy();
            return;
        }

        // The blank TCC check runs before the length check, so an empty TCC gets its own message.
        if (IsEfile && string.IsNullOrEmpty(TccNumber))
        {
            WpfMessageBox.Show(WpfWindow, "Please enter your TCC Number from the IRS.",
                "TCC Number Missing", MessageBoxButton.OK, MessageBoxImage.Warning);
            HideBusy();
            return;
        }


        if (IsEfile)
        {
            // The TCC must be exactly 5 characters; for example "AB12" (4) or "AB1234" (6) stop
            // here.
            if (TccNumber?.Length != 5)
            {
                WpfMessageBox.Show(WpfWindow, "TCC Number must be five characters long.",
                    "TCC Number Issue", MessageBoxButton.OK, MessageBoxImage.Warning);
                HideBusy();
                return;
            }
        }

        // Validation stops at the first employee that fails, and that employee's number is shown.
        // Employees that pass earlier are not reported on.
        foreach (var emp in SelectedEmployees)
        {
            var employee = (PrFile)emp;
            var validationError = ValidateEmployee(employee);
            if (!string.IsNullOrEmpty(validationError))
            {
                HideBusy();
                WpfMessageBox.Show(WpfWindow,
                    $"Employee {employee?.EmpNbr} has an error in a required field for the ACA. {Environment.NewLine} The error is {validationError} {Environment.NewLine} Please fix this error before generating the ACA forms.",
                    "ACA Data Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            empList.Add(employee);
        }

        // Runs for both the PDF and e-file paths, after validation and before the branch.
        await GenerateReportAsync(empList);

        if (!IsEfile)
        {
            try
            {
                // If form creation throws, the exception is swallowed here. The busy indicator is
                // hidden with true and no viewer opens.
                await CreateFormsFromCalculationTask(SelectedReportYear, WahooConnection, empList);
            }
            catch (Exception)
            {
                HideBusy(true);
                return;
            }

            var saveFileName = string.Empty;
            // Values other than these three cases leave the file name empty.
            switch (SelectedForm)
            {
                case ReportingFormType.Report1095B:
                    saveFileName = "1095B.pdf";
                    break;
                case 2:
                    saveFileName = "1095C.pdf";
                    break;
                case ReportingFormType.Report1094C:
                    saveFileName = "1094C.pdf";
                    break;
            }

            // Merges whatever forms AcaPdfFormList holds at this point into one PDF and opens it
            // in the viewer under the chosen name.
            var viewer = new StartCogPdfViewer(PdfFormBuilderBase.MergePdfFiles(AcaPdfFormList), null, saveFileName);
            viewer.DisplayPdf();
            HideBusy();
        }
        else
        {
            await CreateEfile(empList);
            HideBusy();
        }
    }


    /// <summary>
    /// Writes the e-file output for the selected form after asking for a destination folder. Any
    /// exception inside is caught, logged and reported to the user instead of being thrown to the
    /// caller.
    /// </summary>
    private async Task CreateEfile(List<PrFile> empList)
    {
        try
        {
            ShowBusy("Creating e-files");
            // Repeats the TCC check because the test path in CreateFile calls this method without
            // the earlier checks.
            if (string.IsNullOrEmpty(TccNumber))
            {
                WpfMessageBox.Show(WpfWindow, "Please enter your TCC Number from the IRS.",
                    "TCC Number Missing", MessageBoxButton.OK, MessageBoxImage.Warning);
                HideBusy();
                return;
            }

            FolderBrowserDialog = new OpenFolderDialog
            {
                Title = "Please choose the folder that you would like the ACA efile to save to.",
                ClientGuid = FileDialogGuids.HealthcareReport
            };
            var dialogResult = FolderBrowserDialog.ShowDialog();
            // A null result is reported as a save-location error, while false (the user cancelled)
            // returns silently.
            if (dialogResult == null)
            {
                HideBusy();
                WpfMessageBox.Show(WpfWindow, "Unable to set save location", "Save Location Error",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (dialogResult is not true)
            {
                HideBusy();
                return;
            }

            // Test mode passes the TCC as entered. The non-test calls below upper-case it first.
            if (IsTest)
            {
                await GenerateAcaTestEfiles(TccNumber);
            }
            else
            {
                // Any SelectedForm value other than these two cases produces no file, yet the
                // completion message below still appears.
                switch (SelectedForm)
                {
                    case ReportingFormType.Form1095B:
                        // The parse result is ignored, so an unrecognised OrgState leaves stateVal
                        // at the enum's default value.
                        Enum.TryParse(AppSettings.OrgState, out StateType stateVal);

                        // The contact name is split on single spaces and only the first two pieces
                        // are used. "First Middle Last" gives first name "First" and last name
                        // "Middle", and an empty name gives two empty strings.
                        var splitEmpName = (AppSettings.OrgContactName ?? string.Empty).Split(' ');
                        string firstName = splitEmpName.Length > 0 ? splitEmpName[0] : string.Empty;
                        string lastName = splitEmpName.Length > 1 ? splitEmpName[1] : string.Empty;

                        var employer = new AcaOrganization(AppSettings.OrgLegalName, AppSettings.OrgEmployerIdNumber,
                            AppSettings.OrgAddressLine1,
                            AppSettings.OrgAddressLine2, AppSettings.OrgCity, stateVal,
                            AppSettings.OrgZip, firstName, lastName, AppSettings.OrgMainPhone);

                        var form = Create10945B(_healthcareReportSummaryList.Rows.ToList(), empList, employer, null,
                            string.Empty);
                        GenerateAcaEfile(TccNumber.ToUpper(), form, null);

                        break;
                    case ReportingFormType.Form1094C_FormatEcoveredIndividuals:
                        Enum.TryParse(AppSettings.OrgState, out StateType stateVal2);
                        var adminContactName = (AppSettings.OrgContactName ?? string.Empty).Split(' ');
                        string adminFirstName = adminContactName.Length > 0 ? adminContactName[0] : string.Empty;
                        string adminLastName = adminContactName.Length > 1 ? adminContactName[1] : string.Empty;

                        var employer1094C = new AcaOrganization(AppSettings.OrgLegalName, AppSettings.OrgEmployerIdNumber,
                            AppSettings.OrgAddressLine1,
                            AppSettings.OrgAddressLine2, AppSettings.OrgCity, stateVal2,
                            AppSettings.OrgZip, adminFirstName, adminLastName, AppSettings.OrgMainPhone);


                        // Loads the saved 1094-C figures for the selected year, the same table
                        // CreateFile checks before an authoritative transmittal.
                        var table1094 = new WahooTable<Healthcare1094CData>(WahooConnection)
                        {
                            UserId = StaticData.GaltezaUserId
                        };
                        // Change notifications are switched off for the read and switched back on
                        // right after it.
                        table1094.Rows.SuppressChangeNotifications = true;

                        await table1094.PrepareWahooQueryAndReadResults(
                            $"select * from {Healthcare1094CData.TableName} where Year={SelectedReportYear}");
                        table1094.Rows.SuppressChangeNotifications = false;
                        // Only the first matching row is used. If there is none, the monthly
                        // counts, offer flags and method flags keep whatever values
                        // AcaOrganization starts with.
                        var rowData = table1094.Rows.FirstOrDefault();
                        if (rowData != null)
                        {
                            // Twelve entries in calendar order from January to December. A missing
                            // month becomes 0 here and false in the coverage-offer array below.
                            employer1094C.NumFulltimeEmployees = new[]
                            {
                                rowData.FulltimeEmpCountJan ?? 0,
                                rowData.FulltimeEmpCountFeb ?? 0,
                                rowData.FulltimeEmpCountMar ?? 0,
                                rowData.FulltimeEmpCountApr ?? 0,
                                rowData.FulltimeEmpCountMay ?? 0,
                                rowData.FulltimeEmpCountJun ?? 0,
                                rowData.FulltimeEmpCountJul ?? 0,
                                rowData.FulltimeEmpCountAug ?? 0,
                                rowData.FulltimeEmpCountSep ?? 0,
                                rowData.FulltimeEmpCountOct ?? 0,
                                rowData.FulltimeEmpCountNov ?? 0,
                                rowData.FulltimeEmpCountDec ?? 0
                            };

                            employer1094C.NumEmployees = new[]
                            {
                                rowData.EmpCountJan ?? 0,
                                rowData.EmpCountFeb ?? 0,
                                rowData.EmpCountMar ?? 0,
                                rowData.EmpCountApr ?? 0,
                                rowData.EmpCountMay ?? 0,
                                rowData.EmpCountJun ?? 0,
                                rowData.EmpCountJul ?? 0,
                                rowData.EmpCountAug ?? 0,
                                rowData.EmpCountSep ?? 0,
                                rowData.EmpCountOct ?? 0,
                                rowData.EmpCountNov ?? 0,
                                rowData.EmpCountDec ?? 0
                            };
                            employer1094C.TotalNum1095C = rowData.NumFormsFiled ?? 0;

                            employer1094C.IsMonthlyMecOffer = new[]
                            {
                                rowData.MinEssentialCoverageJan ?? false,
                                rowData.MinEssentialCoverageFeb ?? false,
                                rowData.MinEssentialCoverageMar ?? false,
                                rowData.MinEssentialCoverageApr ?? false,
                                rowData.MinEssentialCoverageMay ?? false,
                                rowData.MinEssentialCoverageJun ?? false,
                                rowData.MinEssentialCoverageJul ?? false,
                                rowData.MinEssentialCoverageAug ?? false,
                                rowData.MinEssentialCoverageSep ?? false,
                                rowData.MinEssentialCoverageOct ?? false,
                                rowData.MinEssentialCoverageNov ?? false,
                                rowData.MinEssentialCoverageDec ?? false
                            };

                            employer1094C.IsQualifyingOfferMethod = rowData.IsQualifying ?? false;
                            employer1094C.Is98OfferMethod = rowData.IsNinetyEight ?? false;
                        }

                        // These two flags are set whether or not a data row was found; aggregated
                        // ALE membership is always reported as false.
                        employer1094C.IsAuthoritativeTransmit = IsAuthoritativeTransmit;

                        employer1094C.IsAggregatedAleMember = false;

                        var transmittal1094C = Create10945C(_healthcareReportSummaryList.Rows.ToList(), empList, employer1094C, null,
                            string.Empty);
                        // The 1095-B argument is null here, the mirror of the 1095-B case, which
                        // passes a null transmittal.
                        GenerateAcaEfile(TccNumber.ToUpper(), null, transmittal1094C);
                        break;
                }
            }

            HideBusy();
            WpfMessageBox.Show(WpfWindow, "Efile creation complete", "efile created", MessageBoxButton.OK,
                MessageBoxImage.Information);
        }
        catch (Exception ex)
        {
            // The busy indicator is hidden with true, as in CreateFile's catch. The exception is
            // passed to the message box so it can be shown to the user.
            HideBusy(true);
            _logger?.LogError(ex, "There was an issue generating the ACA E-Files.");
            CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow,
                "There was an issue generating the ACA E-Files.",
                "Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None,
                MessageBoxOptions.None, 0, ex);
        }
    }


    /// <summary>
    /// Returns the first problem found as a user-facing message, or an empty string when the
    /// employee passes. Employee fields are checked first, then each dependent, then rules for the
    /// selected form. Each dependent that passes its earlier checks also gets SetCoveredMonths
    /// called on it, so this method updates their month flags.
    /// </summary>
    private string ValidateEmployee(PrFile employee)
    {
        var depFound = false;

        // The null-conditional here also covers a null employee, which returns the missing-TIN
        // message rather than throwing.
        if (string.IsNullOrEmpty(employee?.SSN))
        {
            return "Tax Identification Number is missing.";
        }

        if (string.IsNullOrEmpty(employee.FirstName))
        {
            return $"missing employee first name.";
        }

        if (string.IsNullOrEmpty(employee.LastName))
        {
            return $"missing employee last name.";
        }

        if (string.IsNullOrEmpty(employee.Address1))
        {
            return $"missing employee address.";
        }

        if (string.IsNullOrEmpty(employee.City))
        {
            return $" missing employee city.";
        }

        if (string.IsNullOrEmpty(employee.State))
        {
            return $"missing employee state.";
        }

        if (string.IsNullOrEmpty(employee.ZipCode))
        {
            return $"missing employee zip code.";
        }

        // The SSN is normalised with FixSsn and must then be exactly 9 characters that
        // char.IsNumber accepts.
        var ssn = employee.SSN.FixSsn();
        if (ssn == null || ssn.All(char.IsNumber) is not true || employee.SSN.FixSsn()?.Length != 9)
        {
            return $"federal tax id is not in the correct format. Please make sure the tax id is numbers only and 9 characters.";
        }

        if (employee.DependentsList != null)
        {
            foreach (var dep in employee.DependentsList.Rows)
            {
                if (string.IsNullOrEmpty(dep.FirstName))
                {
                    return $"missing dependent first name.";
                }

                if (string.IsNullOrEmpty(dep.LastName))
                {
                    return $"missing dependent last name.";
                }

                // A dependent may lack either the TIN or the date of birth, but not both.
                if (string.IsNullOrEmpty(dep.SSN))
                {
                    if (dep.DOB == null)
                    {
                        return
                            $"missing both dependent Tax Identification Number and date of birth. Please enter at least one of these values.";
                    }
                }

                if (!string.IsNullOrEmpty(dep.SSN))
                {
                    var depSsn = dep.SSN.FixSsn();
                    if (depSsn == null || depSsn.All(char.IsNumber) is not true || dep.SSN.FixSsn()?.Length != 9)
                    {
                        return $"dependent Tax Identification Number is not correctly formatted. Please make sure the TIN is numbers only and 9 characters.";
                    }
                }

                // For a report year Y, birth years from Y − 120 through Y pass these two checks; Y
                // + 1 or Y − 121 fail.
                if (dep.DOB != null && dep.DOB.Value.Year > SelectedReportYear)
                {
                    return $"dependent date of birth is after the selected tax year.";
                }

                if (dep.DOB != null && dep.DOB.Value.Year < SelectedReportYear - 120)
                {
                    return $"dependent date of birth is more than 120 year prior to the selected tax year.";
                }

                // Month flags are set before they are read. depFound becomes true if any dependent
                // is covered in at least one month.
                dep.SetCoveredMonths();
                if (dep.Jan || dep.Feb || dep.Mar || dep.Apr || dep.May || dep.Jun || dep.Jul || dep.Aug || dep.Sep ||
                    dep.Oct || dep.Nov || dep.Dec)
                {
                    depFound = true;
                }
            }
        }

        // A null DependentsList leaves depFound false, so a 1095-B employee without dependents
        // always fails the coverage check below.
        if (SelectedForm == ReportingFormType.Report1095B || SelectedForm == ReportingFormType.Form1095B)
        {
            if (employee.EmpHealthcarePlan == null)
            {
                return $"no healthcare plan assigned to employee.";
            }

            if (string.IsNullOrEmpty(employee.EmpHealthcarePlan.HealthCoverageOrigin))
            {
                return $"missing health coverage origin.";
            }

            if (!depFound)
            {
                return $"there should be at least one covered individual with coverage selected for at least one month.";
            }
        }
        else if (SelectedForm == 2 || SelectedForm == ReportingFormType.Form1094C_FormatEcoveredIndividuals)
        {
            if (employee.EmpIrsHealthInfoList != null)
            {
                foreach (var monthInfo in employee.EmpIrsHealthInfoList.Rows)
                {
                    if (string.IsNullOrEmpty(monthInfo.OfferCode))
                    {
                        return $"offer code not selected for all months.";
                    }

                    // Only these offer codes, matched case-insensitively, face the share-amount
                    // limit. Other non-empty codes pass without that check.
                    if (monthInfo.OfferCode.Equals("1B", StringComparison.OrdinalIgnoreCase) ||
                        monthInfo.OfferCode.Equals("1C", StringComparison.OrdinalIgnoreCase) ||
                        monthInfo.OfferCode.Equals("1D", StringComparison.OrdinalIgnoreCase) ||
                        monthInfo.OfferCode.Equals("1E", StringComparison.OrdinalIgnoreCase) ||
                        monthInfo.OfferCode.Equals("1J", StringComparison.OrdinalIgnoreCase) ||
                        monthInfo.OfferCode.Equals("1K", StringComparison.OrdinalIgnoreCase) ||
                        monthInfo.OfferCode.Equals("1L", StringComparison.OrdinalIgnoreCase) ||
                        monthInfo.OfferCode.Equals("1M", StringComparison.OrdinalIgnoreCase) ||
                        monthInfo.OfferCode.Equals("1N", StringComparison.OrdinalIgnoreCase) ||
                        monthInfo.OfferCode.Equals("1O", StringComparison.OrdinalIgnoreCase) ||
                        monthInfo.OfferCode.Equals("1P", StringComparison.OrdinalIgnoreCase) ||
                        monthInfo.OfferCode.Equals("1Q", StringComparison.OrdinalIgnoreCase) ||
                        monthInfo.OfferCode.Equals("1T", StringComparison.OrdinalIgnoreCase) ||
                        monthInfo.OfferCode.Equals("1U", StringComparison.OrdinalIgnoreCase))
                    {
                        // The test is strictly greater than 3500, so an amount of 3500 passes and
                        // 3501 fails.
                        if (monthInfo.MonthlyShareAmt > 3500)
                        {
                            return $"monthly share amount must be less than $3,500.";
                        }
                    }
                }
            }

            // Only an assigned plan needs a start month. An employee with no plan passes this
            // branch.
            if (employee.EmpHealthcarePlan != null && string.IsNullOrEmpty(employee.EmpHealthcarePlan.PlanStartMonth))
            {
                return $"missing healthcare plan start month.";
            }
        }

        // Forms matching neither branch above receive only the employee and dependent checks.
        return string.Empty;
    }
}
