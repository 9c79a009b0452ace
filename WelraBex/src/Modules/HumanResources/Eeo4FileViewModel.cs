/*
 * Loads employee records into a grid and turns them into an EEO-4 text upload file.
 * LoadEmployeesAsync fills PrFileTable. CreateEeo4ExportFileAsync then builds a fresh
 * Eeo4ExportHeader of zeroed count rows and walks those rows. Full-time, non-seasonal employees go
 * through BuildReportColumnTotal into a salary bracket; all other employees are counted per job
 * category, and some are also counted as new hires. UpdateColumnTotal does the actual increment by
 * ethnicity and sex, so the header must exist before either helper runs.
 */
using System;
using System.Threading.Tasks;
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
using System.IO;
using System.Linq;
using System.Windows;
using WahooORM;

namespace WelraBex.Modules.HumanResources;

public partial class Eeo4FileViewModel : GaltezaBaseViewModel
{

    #region ctor

    [ObservableProperty] private string? _eeoReportingYear;

    /// <summary>
    /// Stays null when the parameterless constructor is used, which is why every call goes through
    /// the null-conditional operator.
    /// </summary>
    private readonly ILogger<Eeo4FileViewModel>? _logger;

    /// <summary>
    /// Filled by LoadEmployeesAsync and read row by row by CreateEeo4ExportFileAsync, so the export
    /// only covers what was last loaded.
    /// </summary>
    public WahooTable<PrFile> PrFileTable { get; } = new();
    /// <summary>
    /// Replaced on every export run; BuildReportColumnTotal does nothing while this is null.
    /// </summary>
    public Eeo4Header? Eeo4ExportHeader { get; set; }

    public Eeo4FileViewModel(ILogger<Eeo4FileViewModel> logger) : this()
    {
        _logger = logger;
    }

    public Eeo4FileViewModel()
    {
    }

    #endregion

    #region Commands

    [RelayCommand]
    private async Task LoadEmployeesAsync()
    {
        // With no reporting year there is nothing to show, so any rows from an earlier load are
        // dropped instead of being left stale.
        if (string.IsNullOrEmpty(EeoReportingYear))
        {
            PrFileTable.Rows.Clear();
            return;
        }

        try
        {
            // Disable change notifications before the bulk load to avoid re-
            // rendering the DataGrid for every row as it is added.
            PrFileTable.Rows.SuppressChangeNotifications = true;
            await PrFileTable.PrepareWahooQueryAndReadResults(
                "select * from prfile where Type <> 'Z' and EeoJobCategoryId is not null and EeoJobCategoryId <> 0");
            PrFileTable.Rows.SuppressChangeNotifications = false;

            // A null IsFullTime is normalised to false, so every loaded row carries an explicit
            // full-time value.
            foreach (var prFile in PrFileTable.Rows)
            {
                if (prFile.IsFullTime == null)
                {
                    prFile.IsFullTime = false;
                }
            }
        }
        catch (Exception ex)
        {
            HideBusy(true);
            _logger?.LogError(ex, "Unable to load employees.");
            CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow,
                "Unable to load employees.", "Load Error",
                MessageBoxButton.OK,
                MessageBoxImage.Error,
                MessageBoxResult.OK,
                MessageBoxOptions.None,
                0,
                ex);
        }
    }

    [RelayCommand]
    private async Task CreateEeo4ExportFileAsync()
    {
        // The check rejects an empty year and any year that parses as even. A non-numeric year
        // passes here, but Convert.ToInt32 below then throws and the catch block reports it.
        if (string.IsNullOrEmpty(EeoReportingYear) ||
            (int.TryParse(EeoReportingYear, out var eeoReportYear) && eeoReportYear % 2 == 0))
        {
            CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow,
                              "The EEO-4 year needs to be selected.",
                              "Select EEO-4 Year",
                              MessageBoxButton.OK,
                              MessageBoxImage.Information);

            return;
        }

        var sfd = new SaveFileDialog
        {
            FileName = "FILE1 - E4DATA" + EeoReportingYear,
            DefaultExt = ".txt",
            Filter = "Text documents (.txt)|*.txt",
            ClientGuid = FileDialogGuids.Eeo4File
        };

        if (sfd.ShowDialog() == true)
        {
            try
            {
                // The reporting window runs from 1 July of the prior year to 30 June of the chosen
                // year; for example, 2023 gives 1 July 2022 to 30 June 2023.
                var reportStartYear = Convert.ToInt32(EeoReportingYear);
                var endDate = new DateTime(reportStartYear, 6, 30);
                var startDate = new DateTime(reportStartYear - 1, 7, 1);

                Eeo4ExportHeader = new Eeo4Header
                {
                    JurisdictionName = AppSettings.OrgName, 
                    CityName = AppSettings.OrgCity,
                    Street = Truncate($"{AppSettings.OrgAddressLine1} {AppSettings.OrgAddressLine2}", 30),
                    StateAbbreviation = AppSettings.OrgState,
                    ZipCode = Truncate(AppSettings.OrgZip ?? string.Empty, 5),
                    Title = AppSettings.OrgContactName,
                    FunctionCode = AppSettings.OrgFunctionCode,
                    CountyName = AppSettings.OrgCountyName,
                    ControlNumber = AppSettings.OrgEeoControlNumber
                };

                // This builds eight sections, one for each category value 0 to 7. Each section
                // gets eight zeroed detail rows, and BuildReportColumnTotal indexes those rows 0
                // to 7 as salary brackets.
                for (int i = 0; i < 8; i++)
                {
                    var jobTypeSection = new EeoJobTypeReportingSection
                    {
                        EeoJobCategory = (EeoJobCategoryEnum)i
                    };

                    for (int j = 0; j < 8; j++)
                    {
                        jobTypeSection.EmploymentDetailBrackets.Add(new Eeo4EmploymentDetail());
                    }
                    Eeo4ExportHeader.JobTypeCategoryList.Add(jobTypeSection);
                }

                // This adds one zeroed detail row per enum value to both lists. The first row is
                // then removed from each list and a detail with a default category is appended, so
                // each list keeps the same length but drops the first category.
                foreach (var jobCategory in Enum.GetValues<EeoJobCategoryEnum>().Cast<EeoJobCategoryEnum>())
                {
                    Eeo4ExportHeader.OtherThanFullTimeList.Add(new Eeo4EmploymentDetail
                    {
                        EeoJobCategory = jobCategory
                    });

                    Eeo4ExportHeader.NewHiresList.Add(new Eeo4EmploymentDetail
                    {
                        EeoJobCategory = jobCategory
                    });
                }
                Eeo4ExportHeader.NewHiresList.RemoveAt(0);
                Eeo4ExportHeader.OtherThanFullTimeList.RemoveAt(0);
                Eeo4ExportHeader.OtherThanFullTimeList.Add(new Eeo4EmploymentDetail());
                Eeo4ExportHeader.NewHiresList.Add(new Eeo4EmploymentDetail());

                foreach (var emp in PrFileTable.Rows)
                {
                    // Only employees with IsFullTime true and SeasonalFlag not true are counted by
                    // salary bracket. Everyone else is counted once per job category in the
                    // other-than-full-time list, and only if a row for that category exists.
                    if (emp is { IsFullTime: true, SeasonalFlag: not true })
                    {
                        BuildReportColumnTotal(emp.Eeo4Salary, emp.Sex, emp.EmployeeEthnicityEnum, emp.EeoJobCategory);
                    }
                    else
                    {
                        var forColumnDDetail = Eeo4ExportHeader.OtherThanFullTimeList.FirstOrDefault(fd => fd.EeoJobCategory.Equals(emp.EeoJobCategory));
                        if (forColumnDDetail != null)
                            UpdateColumnTotal(forColumnDDetail, emp.EmployeeEthnicityEnum, emp.Sex);
                    }

                    // New hires are counted in addition to the counts above, so one employee can
                    // appear in two tallies.
                    if (emp.DateOfHire.HasValue)
                    {
                        if (emp.DateOfHire.Value.IsBetween(startDate, endDate))
                        {
                            var forColumnEDetail = Eeo4ExportHeader.NewHiresList.FirstOrDefault(nhc => nhc.EeoJobCategory.Equals(emp.EeoJobCategory));
                            if (forColumnEDetail != null)
                                UpdateColumnTotal(forColumnEDetail, emp.EmployeeEthnicityEnum, emp.Sex);
                        }
                    }
                }

                // The file is written only after every employee has been tallied; any exception
                // while building or writing skips the success message and goes to the catch.
                var fileContents = Eeo4ExportHeader.GetFormattedExportFileContents();

                await using var outputFile = new StreamWriter(Path.Combine(sfd.FileName));
                await outputFile.WriteAsync(fileContents.ToString());

                CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow, "The EEO-4 upload file was successfully created.",
                    "Successfully created the EEO-4 upload file",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "There was an issue creating the EEO-4 upload file.");
                CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow,
                    "There was an issue creating the EEO-4 upload file. Please try again.",
                    "Issue Creating EEO-4 Upload File",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error,
                    MessageBoxResult.OK,
                    MessageBoxOptions.None,
                    0,
                    ex);
            }

        }
    }
    #endregion

    /// <summary>
    /// Returns s unchanged when it fits, otherwise its first max characters; for example,
    /// Truncate("abcdef", 3) gives "abc".
    /// </summary>
    public static string Truncate(string s, int max)
    {
        return s.Length <= max ? s : s.Substring(0, max);
    }

    /// <summary>
    /// Puts one full-time employee into one of eight salary brackets and adds them to the matching
    /// ethnicity and sex column. It returns without counting when there is no header, no ethnicity,
    /// no section for the category or no salary.
    /// </summary>
    private void BuildReportColumnTotal(decimal? totalAnnualGrossPay, string employeeGender, EthnicityEnum? ethnicityEnum, EeoJobCategoryEnum eeoJobCategoryEnum)
    {
        if (Eeo4ExportHeader == null)
            return;

        if (!ethnicityEnum.HasValue)
        {
            return;
        }

        // Find related section to update.
        var jobTypeSection = Eeo4ExportHeader.JobTypeCategoryList.FirstOrDefault(jobcat => jobcat.EeoJobCategory.Equals(eeoJobCategoryEnum));
        if (jobTypeSection == null)
            return;

        if (totalAnnualGrossPay != null)
        {
            // The thresholds are nested: the outer test splits at 25032.90 and each inner test
            // narrows the range. For example, 30000 is at least 25032.90 but below 43054.90 and
            // 33042.90, so it lands in bracket 3, while 80000 lands in bracket 7.
            if (totalAnnualGrossPay >= (decimal)25032.90)
            {
                if (totalAnnualGrossPay >= (decimal)43054.90)
                {
                    if (totalAnnualGrossPay >= (decimal)70000.00)
                    {
                        UpdateColumnTotal(jobTypeSection.EmploymentDetailBrackets[7], ethnicityEnum, employeeGender);
                    }
                    else if (totalAnnualGrossPay >= (decimal)55069.90)
                    {
                        UpdateColumnTotal(jobTypeSection.EmploymentDetailBrackets[6], ethnicityEnum, employeeGender);
                    }
                    else
                    {
                        UpdateColumnTotal(jobTypeSection.EmploymentDetailBrackets[5], ethnicityEnum, employeeGender);
                    }
                }
                else if (totalAnnualGrossPay >= (decimal)33042.90)
                {
                    UpdateColumnTotal(jobTypeSection.EmploymentDetailBrackets[4], ethnicityEnum, employeeGender);
                }
                else
                {
                    UpdateColumnTotal(jobTypeSection.EmploymentDetailBrackets[3], ethnicityEnum, employeeGender);
                }
            }
            else if (totalAnnualGrossPay >= (decimal)16019.90)
            {
                if (totalAnnualGrossPay >= (decimal)20024.90)
                {
                    UpdateColumnTotal(jobTypeSection.EmploymentDetailBrackets[2], ethnicityEnum, employeeGender);
                }
                else
                {
                    UpdateColumnTotal(jobTypeSection.EmploymentDetailBrackets[1], ethnicityEnum, employeeGender);
                }
            }
            else if (totalAnnualGrossPay >= (decimal)115.90)
            {
                UpdateColumnTotal(jobTypeSection.EmploymentDetailBrackets[0], ethnicityEnum, employeeGender);
            }
        }
    }

    /// <summary>
    /// Adds one to a single column of the given detail row. The ethnicity picks a pair of columns,
    /// and the sex picks one of the pair. Nothing is counted for a null row, a null sex or a null
    /// ethnicity.
    /// </summary>
    private static void UpdateColumnTotal(Eeo4EmploymentDetail? eeo4EmploymentDetail, EthnicityEnum? ethnicityEnum, string employeeGender)
    {
        if (eeo4EmploymentDetail == null || employeeGender == null)
            return;

        if (!ethnicityEnum.HasValue)
        {
            return;
        }

        switch (ethnicityEnum)
        {
            case EthnicityEnum.IndigenousNative:
                // The comparison is exact and case-sensitive, so only "M" selects the first column
                // of the pair; any other value, including "m" or an empty string, selects the
                // second column.
                if (employeeGender.Equals("M"))
                {
                    eeo4EmploymentDetail.ColumnC ++;
                }
                else
                {
                    eeo4EmploymentDetail.ColumnI ++;
                }
                break;
            case EthnicityEnum.Asian:
                if (employeeGender.Equals("M"))
                {
                    eeo4EmploymentDetail.ColumnD++;
                }
                else
                {
                    eeo4EmploymentDetail.ColumnJ ++;
                }
                break;
            case EthnicityEnum.NativeHawaiianPacificIslander:
                if (employeeGender.Equals("M"))
                {
                    eeo4EmploymentDetail.ColumnE ++;
                }
                else
                {
                    eeo4EmploymentDetail.ColumnK++;
                }
                break;
            case EthnicityEnum.Hispanic:
                if (employeeGender.Equals("M"))
                {
                    eeo4EmploymentDetail.ColumnF ++;
                }
                else
                {
                    eeo4EmploymentDetail.ColumnL++;
                }
                break;
            case EthnicityEnum.Black:
                if (employeeGender.Equals("M"))
                {
                    eeo4EmploymentDetail.ColumnG++;
                }
                else
                {
                    eeo4EmploymentDetail.ColumnM ++;
                }
                break;
            case EthnicityEnum.White:
                if (employeeGender.Equals("M"))
                {
                    eeo4EmploymentDetail.ColumnA ++;
                }
                else
                {
                    eeo4EmploymentDetail.ColumnB++;
                }
                break;
            // Ethnicity values without a case here fall out of the switch without changing any
            // column.
            case EthnicityEnum.TwoOrMoreRaces:
                if (employeeGender.Equals("M"))
                {
                    eeo4EmploymentDetail.ColumnH++;
                }
                else
                {
                    eeo4EmploymentDetail.ColumnN++;
                }
                break;
        }
    }

    /// <summary>
    /// This method is used for GaltezaBaseViewModel to do initialization overrides.
    /// </summary>
    public override async Task OnLoadedAsync(object passed)
    {
        try
        {
            // The base load runs first, then rights and table setup. Only after that is the
            // current year assigned as the default reporting year.
            await base.OnLoadedAsync(passed);
            RefreshUserSecurityRights(MenuId.EEO4File);
            WahooTableConfiguration(PrFileTable);

            EeoReportingYear = DateTime.Now.Year.ToString();
        }
        catch (Exception ex)
        {
            HideBusy(true);
            _logger?.LogError(ex, "Unable to load EEO4-File.");
            CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow,
                "Unable to load EEO4-File.", "Load Error",
                MessageBoxButton.OK,
                MessageBoxImage.Error,
                MessageBoxResult.OK,
                MessageBoxOptions.None,
                0,
                ex);
        }
    }
}
