/*
 * View model for third-party sick pay, driven by the employee selection. On load it configures
 * both tables, reads and sorts the employees, and selects the first one. Each change of
 * CurrentEmployee clears and reloads that employee's pay rows. The add command appends a row tied
 * to the current employee and moves the grid cursor to it. The delete command asks for
 * confirmation, removes the record and commits the table. All of them share the two tables and
 * reach the grid through WpfWindow.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using WahooORM;
using System.ComponentModel.DataAnnotations;
using Galteza.Data.Tables;
using WelraBex.Common;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.UI.Xaml.ScrollAxis;
using System.Windows;

namespace WelraBex.Modules.Payroll;

/// <summary>
/// This class of type GaltezaBaseViewModel is used to create the ViewModel for the ThirdPartySickPayWindow
/// </summary>
public partial class ThirdPartySickPayViewModel : GaltezaBaseViewModel
{
	#region Declarations

	private readonly ILogger<ThirdPartySickPayViewModel>? _logger;

	[ObservableProperty]
	private PrFile? _currentEmployee;

	#endregion

	#region Public Properties

	public WahooTable<PrFile> PrFileTable { get; } = [];

	public WahooTable<PRThirdPartyPay> PrThirdPartyPayTable { get; } = [];

	#endregion

	#region Public Constructor

	public ThirdPartySickPayViewModel(
		ILogger<ThirdPartySickPayViewModel>? logger) : this()
		=> _logger = logger;

	#endregion

	#region Constructors

	/// <summary>
	/// Default Constructor
	/// </summary>
	public ThirdPartySickPayViewModel()
	{
	}

	#endregion

	#region Add Command

	[RelayCommand]
	private void AddThirdPartyPay()
	{
		try
		{
			var newSp = PrThirdPartyPayTable.NewRow();

			// With no selected employee, the new row gets an empty employee number.
			newSp.EmpNbr = CurrentEmployee?.EmpNbr ?? string.Empty;
			newSp.EffDate = DateTime.Today;
			newSp.FicaExempt = false;

			// The row is already in the table at this point, so it stays there even when the
			// window is not the sick pay window.
			if (WpfWindow is not ThirdPartySickPayWindow tw) return;

			// A negative index means the grid has no row for the record, so the cursor is not
			// moved.
			var newIndex = GridIndexResolver.ResolveToRowIndex(tw.Thirdpartypaytransgrid, newSp);

			if (newIndex >= 0)
			{
				tw.Thirdpartypaytransgrid?.MoveCurrentCell(new RowColumnIndex(newIndex, 2));
				tw.Thirdpartypaytransgrid?.ScrollInView(new RowColumnIndex(newIndex, 0));
			}

			tw.Thirdpartypaytransgrid?.Focus();
		}
		catch (Exception exception)
		{
			_logger?.LogError(exception, "There was an issue adding a new Third Party Sick Pay record.");
			CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow,
				"There was an issue adding a new Third Party Sick Pay record.",
				"Add Error",
				MessageBoxButton.OK,
				MessageBoxImage.Error,
				ex: exception);
		}
	}

	#endregion

	#region Delete Command

	[RelayCommand]
	private async Task DeleteThirdPartyPayAsync(PRThirdPartyPay? record)
	{
		if (record is null) return;

		try
		{
			// Without delete rights the command returns silently, with no message.
			if (!UserCanDelete) return;
			if (!await ShowDeleteConfirmationAsync(WpfWindow,
				    "Are you sure you want to delete the selected item?", "WelraBex", MenuId.PayrollTemplate))
				return;

			// The row is only removed in memory here; UpdateAsync writes the deletion to the
			// database.
			PrThirdPartyPayTable.DeleteRow(record);

			// commit changes
			await PrThirdPartyPayTable.UpdateAsync();
		}
		catch (Exception exception)
		{
			_logger?.LogError(exception, "There was an issue deleting the selected third party sick pay record.");
			CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow,
				"There was an issue deleting the selected third party sick pay record. " +
				"Please try again.", "Delete Error", MessageBoxButton.OK, MessageBoxImage.Error, ex: exception);
		}
	}

	#endregion

	#region Exception Handling

	public void LogException(Exception ex, string message)
		=> _logger?.LogError(ex, message);

	#endregion

	#region OnLoadedAsync Override Method

	public override async Task OnLoadedAsync(object? passed)
	{
		try
		{
			ShowBusy("Loading employees");

			//  call the base class 
			await base.OnLoadedAsync(passed);

			//  refresh the user security rights
			RefreshUserSecurityRights(MenuId.PayrollTemplate);

			// sets the table configurations
			WahooTableConfiguration(PrFileTable);
			WahooTableConfiguration(PrThirdPartyPayTable);

			// load the employee table
			PrFileTable.Rows.SuppressChangeNotifications = true;
			// Change notifications stay off during the read and the sort, so the grid is not
			// refreshed for each row. They are turned back on only on the success path.
			await PrFileTable.PrepareWahooQueryAndReadResults(
				@"select PrFileId, EmpNbr, FirstName, LastName from PrFile");

			//  sort the employee table
			PrFileTable.Rows.Sort(rw => rw, new EmployeeNumberCompare());
			PrFileTable.Rows.SuppressChangeNotifications = false;

			//  select the first employee in the table.
			CurrentEmployee = PrFileTable.Rows.FirstOrDefault();
		}
		catch (Exception ex)
		{
			_logger?.LogError(ex, "Unable to load Third Party Pay.");
			CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow,
				"Unable to load Third Party Pay", "Load Error",
				MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);

			//  mark the task completed
			IsLoadedCompleted = true;
			// IsLoadedCompleted is set before the window closes after a failed load.
			WpfWindow.Close();
		}
		finally
		{
			HideBusy();
		}
	}

	#endregion

	#region Property Overrides

	/// <summary>
	/// Runs on every CurrentEmployee change. A null value leaves the previously loaded rows in
	/// place.
	/// </summary>
	async partial void OnCurrentEmployeeChanged(PrFile? value)
	{
		if (value is not null)
		{
			try
			{
				PrThirdPartyPayTable.Rows.Clear();
				(WpfWindow as ThirdPartySickPayWindow)?.Thirdpartypaytransgrid.ClearFilters();
				PrThirdPartyPayTable.Rows.SuppressChangeNotifications = true;
				await PrThirdPartyPayTable.PrepareWahooQueryAndReadResults(
					$"select * from {nameof(PRThirdPartyPay)} where EmpNbr='{value.EmpNbr?.Replace("'", "''")}'");

				// Rows with no FicaExempt value are set to false and flagged Modified, so the next
				// UpdateAsync on the table writes the default back.
				foreach (var row in PrThirdPartyPayTable.Rows)
					if (row.FicaExempt is null)
					{
						row.FicaExempt = false;
						row.WahooModified = WahooRecordStatus.Modified;
					}
			}
			catch (Exception ex)
			{
				_logger?.LogError(ex, "Unable to load Third Party Pay for the selected employee.");
				CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow,
					"Unable to load Third Party Pay for the selected employee.", "Load Error",
					MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);
			}
			finally
			{
				// Runs whether or not the load failed, so the grid starts receiving row changes
				// again.
				PrThirdPartyPayTable.Rows.SuppressChangeNotifications = false;
			}
		}
	}

	#endregion
}
