/*
 * Lets a user pick an existing employee from the payroll file and renumber that employee through a
 * database stored procedure. OnLoadedAsync fills PrFileTable with PrFile rows and sorts them for
 * the combo box, which supplies SelectedComboItem, while TextBoxText holds the new number.
 * ChangeEmployeeNumberAsync checks both numbers, asks the database whether the old one exists and
 * the new one is free, asks for confirmation, and runs the procedure. On a zero return value it
 * updates the selected row in place. Busy indicators and message boxes bracket the steps, and
 * errors are logged when a logger was injected.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using CogUiFramework.CogUiBase.CogWindow;
using CogUiFramework.CogUiBase.WpfMessageBox;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Galteza.Data.Tables;
using WelraBex.Common;
using WahooORM;

namespace WelraBex.Modules.Payroll;

public partial class ChangeEmployeeNumberViewModel : GaltezaBaseViewModel
{
    public WahooTable<PrFile> PrFileTable { get; } = new();

    [ObservableProperty] private PrFile selectedComboItem;
    [ObservableProperty] private string textBoxText;

    private readonly Microsoft.Extensions.Logging.ILogger<ChangeEmployeeNumberViewModel> _logger;

    /// <summary>
    /// The parameterless constructor leaves _logger null, which is why every log call in this class
    /// goes through the null-conditional operator.
    /// </summary>
    public ChangeEmployeeNumberViewModel()
    {
    }

    public ChangeEmployeeNumberViewModel(Microsoft.Extensions.Logging.ILogger<ChangeEmployeeNumberViewModel> logger) : this()
    {
        _logger = logger;
    }

    [RelayCommand]
    private void Cancel()
    {
        WpfWindow.Close();
    }

    [RelayCommand]
    private async Task ChangeEmployeeNumberAsync()
    {
        string newEmpNbr = TextBoxText;

        // The checks run cheapest first: empty input and a missing selection, then the character
        // check, and only then the two database lookups. Each failed check exits with an
        // informational message and changes nothing.
        if (string.IsNullOrEmpty(newEmpNbr))
        {
            WpfMessageBox.Show(WpfWindow, "Please specify a new employee number.", "Parameter validation error",
                MessageBoxButton.OK, MessageBoxImage.Information);
            return;
        }

        if (string.IsNullOrEmpty(SelectedComboItem?.EmpNbr))
        {
            WpfMessageBox.Show(WpfWindow, "Please select an employee number you wish to change.",
                "Parameter validation error", MessageBoxButton.OK, MessageBoxImage.Information);
            return;
        }

        // When Validators.IsValidCode rejects the text, the user is told to leave apostrophes and
        // double quotes out of the new number.
        if (!Validators.IsValidCode(newEmpNbr))
        {
            WpfMessageBox.Show(WpfWindow, "The new employee number contains an invalid character." +
                                          Environment.NewLine +
                                          "Please make sure that the new employee number does not contain either an apostrophe (') or a double quote (\").",
                "Parameter validation error", MessageBoxButton.OK, MessageBoxImage.Information);
            return;
        }

        bool existing = await CogMsdbHelpers.CheckIfEmployeeExists(SelectedComboItem.EmpNbr, WahooConnection);
        if (!existing)
        {
            WpfMessageBox.Show(WpfWindow, "The old employee number does not exist.", "Parameter validation error",
                MessageBoxButton.OK, MessageBoxImage.Information);
            return;
        }

        // Here a true result is the failure case, because the new number must not already belong
        // to an employee.
        bool nonExisting = await CogMsdbHelpers.CheckIfEmployeeExists(newEmpNbr, WahooConnection);
        if (nonExisting)
        {
            WpfMessageBox.Show(WpfWindow, "The new employee number already exists.", "Parameter validation error",
                MessageBoxButton.OK, MessageBoxImage.Information);
            return;
        }

        MessageBoxResult result = WpfMessageBox.Show(WpfWindow,
            $"Change employee number from {SelectedComboItem.EmpNbr} to {newEmpNbr} now?", "Change employee number",
            MessageBoxButton.YesNo, MessageBoxImage.Question);

        // The old number is saved before the update because a successful change overwrites
        // SelectedComboItem.EmpNbr, and the success and failure messages must still show the old
        // number.
        string holdEmpNbr = SelectedComboItem.EmpNbr;
        if (result == MessageBoxResult.Yes)
        {
            try
            {
                ShowBusy("Changing Employee Number");
                const string transactionSql =
                    "SELECT 'Return Value'= @return_value ";
                // The batch runs the ChangeEmployeeNumber procedure with the old and new numbers
                // and then selects its return value, so the scalar read below is that value.
                // Apostrophes are doubled to stay inside the quoted literals, so O'Neil is sent as
                // 'O''Neil'.
                string sqlcmd = $@"DECLARE @return_value int EXEC @return_value = [ChangeEmployeeNumber] '{SelectedComboItem.EmpNbr.Replace("'", "''")}', '{newEmpNbr.Replace("'", "''")}' {transactionSql}";
                int returnValue = (int?) await WahooConnection.ExecuteScalerAsync(sqlcmd)! ?? 0;
                // Zero from the procedure counts as success. Any other value is logged and
                // reported as a failed change without throwing.
                if (returnValue == 0)
                {
                    // Updating the loaded row lets the combo box show the new number without
                    // reloading the table. Clearing the text box readies the form for another
                    // change.
                    SelectedComboItem.EmpNbr = newEmpNbr; //change employee number on the Payroll File table
                    TextBoxText = null;
                    HideBusy();

                    WpfMessageBox.Show(WpfWindow, $"The employee number has been successfully changed from {holdEmpNbr} to {newEmpNbr}.", "Update successful", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    HideBusy();
                    _logger?.LogError($"The employee number change from {holdEmpNbr} to {newEmpNbr} has failed.");
                    WpfMessageBox.Show(WpfWindow,  $"The employee number change from {holdEmpNbr} to {newEmpNbr} has failed.", "Update failed",
                        MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch (Exception e)
            {
                HideBusy();
                _logger?.LogError(e, $"An error occurred when changing the employee number from {holdEmpNbr} to {TextBoxText}.");
                WpfMessageBox.Show(WpfWindow, $"An error occurred when changing the employee number from {holdEmpNbr} to {TextBoxText}.", "Error changing employee number",
                    MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, 0, e);
            }
            finally
            {
                HideBusy();
            }
        }
    }

    public override async Task OnLoadedAsync(object passed)
    {
        try
        {
            ShowBusy("Loading Payroll File Information Table");

            await base.OnLoadedAsync(passed);

            RefreshUserSecurityRights(MenuId.ChangeEmployeeNumber);
            SingleUserWarning(WpfWindow);

            WahooTableConfiguration(PrFileTable);
            // Row change notifications stay off while the query fills the table and the rows are
            // sorted, and they are turned back on only after the sort.
            PrFileTable.Rows.SuppressChangeNotifications = true;

            // Populate combo box on SQL Table PrFile.
            await PrFileTable.PrepareWahooQueryAndReadResults(
                @"SELECT EmpNbr, LastName, FirstName, ActiveStatus FROM PrFile");

            // Each whole row is handed to EmployeeNumberCompare, which decides the order of the
            // combo box entries.
            PrFileTable.Rows.Sort(e => e, new EmployeeNumberCompare());
            PrFileTable.Rows.SuppressChangeNotifications = false;
        }
        catch (Exception exception)
        {
	        // If loading fails, the window reports the error and closes instead of staying open
	        // with a partly loaded employee list.
	        HideBusy();
            _logger?.LogError(exception, "Unable to load Change Employee Number.");
            WpfMessageBox.Show(WpfWindow, "Unable to load Change Employee Number.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, 0, exception);
            IsLoadedCompleted = true;
            WpfWindow.Close();
        }
        finally
        {
            HideBusy();
        }
    }
}
