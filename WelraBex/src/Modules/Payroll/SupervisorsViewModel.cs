/*
 * Loads all employees whose type is not 'Z' together with their supervisor links, and lets the
 * user pick an active supervisor and edit which employees that supervisor covers. All link rows
 * are read once into _supervisorLinksTable and copied into each employee's own SupervisorTable,
 * which then holds that employee's pending edits. Selecting a supervisor pushes its PrFileId into
 * every employee's SelectedSuperId, so each employee's Primary and Secondary flags show links to
 * that supervisor. Save posts each employee's link table, and closing or switching supervisors
 * checks HasChanges first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CogUiFramework.CogUiBase.WpfMessageBox;
using Microsoft.Extensions.Logging;
using WelraBex.Common;
using Galteza.Data.Extensions;
using Galteza.Data.Tables;
using Syncfusion.Linq;
using WahooORM;

namespace WelraBex.Modules.Payroll;

public partial class SupervisorsViewModel : GaltezaBaseViewModel
{
    /// <summary>
    /// Holds every loaded employee, sorted by employee number; each row carries its own link table.
    /// </summary>
    public WahooTable<SupervisorToEmployee> AllEmployeesTable { get; } = new();
    /// <summary>
    /// Holds only employees with SupervisorFlag set and ActiveStatus "A", filled from
    /// AllEmployeesTable on load.
    /// </summary>
    public SynchronizedObservableCollection<PrFile> SupervisorTable { get; } = new();

    /// <summary>
    /// Holds all link rows from the database and serves only as the source for each employee's
    /// table.
    /// </summary>
    private readonly WahooTable<PrSupervisors> _supervisorLinksTable = new();
    private readonly ILogger<SupervisorsViewModel>? _logger;

    [ObservableProperty] private string _windowTitle = string.Empty;
    [ObservableProperty] private string _employeeGridHeader = "Set the employees to the selected Supervisor";
    [ObservableProperty] private PrFile? _selectedSupervisor;
    [ObservableProperty] private PrSupervisors? _selectedSupervisorLink;
    [ObservableProperty] private bool _isRowSelected;

    
    public SupervisorsViewModel() { }

    public int EmployeeId { get; set; }
    public SupervisorsViewModel(ILogger<SupervisorsViewModel>? logger) : this() =>
        _logger = logger;

    [RelayCommand]
    private async Task SaveAsync()
    {
        try
        {
            ShowBusy("Saving Supervisor Data");
            // Post the changes to the database
            foreach (var emp in AllEmployeesTable.Rows)
            {
                if (emp.SupervisorTable is null)
                    continue;
                await emp.SupervisorTable.UpdateAsync();
            }
            HideBusy();
        }
        catch(Exception ex)
        {
            HideBusy();
            _logger?.LogError(ex, "There was an error saving the supervisor information.");
            WpfMessageBox.Show(WpfWindow, "There was an error saving the supervisor information. Please try again.", "Error Saving Supervisors",
                MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);
        }
    }

    [RelayCommand]
    private void Close() =>
        WpfWindow.Close();

	
	private async Task LoadEmployeeSupervisorLists()
    {
        // Notifications are suppressed while the bulk read fills the rows, then restored.
        _supervisorLinksTable.Rows.SuppressChangeNotifications = true;
        await _supervisorLinksTable.PrepareWahooQueryAndReadResults("select * from PrSupervisors");
        _supervisorLinksTable.Rows.SuppressChangeNotifications = false;
        foreach (var prFile in AllEmployeesTable.Rows)
        {
            if (prFile.SupervisorTable is null)
            {
                prFile.SupervisorTable = new WahooTable<PrSupervisors>();
                WahooTableConfiguration(prFile.SupervisorTable);
            }
            // Clearing both current and deleted rows discards this employee's unsaved edits before
            // its links are reloaded.
            prFile.SupervisorTable.DelRows.Clear();
            prFile.SupervisorTable.Rows.Clear();
            await prFile.SupervisorTable.PrepareWahooQueryOnly("select * from PrSupervisors where SupId=-1");
            // Links are matched on EmployeeId; for example, employee 42 receives every link row
            // with EmployeeId 42, whatever supervisor that row names.
            var supervisorLinks = _supervisorLinksTable.Rows.Where(wh => wh.EmployeeId == prFile.PrFileId);
            prFile.SupervisorTable.Rows.AddRange(supervisorLinks);
            // Validation here uses the employee's current SelectedSuperId, which is still unset on
            // the first load.
            prFile.Validate();
        }
    }
	

	public override async Task OnLoadedAsync(object? passed)
    {
        try
        {
            ShowBusy("Loading Supervisor Data");
            await base.OnLoadedAsync(passed);
            RefreshUserSecurityRights(MenuId.PayrollSetSupervisors);
            WahooTableConfiguration(AllEmployeesTable);
            var empNbrCompare = new EmployeeNumberCompare();
            AllEmployeesTable.Rows.SuppressChangeNotifications = true;
            await AllEmployeesTable.PrepareWahooQueryAndReadResults("select EmpNbr, PrFileId, FirstName, LastName, Type, ActiveStatus, SupervisorFlag from PrFile where type <> 'Z' ");
			// Sorting happens while notifications are still suppressed, so the grid sees only the
			// final order.
			AllEmployeesTable.Rows.Sort(st=>st, empNbrCompare);
			AllEmployeesTable.Rows.SuppressChangeNotifications = false;
			SupervisorTable.Clear();
            foreach (var prf in AllEmployeesTable.Rows.Where(wh => wh is {SupervisorFlag: true, ActiveStatus: "A"}))
            {
                SupervisorTable.Add(prf);
            }
            SupervisorTable.Sort(st => st, empNbrCompare);

            WahooTableConfiguration(_supervisorLinksTable);
            // Links must load after the employee list because they are copied into those employee
            // rows.
            await LoadEmployeeSupervisorLists();
            // With no supervisors, the method returns without setting a selection or the window
            // title.
            if (SupervisorTable.Count==0)
            {
	            _ = WpfMessageBox.Show(WpfWindow!, $"No supervisors found.{Environment.NewLine}Please assign employees as supervisors before continuing.", "No Supervisors", MessageBoxButton.OK, MessageBoxImage.Warning);
	            HideBusy();
				return;
            }
            // Setting this runs OnSelectedSupervisorChanged, which points every employee at the
            // first supervisor.
            SelectedSupervisor = SupervisorTable.FirstOrDefault();

			WindowTitle = "Supervisors";
            HideBusy();
        }
        catch (Exception ex)
        {
            HideBusy(true);
            _logger?.LogError(ex, "Unable to load Supervisors.");
            WpfMessageBox.Show(WpfWindow!, "Unable to load Supervisors.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);
            IsLoadedCompleted = true;
            WpfWindow!.Close();
        }
    }

    public override async Task<bool> OnClosingAsync()
    {
        var canClose = await base.OnClosingAsync();
        // When there are changes, the user's answer alone decides and the base result is not used.
        if (HasChanges())
        {

            var result = WpfMessageBox.Show(WpfWindow!, "There are unsaved changes for the supervisor. Are you sure you want to close the window?", "Unsaved Changes", MessageBoxButton.YesNo, MessageBoxImage.Warning);
            return result == MessageBoxResult.Yes;
        }
        return canClose;
    }

    private bool HasChanges() =>
        AllEmployeesTable.Rows.Any(prf => prf.SupervisorTable is not null && prf.SupervisorTable.HasChanges()); 


    /// <summary>
    /// Runs when SelectedSupervisor changes; pending edits are saved or discarded before every
    /// employee is pointed at the new supervisor and revalidated.
    /// </summary>
    async partial void OnSelectedSupervisorChanged(PrFile? value)
    {
        if (HasChanges())
        {
            // ask the user if they would like to save the changes
            // we don't want to reload if we ask them to save changes
            var result = WpfMessageBox.Show(WpfWindow!, "There are unsaved changes for the supervisor. Do you want to save the changes?", "Unsaved Changes", MessageBoxButton.YesNo, MessageBoxImage.Warning);
            if (result == MessageBoxResult.Yes)
				await SaveAsync();
			else
				await LoadEmployeeSupervisorLists();
		}
		if (value is not null)
        {
            foreach (var emp in AllEmployeesTable.Rows)
            {
                emp.SelectedSuperId = value.PrFileId;
                emp.Validate();
            }
            EmployeeGridHeader = $"Select the employees that {value.FullName} will supervise";
        }
    }
}
