using System.ComponentModel;
using System.Windows;
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.CogWindow;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Syncfusion.Data;
using Syncfusion.Data.Extensions;
using WahooORM;
using Galteza.Data.Tables;
using WelraBex.Common;
using Microsoft.Extensions.Logging;

namespace WelraBex.Modules.Payroll;

/// <summary>
/// Represents the view model for the payroll adjustments window. This class provides
/// properties and methods that handle and manage data transferred from and to the
/// payroll adjustments window.
/// </summary>
public partial class PayrollAdjustmentsViewModel : GaltezaBaseViewModel
{
	private bool _skipDedHistReload;

	private readonly ILogger<PayrollAdjustmentsViewModel>? _logger;

	/// <summary>
	/// The list of paychecks runs that the deductions can be adjusted.
	/// </summary>
	public WahooTable<PayrollInfo> PrInfoTable { get; } = new();

	/// <summary>
	/// The list of deductions associated with the selected payroll.
	/// </summary>
	public WahooTable<DedHist> DedHistTable { get; } = new();

	/// <summary>
	/// The list of employees who have deductions in the selected payroll.
	/// </summary>
	public WahooTable<PrFile> EmployeeTable { get; } = new();

	public PayrollAdjustmentsViewModel()
	{
	}

	public PayrollAdjustmentsViewModel(ILogger<PayrollAdjustmentsViewModel> logger) : this()
	{
		_logger = logger;
	}

	/// <summary>
	/// The payroll the user has selected from the list of payrolls.
	/// </summary>
	[ObservableProperty]
	private PayrollInfo? _selectedPayroll;

	/// <summary>
	/// Handles the change of the SelectedPayroll property by loading the deductions
	/// of the newly selected payroll, keeping the current employee selected if possible.
	/// </summary>
	partial void OnSelectedPayrollChanged(PayrollInfo? oldValue, PayrollInfo? newValue)
		=> _ = this.SelectedPayrollChangedAsync(oldValue, newValue, this.SelectedEmployee?.PrFileId);

	/// <summary>
	/// Handles the PropertyChanged for the SelectedPayroll. When the SelectedPayroll
	/// property is changed, the deductions associated with the selected payroll
	/// are loaded so the user can adjust them.
	/// </summary>
	/// <param name="oldValue">The previously selected payroll, restored if the user cancels.</param>
	/// <param name="newValue">The Payroll whose DedHist is loaded.</param>
	/// <param name="employeeId">An optional PrFileId of the previously selected
	/// employee to restore after the new payroll's deductions are loaded. If the
	/// employee is present in the new payroll, the selection is preserved;
	/// otherwise SelectedEmployee is set to null.</param>
	private async Task SelectedPayrollChangedAsync(PayrollInfo? oldValue, PayrollInfo? newValue, int? employeeId = null)
	{
		// Set before assigning SelectedPayroll back to the old value or to a payroll loaded by
		// RefreshAsync; the reentrant call clears it here and returns, so neither a second prompt
		// nor a second reload happens.
		if (_skipDedHistReload)
		{
			_skipDedHistReload = false;
			return;
		}

		// Runs before anything is cleared or loaded, so a Cancel or a failed save leaves the old
		// payroll's edits in the table and the selection is put back.
		if (!await this.SaveCurrentDeductionsAsync(promptUser: true))
		{
			// The user cancelled, so restore the previous payroll without reloading it.
			_skipDedHistReload = true;
			// This assignment re-enters this method through OnSelectedPayrollChanged; the flag
			// above makes that call return at once.
			SelectedPayroll = oldValue;

			return;
		}

		// A null selection only clears the choice; the previous payroll's rows stay in the tables
		// until the next load.
		if (newValue is null)
		{
			return;
		}

		try
		{
			this.ShowBusy("Loading employees and deductions");

			// Manually set BatchUpdates mode to suppress notifications before making any additions.
			this.DedHistTable.Rows.SuppressChangeNotifications = true;
			this.EmployeeTable.Rows.SuppressChangeNotifications = true;

			string dedHistQuery = $"SELECT DedHistID, EmpNbr, DedCode, Amount, PostCalcAdjustment FROM {DedHist.TableName} WHERE PayrollID = {newValue.PayrollID} ORDER BY DedCode";
			await this.DedHistTable.PrepareWahooQueryAndReadResults(dedHistQuery);

			// Limited to employees with at least one deduction in this payroll, so every listed
			// employee shows at least one row in the deduction grid.
			string employeeQuery = $"SELECT PrFileId, EmpNbr, LastName, FirstName FROM {PrFile.TableName} AS prf WHERE EXISTS (SELECT 1 FROM {DedHist.TableName} AS dh WHERE dh.PayrollID = {newValue.PayrollID} AND dh.EmpNbr = prf.EmpNbr)";
			await this.EmployeeTable.PrepareWahooQueryAndReadResults(employeeQuery);

			// Manually sort employees by employee number
			this.EmployeeTable.Rows.Sort(r => r, new EmployeeNumberCompare());

			// Notifications must be turned back on before SelectedEmployee is set so that the
			// filter refresh it triggers reaches the grid. On an exception these two lines are
			// skipped and both tables stay suppressed.
			this.EmployeeTable.Rows.SuppressChangeNotifications = false;
			this.DedHistTable.Rows.SuppressChangeNotifications = false;

			// An employee missing from the new payroll leaves the selection null, and the filter
			// then hides every deduction row.
			this.SelectedEmployee = employeeId.HasValue
				? this.EmployeeTable.Rows.FirstOrDefault(fd => fd.PrFileId == employeeId.Value)
				: null;
		}
		catch (Exception ex)
		{
			_logger?.LogError(ex, "There was an issue loading the deductions.");
			WpfMessageBox.Show(WpfWindow, "There was an issue loading the deductions.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, exceptionToShow: ex);
		}
		finally
		{
			this.HideBusy();
		}
	}

	/// <summary>
	/// The deduction history for the selected employee for the selected payroll.
	/// </summary>
	[ObservableProperty]
	private ICollectionViewAdv? _dedHistView;

	/// <summary>
	/// Handles the PropertyChanged for the DedHistView property. When the
	/// DedHistView has been changed, apply a filter on the table so the
	/// deductions shown are associated with the selected employee.
	/// </summary>
	/// <param name="value">The newly created DedHistView of selected DedHist objects</param>
	/// <remarks>
	/// OnDedHistViewChanged and OnSelectedEmployeeChanged need to be updated together as
	/// they interact since the DedHistView is dependent on the SelectedEmployee.
	/// </remarks>
	partial void OnDedHistViewChanged(ICollectionViewAdv? value)
	{
		if (value is null)
		{
			return;
		}

		// A filter already on the view is kept, so replacing the view does not install a second
		// one. The lambda reads SelectedEmployee each time it runs, so it only needs a refresh and
		// never needs rebuilding.
		if (value.Filter is null)
		{
			// With no employee selected, no rows pass. Employee numbers match without regard to
			// case.
			value.Filter = filterParam
				=> this.SelectedEmployee is not null && filterParam is DedHist dedHist
				&& dedHist.EmpNbr.Equals(this.SelectedEmployee.EmpNbr, StringComparison.OrdinalIgnoreCase);
		}

		value.RefreshFilter();
	}

	/// <summary>
	/// The employee selected by the user.
	/// </summary>
	[ObservableProperty]
	private PrFile? _selectedEmployee;

	/// <summary>
	/// Handles the PropertyChanged event for the SelectedEmployee property. When the
	/// selected employee has been changed, the employee's filter is effetively and
	/// must be re-applied to filter the deduction history rows.
	/// </summary>
	/// <param name="value">The newly selected employee object</param>
	/// <remarks>
	/// OnSelectedEmployeeChanged and OnDedHistViewChanged need to be updated together as
	/// they interact since the DedHistView is dependent on the SelectedEmployee.
	/// </remarks>
	partial void OnSelectedEmployeeChanged(PrFile? value)
		=> this.DedHistView?.RefreshFilter();

	/// <summary>
	/// Saves the changes to the database by calling <see cref="SaveCurrentDeductionsAsync"/>.
	/// Shows a confirmation message on success.
	/// </summary>
	[RelayCommand]
	private async Task SaveAdjustmentsAsync()
	{
		// Passing false saves without asking. The confirmation appears only after a successful
		// save or when there was nothing to save.
		if (await this.SaveCurrentDeductionsAsync(promptUser: false))
		{
			await ShowSaveConfirmationAsync(WpfWindow, "The adjustments to the payroll deductions have been saved successfully.",
				"Changes saved successfully", MenuId.PayrollAdjustments);
		}
	}

	/// <summary>
	/// Reloads the payroll list from the database, then re-selects the previously
	/// selected payroll and employee if they are still present. Any unsaved deduction
	/// changes for the current selection are saved first.
	/// </summary>
	[RelayCommand]
	private async Task RefreshAsync()
	{
		// First, save any unsaved changes prompting if there are any.
		// If there is a discrepancy do not continue the load.
		if (!await this.SaveCurrentDeductionsAsync(promptUser: true))
		{
			// Returns before clearing anything, so on Cancel or a failed save the user's edits and
			// selections stay as they were.
			return;
		}

		try
		{
			// Capture the current selections so they can be restored after the refresh.
			int? holdCurrentPayrollId = this.SelectedPayroll?.PayrollID;
			// The ids are held rather than the row objects because the reload replaces every row
			// instance.
			int? holdCurrentEmployeeId = this.SelectedEmployee?.PrFileId;

			// Clear the grids so stale data isn't shown if the reload fails.
			this.DedHistTable.Rows.Clear();
			// The tables are cleared before the selections are nulled, so the pending-changes
			// check in the next line finds no rows and does not prompt a second time.
			this.EmployeeTable.Rows.Clear();

			// Force the re-load of all rows
			this.SelectedEmployee = null;
			// Setting null runs SelectedPayrollChangedAsync, which finds nothing unsaved and
			// returns early on the null value.
			this.SelectedPayroll = null;

			// Repopulate the payroll list from the database.
			string prInfoQuery = $"SELECT PayrollID, PayDate, Description FROM {PayrollInfo.TableName} AS pr WHERE PayDate >= '{DateTime.Now.Year - 1}-01-01' AND EXISTS (SELECT DedHistID FROM {DedHist.TableName} AS dh WHERE dh.PayrollID = pr.PayrollID) ORDER BY PayDate DESC, PayrollID DESC";
			// Covers payrolls dated from January 1 of last year onward that have deductions,
			// newest first. For example, in 2025 the query starts at 2024-01-01.
			await this.PrInfoTable.PrepareWahooQueryAndReadResults(prInfoQuery);

			// Restore the previous payroll selection, and re-load the deductions and
			// employee tables for that payroll to get fresh data.
			if (holdCurrentPayrollId is not null)
			{
				// If the payroll is no longer listed, nothing is selected and the deduction and
				// employee tables stay empty.
				PayrollInfo? payroll = this.PrInfoTable.Rows.FirstOrDefault(fd => fd.PayrollID == holdCurrentPayrollId.Value);
				if (payroll is not null)
				{
					//  Set the flag to bypass checks in SelectedPayrollChangedAsync
					_skipDedHistReload = true;

					// Assigning SelectedPayroll fires SelectedPayrollChangedAsync, which returns
					// at once because of the flag set above.
					this.SelectedPayroll = payroll;

					// Load the deductions and employees for the payroll and restore the
					// previously selected employee.
					await this.SelectedPayrollChangedAsync(null, payroll, holdCurrentEmployeeId);
				}
			}
		}
		catch (Exception ex)
		{
			_logger?.LogError(ex, "There was an issue loading the payrolls.");
			WpfMessageBox.Show(WpfWindow, "There was an issue loading the payrolls.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, exceptionToShow: ex);
		}
	}

	/// <summary>
	/// Checks whether there are unsaved changes to deduction history rows and, when
	/// requested, prompts the user to either save or discard those changes. Returns
	/// false when the user cancels the prompt or the save fails, signalling that the
	/// caller should abort its own operation.
	/// </summary>
	/// <param name="promptUser">
	/// When true, the user is asked whether to save, discard, or cancel. When false,
	/// pending changes are saved silently without a prompt.
	/// </param>
	/// <returns>
	/// True if it is safe to proceed (changes were saved, explicitly discarded, or
	/// there were no pending changes). False if the user cancelled or the save failed.
	/// </returns>
	private async Task<bool> SaveCurrentDeductionsAsync(bool promptUser)
	{
		// With no pending changes this returns true without prompting, even when promptUser is
		// true.
		if (!this.DedHistTable.Rows.Any(dh => dh.HasPendingChanges()))
		{
			return true; // nothing to save — safe to proceed
		}

		if (promptUser)
		{
			MessageBoxResult choice = WpfMessageBox.Show(
				WpfWindow,
				"You have unsaved changes. Do you want to save them?",
				"Unsaved Changes",
				MessageBoxButton.YesNoCancel,
				MessageBoxImage.Warning);

			// Any result other than Yes or No counts as Cancel, including closing the dialog.
			if (choice != MessageBoxResult.Yes && choice != MessageBoxResult.No)
			{
				return false; // abort whatever the caller was doing
			}

			if (choice == MessageBoxResult.No)
			{
				// The edits are not reverted here; the caller's reload or close throws them away.
				return true; // proceed without saving
			}
		}

		try
		{
			await this.DedHistTable.UpdateAsync();
			return true;
		}
		catch (Exception ex)
		{
			_logger?.LogError(ex, "There was an issue saving the deductions.");
			WpfMessageBox.Show(WpfWindow, "There was an issue saving the deductions.", "Save Error", MessageBoxButton.OK, MessageBoxImage.Error, exceptionToShow: ex);
			// A failed save is treated like Cancel, so callers stop and the edits are kept for
			// another try.
			return false;
		}
	}

	/// <summary>
	/// Handles the Loaded event for the ViewModel. Initializes the base class and
	/// refreshes the read/write security rights, then triggers the initial data
	/// refresh via <see cref="RefreshAsync"/>.
	/// </summary>
	/// <param name="passed">The value passed on to the base class.</param>
	public override async Task OnLoadedAsync(object? passed)
	{
		try
		{
			await base.OnLoadedAsync(passed);

			// Retrieve the read/write statuses from the MenuGroupsRights table.
			this.RefreshUserSecurityRights(MenuId.PayrollAdjustments);

			// The tables are configured before RefreshAsync, because that method is the first to
			// read from them.
			this.WahooTableConfiguration(this.PrInfoTable);
			this.WahooTableConfiguration(this.DedHistTable);
			this.WahooTableConfiguration(this.EmployeeTable);

			await this.RefreshAsync();
		}
		catch (Exception ex)
		{
			_logger?.LogError(ex, "There was an issue loading Payroll Adjustments.");
			WpfMessageBox.Show(WpfWindow, "There was an issue loading Payroll Adjustments.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, exceptionToShow: ex);
		}
	}

	/// <summary>
	/// Handles the Closing event for the window. Guards against unsaved changes at
	/// window close by first checking the base class state, then delegating to
	/// <see cref="SaveCurrentDeductionsAsync"/> to prompt and save or discard as needed.
	/// Cancels the close if the user chooses Cancel to keep editing.
	/// </summary>
	/// <returns>
	/// True to allow the window to close; false to cancel the close (user must resolve
	/// unsaved changes first).
	/// </returns>
	public override async Task<bool> OnClosingAsync()
	{
		// Prompting about deductions happens only when the base class allows the close, so the
		// user is not asked to save for a close that is refused anyway.
		bool stateClosingOk = await base.OnClosingAsync();
		if (stateClosingOk)
		{
			stateClosingOk = await this.SaveCurrentDeductionsAsync(promptUser: true);
		}

		return stateClosingOk;
	}
}
