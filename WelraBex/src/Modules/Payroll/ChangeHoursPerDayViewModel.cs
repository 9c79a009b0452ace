/*
 * Sets the HoursPerDay column of PrFile to one value for all employees, all active employees, one
 * department, or the active employees of one department. OnLoadedAsync loads the departments that
 * the department choice is checked against. HoursPerDayAsync validates the input, builds one
 * UPDATE statement from the scope flags, and runs it in a transaction. It commits unless
 * cancellation was requested, in which case it rolls back. Cancellation is seen only at the two
 * token checks, and an exception rolls back any open transaction before the error is shown.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using CogUiFramework.CogUiBase.WpfMessageBox;
using Microsoft.Extensions.Logging;
using Galteza.Data.Tables;
using WelraBex.Common;
using WahooORM;

namespace WelraBex.Modules.Payroll;

public partial class ChangeHoursPerDayViewModel : GaltezaBaseViewModel
{
    public WahooTable<Departments> DepartmentTable { get; } = new();

    [ObservableProperty] private decimal _hours;
    [ObservableProperty] [NotifyPropertyChangedFor(nameof(IsByDepartment))] private bool _allActiveOnly;
    [ObservableProperty] [NotifyPropertyChangedFor(nameof(IsByDepartment))] private bool _allEmployees = true;
    /// <summary>
    /// This is true for either department scope. The scope flags raise a change for it, so bindings
    /// such as a department picker's enabled state follow the selected scope.
    /// </summary>
    public bool IsByDepartment => ActiveByDepartment || ByDepartment;
    [ObservableProperty] [NotifyPropertyChangedFor(nameof(IsByDepartment))] private bool _byDepartment;
    [ObservableProperty] [NotifyPropertyChangedFor(nameof(IsByDepartment))] private bool _activeByDepartment;
    [ObservableProperty] private short? _departmentNbr;

    private readonly Microsoft.Extensions.Logging.ILogger<ChangeHoursPerDayViewModel> _logger;

    public ChangeHoursPerDayViewModel(Microsoft.Extensions.Logging.ILogger<ChangeHoursPerDayViewModel> logger) : this()
    {
        _logger = logger;
    }

    public ChangeHoursPerDayViewModel() { }

    /// <summary>
    /// IncludeCancelCommand generates a companion cancel command that signals the token passed
    /// here.
    /// </summary>
    [RelayCommand(IncludeCancelCommand = true)]
    private async Task HoursPerDayAsync(CancellationToken token)
    {
        int transId = 0;
        // Records whether the catch block still has an open transaction to roll back. It is
        // cleared after the commit and after the cancel rollback, so a later exception does not
        // roll back a second time.
        bool transactionOpen = false;
        try
        {
            // Only the upper bound is enforced here, and a value of exactly 24 passes.
            if (Hours > 24)
            {
                WpfMessageBox.Show(WpfWindow, "The hours per day must be less than or equal to 24.",
                    "Invalid hours per day", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // All returns true when DepartmentNbr matches no loaded department, including when the
            // department table is empty, so a department-scoped update is blocked in those cases.
            if (IsByDepartment && DepartmentTable.Rows.All(d => d.DeptNbr != DepartmentNbr))
            {
                WpfMessageBox.Show(WpfWindow, "Please select a department.", "No department selected",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // F2 fixes two decimals, e.g. 7.5 becomes 7.50; the invariant culture keeps the decimal
            // point as '.', so a culture with a comma decimal separator cannot put a comma into the SQL.
            StringBuilder sqlTextBuilder = new($"UPDATE {nameof(PrFile)} SET HoursPerDay={Hours.ToString("F2", CultureInfo.InvariantCulture)}");
            // Traced scopes: all employees adds no WHERE clause, all active adds WHERE
            // ActiveStatus='A', department 3 adds WHERE DeptNbr=3, and active in department 3 adds
            // WHERE DeptNbr=3 AND ActiveStatus='A'.
            if (IsByDepartment || AllActiveOnly)
            {
                sqlTextBuilder.Append(" WHERE ");
                if (IsByDepartment)
                {
                    sqlTextBuilder.Append("DeptNbr=" + DepartmentNbr);
                    if (ActiveByDepartment)
                    {
                        sqlTextBuilder.Append(" AND ");
                    }
                }

                if (AllActiveOnly || ActiveByDepartment)
                {
                    sqlTextBuilder.Append("ActiveStatus='A'");
                }
            }

            // A cancel requested before this point ends the command before any transaction is
            // opened, so there is nothing to undo.
            if (token.IsCancellationRequested)
            {
                WpfMessageBox.Show(WpfWindow, "The hours per day task has been canceled.", "Update canceled",
                    MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            // The returned id ties the update, the commit and any rollback to the same
            // transaction.
            transId = await WahooConnection.TransactionMaintAsync();
            transactionOpen = true;
            await WahooConnection.ExecuteNonQueryAsync(sqlTextBuilder.ToString(), transId);

            // A cancel that arrives while the update runs rolls the update back instead of
            // committing it.
            if (token.IsCancellationRequested)
            {
                await WahooConnection.TransactionMaintAsync(transId, SharedCode.TransactionActionEnum.Rollback);
                transactionOpen = false;
                WpfMessageBox.Show(WpfWindow, "The hours per day task has been canceled.", "Update canceled",
                    MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            await WahooConnection.TransactionMaintAsync(transId, SharedCode.TransactionActionEnum.Commit);
            transactionOpen = false;
            WpfMessageBox.Show(WpfWindow, "The hours per day have been updated successfully.", "Update successful",
                MessageBoxButton.OK, MessageBoxImage.Information);
            WpfWindow.Close();
        }
        catch (Exception e)
        {
            _logger?.LogError(e, "An error occurred when changing the hours per day.");
            if (transactionOpen)
            {
                // A failed rollback is logged and swallowed, so the user still sees the original
                // error in the message below.
                try
                {
                    await WahooConnection.TransactionMaintAsync(transId, SharedCode.TransactionActionEnum.Rollback);
                }
                catch (Exception rollbackException)
                {
                    _logger?.LogError(rollbackException, "Unable to roll back the hours per day transaction.");
                }
            }
            WpfMessageBox.Show(WpfWindow, "An error occurred when changing the hours per day. Please try again.",
                "Error Changing Hours Per Day", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK,
                MessageBoxOptions.None, 0, e);
        }
    }

    [RelayCommand]
    private void Close()
    {
        WpfWindow.Close();
    }

    public override async Task OnLoadedAsync(object passed)
    {
        try
        {
            ShowBusy("Loading Data");
            await base.OnLoadedAsync(passed);

            RefreshUserSecurityRights(MenuId.ChangeHoursPerDay);

            WahooTableConfiguration(DepartmentTable);
            // Name joins the number and the name with a space, so department 3 named Sales shows
            // as "3 Sales". DeptNbr is kept for the department check in HoursPerDayAsync.
            await DepartmentTable.PrepareWahooQueryAndReadResults(
                @"SELECT COALESCE(CONCAT(DeptNbr, ' ', Name), Name) AS Name, DeptNbr FROM Departments");
        }
        catch (Exception exception)
        {
            // If loading fails, the window reports the error and closes instead of offering a
            // department list that may be incomplete.
            HideBusy();
            _logger?.LogError(exception, "Unable to load Change Hours Per Day.");
            WpfMessageBox.Show(WpfWindow, "Unable to load Change Hours Per Day.", "Load Error", MessageBoxButton.OK,
                MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, 0, exception);
            IsLoadedCompleted = true;
            WpfWindow.Close();
        }
        finally
        {
            HideBusy();
        }
    }
}
