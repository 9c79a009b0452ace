/*
 * Pads or cuts each payroll employee number to a fixed digit count and applies the change in the
 * database. Loading the window reads every EmpNbr from PRFile into _prFileTable. The zero-fill
 * command derives each new number from that snapshot. It refuses to run if two new numbers would
 * collide, and asks for confirmation before going on. It then calls the ChangeEmployeeNumber
 * procedure once per employee inside one transaction. On success the program shuts down; a failure
 * is rolled back, logged and shown.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using WelraBex.Common;
using CogUiFramework.CogUiBase.WpfMessageBox;
using Galteza.Data.Extensions;
using WahooORM;
using System.Linq;
using Microsoft.Extensions.Logging;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Threading.Tasks;

namespace WelraBex.Modules.Payroll
{
    public partial class ZeroFillEmployeeNumbersViewModel : GaltezaBaseViewModel
    {
        /// <summary>
        /// Digit count typed by the user; the command treats null and zero alike as not entered.
        /// </summary>
        [ObservableProperty]
        private int? _zeroFillValue;

        private readonly ILogger<ZeroFillEmployeeNumbersViewModel>? _logger;

        /// <summary>
        /// Filled once in OnLoadedAsync and read by the command without re-querying, so it stays
        /// empty if loading failed.
        /// </summary>
        private readonly WahooTable<PrFileEmpNbrOnly> _prFileTable = new();

        public ZeroFillEmployeeNumbersViewModel()
        {
        }

        /// <summary>
        /// The parameterless constructor leaves the logger null, which is why every log call uses
        /// the null-conditional operator.
        /// </summary>
        public ZeroFillEmployeeNumbersViewModel(ILogger<ZeroFillEmployeeNumbersViewModel> logger)
            : this()
        {
            _logger = logger;
        }

        [RelayCommand]
        private async Task ZeroFillEmployeeNumbersAsync()
        {
            int numberOfDigits = ZeroFillValue ?? 0;
            if (numberOfDigits == 0)
            {
                WpfMessageBox.Show(WpfWindow, "The number of digits to make employee numbers was not entered. Please enter in a value and try again.", "Unable to Adjust Employee Number Digits",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (_prFileTable.Rows.Count <= 0)
            {
                WpfMessageBox.Show(WpfWindow, "There are no employees set up.", "No employees",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            bool continueProcessing = WpfMessageBox.Show(WpfWindow, "Zero fill employee numbers now? This process may take a long time to complete.", "Zero fill employee numbers",
                    MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;

            if (continueProcessing)
            {
                ShowBusy("Processing employee numbers");
                try
                {
                    // empNbrList pairs each old number with its new one; empNbrTrimmed holds each
                    // number without leading zeros, used only to find the longest significant
                    // length.
                    List<ZeroFilledEmpNbr> empNbrList = new();
                    List<string> empNbrTrimmed = new();
                    foreach (var prFile in _prFileTable.Rows)
                    {
                        var trimmedEmpNbr = prFile.EmpNbr.TrimStart('0');
                        // An all-zero number such as "000" trims to empty, so it counts as "0"
                        // with length 1.
                        trimmedEmpNbr = trimmedEmpNbr.Length > 0 ? trimmedEmpNbr : "0";
                        empNbrTrimmed.Add(trimmedEmpNbr);
                        // Longer numbers keep their last numberOfDigits characters (at 5 digits,
                        // "0012345" becomes "12345"); shorter or equal ones are left-padded with
                        // zeros ("123" becomes "00123").
                        if (prFile.EmpNbr.Length > numberOfDigits)
                        {
                            empNbrList.Add(new(prFile.EmpNbr, prFile.EmpNbr[^numberOfDigits..]));
                        }
                        else
                        {
                            empNbrList.Add(new(prFile.EmpNbr, prFile.EmpNbr.PadLeft(numberOfDigits, '0')));
                        }
                    }

                    // Make sure we are not going to have any overlaps
                    if (empNbrList.Select(s => s.NewEmpNbr).HasDuplicates())
                    {
                        // Collisions come from padding or cutting, e.g. at 5 digits "1" and "01"
                        // both become "00001"; this check runs before the database is touched.
                        HideBusy();
                        WpfMessageBox.Show(WpfWindow, $"The zero fill employee number process would result in duplicate employee numbers, which are not allowed.{Environment.NewLine}Cannot continue.", "Zero fill employee numbers",
                            MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                    // If the target is shorter than the longest significant length, cutting drops
                    // nonzero leading digits ("123456" at 4 digits becomes "3456"), so the user
                    // must confirm.
                    var empNbrLength = empNbrTrimmed.Max(m => m.Length);
                    if (numberOfDigits < empNbrLength)
                    {
                        bool confirmTrimming = WpfMessageBox.Show(WpfWindow, $"Changing the employee numbers from {empNbrLength} digits to {ZeroFillValue} digits may result in some employee numbers not being changed.{Environment.NewLine}" +
                            "Are you sure you want to continue?", "Zero fill employee numbers",
                                    MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes;
                        if (!confirmTrimming)
                        {
                            HideBusy();
                            return;
                        }
                    }
                    ShowBusy("Filling in the employee numbers");
                    // All updates share this transaction, so a failure on any row rolls back every
                    // change made before it.
                    var transId = await WahooConnection.TransactionMaintAsync(0, SharedCode.TransactionActionEnum.StartTransaction);
                    try
                    {
                        foreach (var empNbr in empNbrList)
                        {
                            // Single quotes are doubled because the numbers are embedded in the
                            // SQL text as string literals.
                            string oldEmpNbr = empNbr.OldEmpNbr.Replace("'", "''");
                            string newEmpNbr = empNbr.NewEmpNbr.Replace("'", "''");
                            // Runs the procedure with the old number, then the new one; the
                            // selected return value comes back from ExecuteScalerAsync but is not
                            // inspected.
                            string sqlZfEmpNbr = $"DECLARE @return_value int EXEC @return_value = [ChangeEmployeeNumber] '{oldEmpNbr}', '{newEmpNbr}' SELECT 'Return Value'= @return_value";
                            await WahooConnection.ExecuteScalerAsync(sqlZfEmpNbr, transId);
                        }
                        await WahooConnection.TransactionMaintAsync(transId, SharedCode.TransactionActionEnum.CommitTransaction);
                    }
                    catch
                    {
                        await WahooConnection.TransactionMaintAsync(transId, SharedCode.TransactionActionEnum.RollbackTransaction);
                        // Rethrowing sends the error to the outer catch, which hides the busy
                        // indicator, logs it and shows it.
                        throw;
                    }
                    WpfMessageBox.Show(WpfWindow, $"Completed zero filling all employee numbers.", "Zero fill employee numbers",
                            MessageBoxButton.OK, MessageBoxImage.Information);
                    HideBusy(true);
                    // After a successful commit the program shuts down instead of returning to the
                    // window.
                    ShutdownProgram(WpfWindow);
                }
                catch (Exception e)
                {
                    HideBusy(true);
                    _logger?.LogError(e, "There was an issue with zero filling the employee numbers.");
                    WpfMessageBox.Show(WpfWindow, $"There was an issue with zero filling the employee numbers.", 
                        "Zero fill employee numbers failed", MessageBoxButton.OK, MessageBoxImage.Error, exception: e);
                }
            }
        }
        private class ZeroFilledEmpNbr
        {
            public ZeroFilledEmpNbr(string oldEmpNbr, string newEmpNbr)
            {
                OldEmpNbr = oldEmpNbr;
                NewEmpNbr = newEmpNbr;
            }
            public string OldEmpNbr { get; }
            public string NewEmpNbr { get; }
        }
        /// <summary>
        /// Maps only the EmpNbr column, matching the SELECT in OnLoadedAsync.
        /// </summary>
        private class PrFileEmpNbrOnly : WahooRecord
        {
            public string EmpNbr { get; set; } = string.Empty;
        }

        [RelayCommand]
        private void Cancel()
        {
            WpfWindow.Close();
        }
        public override async Task OnLoadedAsync(object passed)
        {
            try
            {
                // Warns about single-user use, runs the base load and refreshes rights for this
                // menu. It then configures _prFileTable before querying it.
                SingleUserWarning(WpfWindow);
                ShowBusy("Loading Window");
                await base.OnLoadedAsync(passed);
                RefreshUserSecurityRights(Galteza.Data.Tables.MenuId.PayrollZeroFillEmployeeNumbers);
                WahooTableConfiguration(_prFileTable);
                await _prFileTable.PrepareWahooQueryAndReadResults("SELECT EmpNbr FROM PRFile", 0);
                HideBusy();
            }
            catch (Exception ex)
            {
                HideBusy(true);
                _logger?.LogError(ex, $"Unable to load Zero Fill Employee Numbers.");
                WpfMessageBox.Show(WpfWindow, $"Unable to load Zero Fill Employee Numbers.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
            }
        }
    }
}
