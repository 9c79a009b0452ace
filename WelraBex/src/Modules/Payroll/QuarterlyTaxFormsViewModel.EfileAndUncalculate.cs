/*
 * Builds a quarterly state unemployment wage-report text file (the MI 1028 e-file) from calculated
 * payroll tax rows, and marks a quarter's taxes as uncalculated again. CreateEfileAsync checks the
 * selected quarter, the employer account number and the calculated state, asks for a target
 * folder, and saves the user's settings to the global ini file. It then loads the quarter's tax
 * rows and the months each employee was paid, and writes one header line plus one detail line per
 * SSN. Uncalculate941 reverses the calculated state by setting the current item's EmployerId to
 * the UncalcedEmployerId marker, which the e-file command checks for.
 */
using System.Globalization;
using System.Text;
using System.Threading.Tasks;
using Galteza.Data;
using System.Windows;

using WahooORM;
using System.Linq;
using System.IO;
using Galteza.Data.Tables;

using CogUiFramework.CogUiBase.WpfMessageBox;
using CogUiFramework.Services;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using Galteza.Data.Common;
using System.Collections.Generic;
using System;
using WelraBex.Common;
using WelraBex.Common.Pdf;
using Galteza.Data.CustomData;

namespace WelraBex.Modules.Payroll
{
    public partial class QuarterlyTaxFormsViewModel : GaltezaBaseViewModel
    {
        //Creating the file
        [RelayCommand]
        private async Task CreateEfileAsync()
        {
            // Without a selected quarter or a current quarterly tax item there is nothing to
            // report, so the command silently does nothing.
            if (SelectedQtrYearToCalculate == null)
                return;

            if (CurrentItem == null)
                return;

            // Null, empty, or longer than 7 characters is rejected: "1234567" passes, "12345678"
            // shows the warning. Only the length is tested; the characters themselves are not
            // checked to be digits.
            if (string.IsNullOrEmpty(UiaEmployerNumber) || UiaEmployerNumber.Length > 7)
            {
                WpfMessageBox.Show(this.WpfWindow, "Please enter a Employer Account Number that is 7 digits or less.", "EAN Problem", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // An EmployerId equal to UncalcedEmployerId, compared ignoring case, is the marker
            // Uncalculate941 writes, so the quarter must be calculated again before a file can be
            // built.
            if (CurrentItem.EmployerId.Equals(UncalcedEmployerId, StringComparison.OrdinalIgnoreCase))
            {
                WpfMessageBox.Show(this.WpfWindow, "Please calculate quarterly taxes before creating state e-file.", "Quarterly Taxes Not Calculated", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Create OpenFolderDialog object
            OpenFolderDialog dialog = new OpenFolderDialog
            {
                Title = "Please choose the folder that you would like the MI 1028 to save to.",
                ClientGuid = FileDialogGuids.QuarterlyTax
            };
            // Everything from the folder prompt to the file write is inside this try, so any
            // failure in the dialog, ini, queries or file write hides the busy window, is logged,
            // and is shown with the exception attached.
            try
            {
                //get the date range
                (DateTime quarterStartDate, DateTime quarterEndDate) = PdfFormBuilderBase.GetQuarterDateRange(SelectedQtrYearToCalculate.PrQuarter ?? 0,
                                    SelectedQtrYearToCalculate.PrYear ?? 0);


                //show busy window
                this.ShowBusy("Setting save location");
                //Display OpenFolderDialog by calling ShowDialog method 
                bool? result = dialog.ShowDialog();

                // Get the selected folder name
                if (result == true)
                {
                    // The chosen folder is kept in Mi1028Path, which the ini write below saves and
                    // the final file path is built from.
                    Mi1028Path = dialog.FolderName;
                }
                else if (result == false)
                {
                    // A cancelled dialog returns quietly; the busy window must be hidden here
                    // because the normal HideBusy call further down is skipped.
                    HideBusy();
                    return;
                }
                else
                {
                    // A null dialog result is treated as a failure to set the folder rather than a
                    // cancel.
                    HideBusy();
                    WpfMessageBox.Show(this.WpfWindow, "Unable to set save location", "Save Location Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                //push back busy window
                this.HideBusy();
                //show busy window
                this.ShowBusy("Creating Wage Report");

                // The settings are written before any report data is read, so the folder, account
                // number and exclusion list stay saved even if building the file fails later.
                IniFile ini = new(GaltezaLocalFilePaths.GlobalSettingsIniFilePath);

                if (!string.IsNullOrEmpty(Mi1028Path))
                {
                    // The folder and account number are only written when non-empty, so an
                    // existing saved value is not overwritten with a blank one.
                    ini.IniWriteValue("USERSETTINGS", "MI1028Path", Mi1028Path);
                }
                if (!string.IsNullOrEmpty(UiaEmployerNumber))
                {
                    ini.IniWriteValue("USERSETTINGS", "UIAEmployerNumber", UiaEmployerNumber);
                }
                // The exclusion list is always written, and a null list is stored as an empty
                // string, which clears any earlier saved list.
                ini.IniWriteValue("USERSETTINGS", "MIWamEmpTypesToExclude", EmployeeTypesToExclude ?? "");

                // Entries are trimmed but empty ones are kept: "H, S" gives ["H","S"] and "H,,S"
                // gives ["H","","S"]; a null setting gives an empty array so the filter below
                // still works.
                string[] empTypeToExcludeList = EmployeeTypesToExclude?.Split(',', StringSplitOptions.TrimEntries) ?? Array.Empty<string>();

                var qtrRecordsTable = new WahooTable<Galteza.Data.Tables.PRTAX>();

                WahooTableConfiguration(qtrRecordsTable);

                // The query returns the selected year and quarter's tax rows for employees with
                // positive quarter-to-date gross wages, skipping EmpType 'Z' and sick-pay rows,
                // and sorts them by SSN.
                await qtrRecordsTable.PrepareWahooQueryAndReadResults(
                    $"SELECT prt.*, ISNULL(prf.ElectionWorkerFlag, 0) AS IsElectionWorker,prf.ActiveStatus  " +
                    $"FROM {Galteza.Data.Tables.PRTAX.TABLENAME} AS prt " +
                    $"JOIN {PrFile.TABLENAME} AS prf ON prt.EmpNbr = prf.EmpNbr " +
                    $"WHERE PRYear={SelectedQtrYearToCalculate.PrYear} AND PRQtr={SelectedQtrYearToCalculate.PrQuarter} AND EmpType <> 'Z' AND SickPay <> 1 AND QTDGrossWages > 0 " +
                    $"AND (COALESCE(QTDGrossWages,0)>0 or prf.ActiveStatus='A') ORDER BY prt.SSN");

                // Employees returned by GetFicaMatchEmployees are then dropped by EmpNbr, along
                // with rows with no SSN or an excluded employee type. The rest are grouped by SSN,
                // so several payroll records for one person become one report line. Since the rows
                // are sorted by SSN and GroupBy keeps first-seen order, the groups come out in SSN
                // order.
                var matchEmps = await GetFicaMatchEmployees();

                // STRICT GROUPING LOGIC
                var empsWithEarnings = qtrRecordsTable.Rows
                   .Where(wh => !string.IsNullOrEmpty(wh.SSN) &&
                                !empTypeToExcludeList.Contains(wh.EmpType, StringComparer.OrdinalIgnoreCase) &&
                                !matchEmps.Contains(wh.EmpNbr, StringComparer.OrdinalIgnoreCase))
                   .GroupBy(gb => gb.SSN)
                   .ToList();

                StringBuilder sbLogForFile = new StringBuilder();

                // Holds the finished detail lines in group order; they are written after the
                // header line.
                List<string> recList = new List<string>();

                // Starts as the four-digit year; the switch appends the quarter's last month, so
                // 2024 quarter 2 becomes "202406".
                var taxYearQuarter = SelectedQtrYearToCalculate.PrYear.ToString() ?? "";

                // Receives one row per employee per calendar month in which that employee has a
                // paid payroll inside the quarter's date range, as the query groups by EmpNbr and
                // month.
                var paidemplist = new WahooTable<EmployeesWithPay>();
                WahooTableConfiguration(paidemplist);

                DateTime start = new DateTime();
                DateTime end = new DateTime();
                // These month numbers are replaced in the switch and are matched against the Mon
                // column to set the three employment-month flags.
                int firstmonth = 1;
                int secondmonth = 2;
                int thirdmonth = 3;

                string empquery = string.Empty;
                // Each quarter sets its suffix, its three month numbers and its first-to-last-day
                // range, then loads the paid-month rows. For example, quarter 3 of 2024 queries
                // 20240701 through 20240930 and checks months 7, 8 and 9.
                switch (SelectedQtrYearToCalculate.PrQuarter)
                {
                    case 1:
                        taxYearQuarter = taxYearQuarter + "03";
                        firstmonth = 1;
                        secondmonth = 2;
                        thirdmonth = 3;
                        start = new DateTime(SelectedQtrYearToCalculate.PrYear ?? 2024, 1, 1);
                        end = new DateTime(SelectedQtrYearToCalculate.PrYear ?? 2024, 3, 31);
                        empquery = $"select EmpNbr,MONTH(PRPayDate) as Mon from GLTransPaidPRs where PRPayDate between '{start.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' and '{end.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' " +
                      $"group by empnbr,Month(PRPayDate)";
                        paidemplist.Rows.SuppressChangeNotifications = true;
                        await paidemplist.PrepareWahooQueryAndReadResults(empquery);
                        break;
                    case 2:
                        taxYearQuarter = taxYearQuarter + "06";
                        firstmonth = 4;
                        secondmonth = 5;
                        thirdmonth = 6;
                        start = new DateTime(SelectedQtrYearToCalculate.PrYear ?? 2024, 4, 1);
                        end = new DateTime(SelectedQtrYearToCalculate.PrYear ?? 2024, 6, 30);
                        empquery = $"select EmpNbr,MONTH(PRPayDate) as Mon from GLTransPaidPRs where PRPayDate between '{start.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' and '{end.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' " +
                       $"group by empnbr,Month(PRPayDate)";
                        paidemplist.Rows.SuppressChangeNotifications = true;
                        await paidemplist.PrepareWahooQueryAndReadResults(empquery);
                        break;
                    case 3:
                        taxYearQuarter = taxYearQuarter + "09";
                        firstmonth = 7;
                        secondmonth = 8;
                        thirdmonth = 9;
                        start = new DateTime(SelectedQtrYearToCalculate.PrYear ?? 2024, 7, 1);
                        end = new DateTime(SelectedQtrYearToCalculate.PrYear ?? 2024, 9, 30);
                        empquery = $"select EmpNbr,MONTH(PRPayDate) as Mon from GLTransPaidPRs where PRPayDate between '{start.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' and '{end.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' " +
                        $"group by empnbr,Month(PRPayDate)";
                        paidemplist.Rows.SuppressChangeNotifications = true;
                        await paidemplist.PrepareWahooQueryAndReadResults(empquery);
                        break;
                    case 4:
                        taxYearQuarter = taxYearQuarter + "12";
                        firstmonth = 10;
                        secondmonth = 11;
                        thirdmonth = 12;
                        start = new DateTime(SelectedQtrYearToCalculate.PrYear ?? 2024, 10, 1);
                        end = new DateTime(SelectedQtrYearToCalculate.PrYear ?? 2024, 12, 31);
                        empquery = $"select EmpNbr,MONTH(PRPayDate) as Mon from GLTransPaidPRs where PRPayDate between '{start.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' and '{end.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' " +
                        $"group by empnbr,Month(PRPayDate)";
                        paidemplist.Rows.SuppressChangeNotifications = true;
                        await paidemplist.PrepareWahooQueryAndReadResults(empquery);
                        break;
                    // A quarter value outside 1 to 4, including null, gets the "03" suffix and
                    // months 1 to 3.
                    default:
                        //q1
                        taxYearQuarter = taxYearQuarter + "03";
                        firstmonth = 1;
                        secondmonth = 2;
                        thirdmonth = 3;
                        start = new DateTime(SelectedQtrYearToCalculate.PrYear ?? 2024, 7, 1);
                        end = new DateTime(SelectedQtrYearToCalculate.PrYear ?? 2024, 9, 30);
                        empquery = $"select EmpNbr,MONTH(PRPayDate) as Mon from GLTransPaidPRs where PRPayDate between '{start.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' and '{end.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' " +
                       $"group by empnbr,Month(PRPayDate)";
                        paidemplist.Rows.SuppressChangeNotifications = true;
                        await paidemplist.PrepareWahooQueryAndReadResults(empquery);
                        break;
                }

                // An OrgState that does not parse as a StateType falls back to MI. In the header
                // built next, the ZIP extension is whatever follows the first five characters
                // after padding to five: "490011234" gives "1234", and "49001" gives "".
                if (!Enum.TryParse(AppSettings.OrgState, out StateType stat))
                    stat = StateType.MI;

                // Creation of the file
                MIUIUploadFile texthead = new()
                {
                    EmployerName = AppSettings.OrgName,
                    City = AppSettings.OrgCity,
                    State1 = stat,
                    AddressLine1 = AppSettings.OrgAddressLine1,
                    AddressLine2 = AppSettings.OrgAddressLine2,
                    TaxYearQuarter = taxYearQuarter,
                    ZipCode = (AppSettings.OrgZip ?? "00000").TrimAndPadRight(5),
                    ZipCodeExtension = ((AppSettings.OrgZip ?? "000000000")).PadRight(5).Substring(5),
                    EmployerAccountNumber = UiaEmployerNumber,
                    ApportionmentProgram = "N",
                    TerminatingBusinessIndicator = "N"
                };

                // Each SSN group yields one detail record.
                foreach (var ssnGroup in empsWithEarnings)
                {
                    if (empTypeToExcludeList == null || !empTypeToExcludeList.Contains(ssnGroup.Key, StringComparer.OrdinalIgnoreCase))
                    {
                        //we can just keep using wages as there are no separted wages, no auto claim given
                        decimal wages = ssnGroup.Sum(s => s.QTDGrossWages - s.QTDBenefitWages) ?? 0m;
                        // Wages are gross minus benefit wages, summed over every row in the group.
                        // For example, rows of 3000 minus 0 and 2000 minus 500 give 4500. A row
                        // with either value null has a null difference, and Sum over nullable
                        // decimals skips it. Name and SSN come from the group's first row only.
                        var firstRow = ssnGroup.First();
                        //find file
                        var employeeRecord = _employees.Rows.FirstOrDefault(fd => string.Equals(fd.EmpNbr, ssnGroup.First().EmpNbr, StringComparison.CurrentCulture));
                        // Each flag is 1 when the group's first EmpNbr has a paid-month row for
                        // that month. For example, pay in April and June only in quarter 2 gives
                        // 1, 0, 1. Other EmpNbrs in the same SSN group are not checked.
                        int empmo1 = 0;
                        var paidMonthRow = paidemplist.Rows.FirstOrDefault(fd => string.Equals(fd.EmpNbr, firstRow.EmpNbr, StringComparison.CurrentCulture) && fd.Mon.GetValueOrDefault() == firstmonth);
                        if (paidMonthRow != null)
                            empmo1 = 1;
                        int empmo2 = 0;
                        paidMonthRow = paidemplist.Rows.FirstOrDefault(fd => string.Equals(fd.EmpNbr, firstRow.EmpNbr, StringComparison.CurrentCulture) && fd.Mon.GetValueOrDefault() == secondmonth);
                        if (paidMonthRow != null)
                            empmo2 = 1;
                        int empmo3 = 0;
                        paidMonthRow = paidemplist.Rows.FirstOrDefault(fd => string.Equals(fd.EmpNbr, firstRow.EmpNbr, StringComparison.CurrentCulture) && fd.Mon.GetValueOrDefault() == thirdmonth);
                        if (paidMonthRow != null)
                            empmo3 = 1;

                        //WritingData
                        MIUIRwRecord empdatarecord = new MIUIRwRecord()
                        {
                            EmployerAccountNumber = UiaEmployerNumber,
                            UnitNumber = "000",
                            TaxYearQuarter = taxYearQuarter,
                            EmploymentMonth1 = empmo1,
                            EmploymentMonth2 = empmo2,
                            EmploymentMonth3 = empmo3,
                            SocialSecurityNumber = firstRow.SSN.FixSsn(),
                            EmployeeLastName = firstRow.LastName,
                            EmployeeFirstName = firstRow.FirstName,
                            EmployeeMiddleNameOrInitial = firstRow.MI,
                            WagesTipsAndOtherCompensation = wages
                        };
                        // The seasonal flag comes from the _employees row matched on the first
                        // EmpNbr; when no such row exists the indicator is "N".
                        empdatarecord.SeasonalIndicator = (employeeRecord?.SeasonalFlag == true) ? "Y" : "N";
                        // Owner/officer, adjustment code, obligation gross wages and visa wage
                        // indicator are written with the same fixed values for every employee.
                        empdatarecord.OwnerOfficerIndicator = "N";
                        empdatarecord.AdjustmentCode = 0;
                        empdatarecord.ObligationGrossWages = 0.00M;
                        empdatarecord.VisaWageIndicator = "N";

                        // The record's ToString result is the exact line placed in the file.
                        string empdataline = empdatarecord.ToString();

                        recList.Add(empdataline);
                    }

                }

                //header first
                StringBuilder sb = new StringBuilder();

            

                // The header line must come first, followed by the detail lines in the order they
                // were built.
                sb.AppendLine(texthead.ToString());

                foreach (var cr in recList)
                    sb.AppendLine(cr);

                // The file is named from the quarter end date in the chosen folder, so quarter 1
                // of 2024 gives "03-31-2024.txt". Running again for the same quarter and folder
                // overwrites that file.
                await File.WriteAllTextAsync(Path.Combine(Mi1028Path, $"{quarterEndDate.ToString("MM-dd-yyyy")}.txt"), sb.ToString());

                WpfMessageBox.Show(this.WpfWindow, "File saved successfully.", "File Saved", MessageBoxButton.OK, MessageBoxImage.Information);

                // The busy window stays up until the success message is closed.
                HideBusy();

            }
            catch (Exception ex)
            {
                HideBusy(true);

                _logger?.LogError(ex, "There was an issue creating the MI 1028 E-file.");

                WpfMessageBox.Show(this.WpfWindow, "There was an issue creating the MI 1028 E-file. Please try again.", "File Creation Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, 0, ex);
            }
        }

        /// <summary>
        /// After a Yes confirmation, marks the current quarter as uncalculated by writing
        /// UncalcedEmployerId into its EmployerId and saving it. A quarter that already carries the
        /// marker, or no current item, leads to no prompt and no change.
        /// </summary>
        [RelayCommand]
        private async Task Uncalculate941()
        {
            try
            {
                if (CurrentItem == null)
                    return;

                if (!CurrentItem.EmployerId.Equals(UncalcedEmployerId, StringComparison.OrdinalIgnoreCase))
                {
                    if (WpfMessageBox.Show(this.WpfWindow, "Are you sure you would like to uncalculate this quarter's taxes?", "Uncalculate Quarterly Taxes", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        CurrentItem.EmployerId = UncalcedEmployerId;

                        // The row is saved before CanUncalculate is raised, so anything that reads
                        // that property sees the marker already stored.
                        await QuarterlyTaxTable.UpdateAsync(CurrentItem);

                        OnPropertyChanged(nameof(CanUncalculate));

                        WpfMessageBox.Show(this.WpfWindow, "The quarterly taxes were successfully uncalculated.", "Uncalculate Successful", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including in the confirmation or the save, is logged and shown with
                // the exception attached instead of being thrown from the command.
                _logger?.LogError(ex, "There was an issue uncalculating the selected 941.");

                WpfMessageBox.Show(this.WpfWindow, "There was an issue uncalculating the selected 941. Please try again.", "Uncalculation Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, 0, ex);
            }
        }
    }
}
