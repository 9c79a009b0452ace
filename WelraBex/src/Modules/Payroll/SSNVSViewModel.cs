/*
 * Builds a fixed-width verification text file from the employees selected in the window's grid,
 * optionally adding each employee's dependents, and later reads a returned file in the same
 * 130-character layout back into a results list. OnLoadedAsync must run first: it loads employees
 * and dependents, attaches each employee's dependents to DependentsList, and sets FmlaExempt on
 * rows with an invalid SSN or a missing name, which the export then skips. Export and import share
 * one layout: columns 83–96 hold the PrFileId or dependent SequenceNbr with an E or D tag, and the
 * reader uses it to find the person again. SSNVSResults turns one returned line and the matched
 * person into a display row.
 */
using WelraBex.Common;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.CustomData;
using Galteza.Data.Extensions;
using Galteza.Data.Tables;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text;
using System.Windows;
using WahooORM;
using static CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox;

namespace WelraBex.Modules.Payroll
{

    public partial class SSNVSViewModel : GaltezaBaseViewModel
    {

        /// <summary>
        /// Loaded in OnLoadedAsync with the columns the export needs; the reader resolves "E" lines
        /// against this table by PrFileId.
        /// </summary>
        [ObservableProperty]
        WahooTable<PrFile> employeeTable = new WahooTable<PrFile>();

        /// <summary>
        /// Holds every dependent row, unfiltered; the reader resolves "D" lines against it by
        /// SequenceNbr.
        /// </summary>
        [ObservableProperty]
        WahooTable<Depend> dependentsTable = new WahooTable<Depend>();

        /// <summary>
        /// When true, the export writes dependent records after each employee and adds "_dep" to
        /// the suggested file name.
        /// </summary>
        [ObservableProperty]
        bool includeDep;

        /// <summary>
        /// Replaced with a new collection on each read, so results from an earlier file are
        /// dropped.
        /// </summary>
        [ObservableProperty]
        SynchronizedObservableCollection<SSNVSResults> resultsTable;
        /// <summary>
        /// Stays null when the parameterless constructor is used, which is why every log call uses
        /// the null-conditional form.
        /// </summary>
        private readonly ILogger<SSNVSViewModel> _logger;

        #region Constructor

        public SSNVSViewModel(ILogger<SSNVSViewModel> logger) : this()
        {
            _logger = logger;
        }

        public SSNVSViewModel() { }

        #endregion

        [RelayCommand]
        private void IrsLogin()
        {
            // UseShellExecute is needed to open a URL, so the system's default browser handles it
            // instead of a process being launched directly.
            var psi = new ProcessStartInfo
            {
                FileName = "https://secure.ssa.gov/RIL/SiView.action?LVL=7&URL=/RIL/bso",
                UseShellExecute = true
            };
            Process.Start(psi);
        }

        [RelayCommand]
        private async Task CreateSSNVSFile()
        {
            // get checked employees to submit
            var selEmployees = ((SSNVSWindow)WpfWindow).PrFileGrid.SelectedItems;

            // Selection comes straight from the window's grid, so this command only works when
            // WpfWindow is an SSNVSWindow.
            if (selEmployees.Count == 0)
            {
                _ = WpfMessageBox.Show(WpfWindow, "Please select one or more employees to include in the verification file.", "No Employees Selected", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // Sort them by SSN
            var sortedList = selEmployees.Cast<PrFile>().OrderBy(ee => ee.SSN).ToWahooObservableCollection();

            // Stays empty unless dependents are included; it only affects the suggested file name.
            var depStr = "";

            // Counts only employee records written; dependent records never increment it.
            var recCount = 0;

            if (IncludeDep) depStr = "_dep";

            ShowBusy("Generating Verification File");

            // All records go into this one builder and are written as a whole at the end; 130 is
            // only the starting capacity.
            var sb = new StringBuilder(130);

            try
            {
                foreach (var item in sortedList)
                {
                    // FmlaExempt is set by OnLoadedAsync for rows with an invalid SSN or an empty
                    // first or last name, so those employees are left out silently.
                    if (item is null || item.FmlaExempt == true) continue;

                    var suffix = "";

                    // Record layout: SSN 9, "TPV" 3, "214" 3, last name 13, first name 10, middle
                    // 7, DOB 8 as MMddyyyy, blank 30, id 14, blank 26, "OEVS" 4, "000" 3, for 130
                    // characters before the line break.
                    sb.Append($"{item.SSN.FixSsn().TrimAndPadLeft(9)}");

                    sb.Append("TPV");

                    sb.Append("214");

                    // Longer names are cut to 13 characters, trimmed, then padded back to 13; for
                    // example, a 16-letter last name keeps its first 13 letters.
                    if (item.LastName?.Length > 13)
                    { sb.Append(item.LastName?[..13].Trim().PadRight(13)); }
                    else
                    { sb.Append(item.LastName?.Trim().PadRight(13)); }

                    if (item.FirstName?.Length > 10)
                    {
                        sb.Append(item.FirstName?[..10].Trim().PadRight(10));
                    }
                    else
                    {
                        sb.Append(item.FirstName?.Trim().PadRight(10));
                    }

                    // suffix is empty here, so PadRight(7) writes seven spaces and keeps the
                    // following columns aligned.
                    if (string.IsNullOrEmpty(item.MI))
                    {
                        sb.Append(suffix.PadRight(7));
                    }
                    else
                    {
                        sb.Append(item.MI?.Trim().PadRight(7));
                    }

                    // A missing date becomes DateTime's default value and is written as
                    // "01010001".
                    sb.Append($"{item.DateOfBirth.GetValueOrDefault().ToString("MM")}{item.DateOfBirth.GetValueOrDefault().ToString("dd")}{item.DateOfBirth.GetValueOrDefault().ToString("yyyy")}");

                    sb.Append(suffix.TrimAndPadLeft(30));//separator

                    // For example, PrFileId 42 gives "42:E". The reader splits this field on ':'
                    // and int.TryParse accepts the surrounding pad spaces.
                    var personIdField = item.PrFileId + ":E";

                    sb.Append(personIdField.TrimAndPadLeft(14));

                    // The reader takes the result code from column 97, the first column of this
                    // 26-wide blank field.
                    sb.Append(suffix.TrimAndPadLeft(26));

                    sb.Append("OEVS");

                    sb.Append("000");

                    sb.AppendLine();

                    // ensure that 130 is max length
                    var rec = sb.ToString()[..130];

                    if (rec.Length != 130)
                    {
                        _ = WpfMessageBox.Show(WpfWindow, $" Each line has to have 130 characters. Employee {rec[16..39]} has improper data.", "Invalid Length", MessageBoxButton.OK, MessageBoxImage.Stop);
                        HideBusy(true);
                        return;
                    }

                    recCount++;

                    // DependentsList is filled in OnLoadedAsync by matching EmpNbr, so it is empty
                    // unless that load has run.
                    if (IncludeDep && item.DependentsList != null)
                    {
                        foreach (var dep in item.DependentsList.Rows)
                        {
                            // check for valid ssn
                            if (Validators.IsValidSsn(dep.SSN ?? String.Empty) == false)
                            {
                                HideBusy(true);
                                _ = WpfMessageBox.Show(WpfWindow, $" Dependent {dep.FullName}'s SSN for employee nbr: {item.EmpNbr} {item.FullName} is invalid. {Environment.NewLine} Please correct this or de-select the employee from the list.", "Invalid SSN", MessageBoxButton.OK, MessageBoxImage.Stop);
                                return;
                            }

                            sb.Append($"{dep.SSN.FixSsn().TrimAndPadLeft(9)}");

                            sb.Append("TPV");

                            sb.Append("214");

                            // Dependent names are trimmed, left-justified and cut to their field
                            // widths, as employee names are.
                            sb.Append(dep.LastName?.Trim().TrimAndPadRight(13));

                            sb.Append(dep.FirstName?.Trim().TrimAndPadRight(10));

                            sb.Append(dep.MI?.Trim().TrimAndPadRight(7));

                            sb.Append($"{dep.DOB.GetValueOrDefault().ToString("MM")}{dep.DOB.GetValueOrDefault().ToString("dd")}{dep.DOB.GetValueOrDefault().ToString("yyyy")}");

                            suffix = "";

                            sb.Append(suffix.TrimAndPadLeft(30));//separator

                            // The "D" tag makes the reader look the number up by SequenceNbr in
                            // DependentsTable instead of the employee table.
                            personIdField = dep.SequenceNbr + ":D";

                            sb.Append(personIdField.TrimAndPadLeft(14));

                            sb.Append(suffix.TrimAndPadLeft(26));

                            sb.Append("OEVS");

                            sb.Append("000");

                            sb.AppendLine();

                            rec = sb.ToString().Substring(0, 130);

                            if (rec.Length != 130)
                            {
                                _ = WpfMessageBox.Show(WpfWindow, $" Each line has to have 130 characters. Dependent {rec[16..39]} has improper data.", "Invalid Length", MessageBoxButton.OK, MessageBoxImage.Stop);
                                HideBusy(true);
                                return;
                            }
                        }
                    }
                }

                HideBusy(true);

                // Reached when every selected row was skipped as FmlaExempt, since only employee
                // records are counted.
                if (recCount == 0)
                {
                    _ = WpfMessageBox.Show(WpfWindow, "No valid Employees/Dependents selected.", "No Valid People", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }

                // The suggested name is SSNVS_ followed by month-day-year without zero padding,
                // plus "_dep" when dependents are included.
                var saveFileDialog = new Microsoft.Win32.SaveFileDialog
                {
                    Filter = "txt files (*.txt)|*.txt", // Filter files by extension
                    FileName = $"SSNVS_{DateTime.Now.Month}-{DateTime.Now.Day}-{DateTime.Now.Year}{depStr}.txt",
                    ClientGuid = Galteza.Data.Common.FileDialogGuids.SSNVS
                };

                // Process save file dialog box results
                if (saveFileDialog.ShowDialog() != true) return;

                // Cancelling the dialog returns before this point, so the built text is discarded.
                await File.WriteAllTextAsync(saveFileDialog.FileName, sb.ToString());

                _ = WpfMessageBox.Show(WpfWindow, "File successfully created.", "Export Complete", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                HideBusy(true);
                _logger?.LogError(ex, "There was an issue with creating the file.");
                _ = WpfMessageBox.Show(WpfWindow, "There was an issue with creating the file.", "File Creation Error", MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);

            }
        }

        [RelayCommand]
        private async Task ReadSSNVSResults()
        {
            try
            {
                // ClientGuid matches the save dialog, so both dialogs share the folder they last
                // used.
                var openFileDialog = new Microsoft.Win32.OpenFileDialog
                {
                    Filter = "txt files (*.txt)|*.txt", // Filter files by extension
                    FilterIndex = 2,
                    ClientGuid = Galteza.Data.Common.FileDialogGuids.SSNVS
                };

                // Process open file dialog box results
                if (openFileDialog.ShowDialog() != true) return;

                // open/read all rows and fill listbox

                var lines = File.ReadAllLines(openFileDialog.FileName);

                ShowBusy("Compiling Results");

                ResultsTable = new SynchronizedObservableCollection<SSNVSResults>();

                if (lines.Length > 0)
                {
                    for (var i = 0; i < lines.Length; i++)
                    {
                        var str = lines[i];

                        // File.ReadAllLines strips line breaks, so only lines of exactly the
                        // record width are parsed; headers or short lines are skipped.
                        if (str.Length != 130) continue;

                        var results = new SSNVSResults();

                        // Columns 83–96 are the 14-wide person id field written by the export,
                        // such as "42:E" with padding.
                        var idParts = str[83..97].Split(":");

                        if (idParts.Length != 2) continue;

                        // A non-numeric id leaves personid at 0, which then finds no employee or
                        // dependent unless one has that id.
                        _ = int.TryParse(idParts[0], out var personid);

                        var empOrDep = idParts[1];

                        // The SSN read from the file replaces the one FromString copies from the
                        // stored record.
                        var ssn = str[..9];

                        // Any tag other than "E" or "D" falls out of the switch, and the line is
                        // ignored.
                        switch (empOrDep)
                        {
                            case "E":
                                var emp = EmployeeTable.Rows.FirstOrDefault(fd => fd.PrFileId == personid);
                                if (emp == null) continue;
                                results.FromString(str, emp, null);
                                if (!string.IsNullOrEmpty(ssn)) results.SSN = ssn.ToSsn();
                                ResultsTable.Add(results);
                                continue;
                            case "D":
                                var dep = DependentsTable.Rows.FirstOrDefault(fd => fd.SequenceNbr == personid);
                                if (dep == null) continue;
                                results.FromString(str, null, dep);
                                if (!string.IsNullOrEmpty(ssn)) results.SSN = ssn.ToSsn();
                                ResultsTable.Add(results);
                                continue;
                        }
                    }
                }
                else
                {
                    HideBusy(true);
                    _ = WpfMessageBox.Show(WpfWindow, "No data found in file.", "No Data", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }

                // Lines were present, but none had the right length, a valid id and a matching
                // person.
                if (ResultsTable.Count == 0)
                {
                    HideBusy(true);
                    _ = WpfMessageBox.Show(WpfWindow, "Invalid file data format. Unable to read results.", "Invalid Data", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }

                // sort by emp nbr & dependents
                ResultsTable.Sort(st => GetEmpSortStringSSNVS(st), StringComparer.OrdinalIgnoreCase);

                HideBusy(true);
            }
            catch (Exception ex)
            {
                HideBusy(true);
                _logger?.LogError(ex, "There was an issue with reading the file.");
                _ = WpfMessageBox.Show(WpfWindow, "There was an issue with reading the file.", "File Reading Error", MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);
            }

            await Task.Delay(1);
        }

        #region Misc

        /// <summary>
        /// The number is prefixed with zeros and its last eight characters are kept, so "123"
        /// becomes "00000123" and sorts numerically among numbers of up to eight digits. Dependents
        /// carry their employee's EmpNbr, so they sort next to that employee.
        /// </summary>
        private static string GetEmpSortStringSSNVS(SSNVSResults e)
        {
            if (e is null) return string.Empty;
            var sortEmp = ("00000000000" + e.EmpNbr);
            return sortEmp[^8..];
        }

        private static string GetEmpSortString(PrFile e)
        {
            if (e is null) return string.Empty;
            var sortEmp = ("00000000000" + e.EmpNbr);
            return sortEmp[^8..];
        }

        /// <summary>
        /// Starts false, so the first click sorts descending; the load itself sorts with
        /// EmployeeNumberCompare rather than this key.
        /// </summary>
        private bool _employeesDescending;

        /// <summary>
        /// The A-Z button: sorts the employee list by employee number, turning between ascending and
        /// descending on each click.
        /// </summary>
        [RelayCommand]
        private void ToggleAscendingDescending()
        {
            _employeesDescending = !_employeesDescending;
            if (_employeesDescending)
                EmployeeTable.Rows.SortDescending(GetEmpSortString, StringComparer.OrdinalIgnoreCase);
            else
                EmployeeTable.Rows.Sort(GetEmpSortString, StringComparer.OrdinalIgnoreCase);
        }

        #endregion

        #region Host Overrides

        /// <summary>
        /// Runs when the window loads; the export and the reader both depend on the tables, the
        /// DependentsList values and the FmlaExempt flags it sets.
        /// </summary>
        public override async Task OnLoadedAsync(object passed)
        {
            try
            {
                ShowBusy("Loading Employees");
                await base.OnLoadedAsync(passed);

                RefreshUserSecurityRights(MenuId.SSNVerification);

                WahooTableConfiguration(EmployeeTable);
                WahooTableConfiguration(DependentsTable);

                // disable change notification for speed
                EmployeeTable.Rows.SuppressChangeNotifications = true;
                DependentsTable.Rows.SuppressChangeNotifications = true;

                // Type 'Z' employees are excluded, and only the columns used by the export and the
                // results rows are read.
                await EmployeeTable.PrepareWahooQueryAndReadResults("select EmpNbr,LastName,FirstName,DateOfBirth,SSN,MI,DateOfHire,ActiveStatus,PrFileId from PrFile where Type <> 'Z' order by EmpNbr");
                await DependentsTable.PrepareWahooQueryAndReadResults("select * from Depend");

                // Notifications are turned back on before any early return, so the grid sees the
                // rows even when the list is empty.
                EmployeeTable.Rows.SuppressChangeNotifications = false;
                DependentsTable.Rows.SuppressChangeNotifications = false;

                if (EmployeeTable.Rows.Count == 0)
                {
                    HideBusy(true);
                    _ = WpfMessageBox.Show(WpfWindow, "No employees found", "No Data", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }

                foreach (var emp in EmployeeTable.Rows)
                {
                    var isValid = Validators.IsValidSsn(emp.SSN ?? string.Empty);

                    // Each employee gets a new list on every load, so dependents are never added
                    // twice when the window is reloaded.
                    emp.DependentsList = new WahooTable<Depend>();

                    // The flag is reset first so an earlier value never carries over; after that
                    // it only marks rows the export must skip.
                    emp.FmlaExempt = false;

                    if (!isValid || string.IsNullOrEmpty(emp.LastName) || string.IsNullOrEmpty(emp.FirstName))
                    {
                        emp.FmlaExempt = true;
                    }

                    // string.Equals compares ordinally and is case-sensitive, so EmpNbr values
                    // must match exactly to link a dependent.
                    var deps = DependentsTable.Rows.Where(fd => string.Equals(fd.EmpNbr, emp.EmpNbr));

                    foreach (var dp in deps)
                    {
                        emp.DependentsList.Rows.Add(dp);
                    }
                }

                EmployeeTable.Rows.Sort(st => st, new EmployeeNumberCompare());

                HideBusy(false);
            }
            catch (Exception ex)
            {
                HideBusy(true);
                _logger?.LogError(ex, "Unable to load SSN Verfiy.");
                _ = WpfMessageBox.Show(WpfWindow, "Unable to load SSN Verify", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);
            }

        }


        #endregion

    }

    /// <summary>
    /// Display row for one returned line, with the person's details copied from the matched
    /// employee or dependent.
    /// </summary>
    public class SSNVSResults : WahooRecord
    {

        public string Dependent { get; set; }

        public string Code { get; set; }

        public string ResultText { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string SSN { get; set; }

        public bool HasError { get; set; }

        public DateTime? DateOfBirth { get; set; }

        public DateTime? DateOfHire { get; set; }

        public string EmpNbr { get; set; }

        /// <summary>
        /// Only one of emp and dep is expected; if dep is given, it wins and DateOfHire stays null.
        /// </summary>
        public void FromString(string str, PrFile emp, Depend dep)
        {
            // Column 97 holds the one-character result code; this is null only when str is null,
            // because callers pass 130-character lines.
            Code = str?.Substring(97, 1);

            if (dep != null)
            {
                Dependent = "Dep";
                DateOfBirth = dep.DOB;
                FirstName = dep.FirstName;
                LastName = dep.LastName;
                SSN = dep.SSN;
                EmpNbr = dep.EmpNbr;
            }
            else
            {
                Dependent = "Emp";
                DateOfBirth = emp?.DateOfBirth;
                DateOfHire = emp?.DateOfHire;
                FirstName = emp?.FirstName;
                LastName = emp?.LastName;
                SSN = emp?.SSN;
                EmpNbr = emp?.EmpNbr;
            }


            if (string.IsNullOrEmpty(Code))
            {
                ResultText = "Error Reading Result";
                return;
            }

            // A blank code means the line came back with no error flagged.
            if (Code == " ")
            {
                ResultText = "SSN and DOB Verified";
                return;
            }

            HasError = true;

            // A code that is not a digit fails to parse, leaves code at 0, and is shown as
            // "Unknown error"; for example, "3" maps to name matches, DOB does not.
            _ = int.TryParse(Code, out var code);

            ResultText = code switch
            {
                1 => "SSN not on file (never issued)",
                3 => " Name matches; DOB does not match",
                5 => "Name does not match; DOB not checked",
                6 => "SSN did not verify;Other Reason",
                _ => "Unknown error",
            };
        }

    }
}
