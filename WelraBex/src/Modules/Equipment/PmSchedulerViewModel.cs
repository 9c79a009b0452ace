/*
 * Builds the scheduled-maintenance task list for a WPF grid and turns the selected rows into saved
 * work orders. On load or recalculation, GroupTasksByEqu reads the PM parts, due PMs, fleet
 * equipment, defects and faults, and merges them into one EquTask per PM, defect or fault. It
 * scores each task with SetTaskStatus and SetPmReason, then sorts the tasks by equipment urgency.
 * CreateWorkOrdersAsync reserves a block of work order numbers and creates one header per
 * equipment, with lines and parts, all saved in one transaction. It then rebuilds the list. The
 * Display* checkboxes and FilterEquTasks control which rows the grid view shows.
 */
using CogUiFramework.CogUiBase.WpfMessageBox;
using CogUiFramework.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using WelraBex.Modules.Equipment.Code;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Controllers;
using Galteza.Data.Tables;
using WelraBex.Common;
using Syncfusion.Data;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.Text.Json;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using WahooORM;
using Application = System.Windows.Application;


namespace WelraBex.Modules.Equipment;

public partial class PmSchedulerViewModel : GaltezaBaseViewModel
{
	/// <summary>
	/// Stays null when the parameterless constructor is used, which is why every log call goes
	/// through the null-conditional operator.
	/// </summary>
	private readonly ILogger<PmSchedulerViewModel> _logger;

	/// <summary>
	/// The grid's source list; each bulk rebuild turns off its change notifications while it clears
	/// and refills the list, and turns them back on at the end.
	/// </summary>
	public SynchronizedObservableCollection<EquTask> EquTasksList { get; } = [];

	/// <summary>
	/// Holds the grid's selected rows as plain objects; CreateWorkOrdersAsync casts every entry to
	/// EquTask, so only EquTask instances may be placed here.
	/// </summary>
	public ObservableCollection<object> SelectedTasks { get; } = [];

	/// <summary>
	/// Filled by LoadPmTaskData with one row per equipment PM joined to its task, equipment and
	/// meters; GroupTasksByEqu reads it to build the PM tasks.
	/// </summary>
	public WahooTable<CombinedPmItem> AssignedPmsTable { get; } = new();

	/// <summary>
	/// Holds the new work order headers while CreateWorkOrdersAsync builds and saves them; it is
	/// cleared after each run.
	/// </summary>
	public WahooTable<WorkOrde> AssignedWorkOrderTable { get; } = new();

	/// <summary>
	/// Holds the new work order lines for the headers above; each line carries its header's WONbr
	/// and a line number counted per header.
	/// </summary>
	public WahooTable<WOLines> AssignedWorkOrderTasksTable { get; } = new();

	/// <summary>
	/// The parts listed for each equipment PM; CreateWorkOrdersAsync copies the rows that match a
	/// task's EquPmId onto that task's work order line.
	/// </summary>
	public WahooTable<EquPmPartsWInv> EquPmPartsTable { get; } = new();

	/// <summary>
	/// Set through binding; setting it runs OnPmsDataGridViewChanged, which attaches
	/// FilterEquTasks.
	/// </summary>
	[ObservableProperty]
	private Syncfusion.Data.ICollectionViewAdv? pmsDataGridView;

	/// <summary>
	/// Serves as the "today" for every days-based due check and as the cutoff date for the GL usage
	/// sums in LoadPmTaskData.
	/// </summary>
	[ObservableProperty]
	private DateTime pmLoadDate = DateTime.Now;

	/// <summary>
	/// A percentage: SetTaskStatus divides it by 100, so 90 flags a task once it has used 90% of
	/// any interval.
	/// </summary>
	[ObservableProperty]
	private decimal pmWarningThreshold = 90;

	/// <summary>
	/// True whenever a fleet management API token is configured.
	/// </summary>
	public bool FleetManagementEnabled => !String.IsNullOrEmpty(AppSettings.FleetManagementApiToken);

	[ObservableProperty]
	private bool displayDefects = true;

	[ObservableProperty]
	private bool displayFaults = true;

	[ObservableProperty]
	private bool displayPms = true;

	/// <summary>
	/// Leaves _logger null; the table configuration is applied later, in OnLoadedAsync.
	/// </summary>
	public PmSchedulerViewModel() { }

	public PmSchedulerViewModel(ILogger<PmSchedulerViewModel> logger) : this()
	{
		_logger = logger;
	}

	/// <summary>
	/// If changed, refresh the data grid view filter.
	/// </summary>
	/// <param name="value">The new value for <see cref="DisplayDefects"/>.</param>
	partial void OnDisplayDefectsChanged(bool value)
	{
		if (PmsDataGridView is null)
		{
			return;
		}

		// Assigns the filter only when the view has none, so a filter that is already set is kept;
		// RefreshFilter then re-evaluates every row against the new checkbox value.
		PmsDataGridView.Filter ??= FilterEquTasks;

		PmsDataGridView.RefreshFilter();
	}

	/// <summary>
	/// If changed, refresh the data grid view filter.
	/// </summary>
	/// <param name="value">The new value for <see cref="DisplayFaults"/>.</param>
	partial void OnDisplayFaultsChanged(bool value)
	{
		if (PmsDataGridView is null)
		{
			return;
		}

		PmsDataGridView.Filter ??= FilterEquTasks;

		PmsDataGridView.RefreshFilter();
	}

	/// <summary>
	/// If changed, refresh the data grid view filter.
	/// </summary>
	/// <param name="value">The new value for <see cref="DisplayPms"/>.</param>
	partial void OnDisplayPmsChanged(bool value)
	{
		if (PmsDataGridView is null)
		{
			return;
		}

		PmsDataGridView.Filter ??= FilterEquTasks;

		PmsDataGridView.RefreshFilter();
	}

	/// <summary>
	/// Whenever the data grid view is changed, add the filter. Used for binding.
	/// </summary>
	/// <param name="value">The new value for <see cref="PmsDataGridView"/>.</param>
	partial void OnPmsDataGridViewChanged(Syncfusion.Data.ICollectionViewAdv? value)
	{
		if (value is null)
		{
			return;
		}

		// The same filter hookup as the checkbox handlers. It runs when binding supplies the view,
		// so the filter applies even before any checkbox changes.
		value.Filter ??= FilterEquTasks;

		value.RefreshFilter();
	}

	[RelayCommand]
	private async Task CreateWorkOrdersAsync()
	{
		// Busy is shown first so that every exit path, including the early returns and errors
		// below, reaches HideBusy in the finally block.
		ShowBusy("Creating Work Orders");

		try
		{
			if (SelectedTasks.Count == 0)
			{
				_ = WpfMessageBox.Show(WpfWindow, "No tasks selected to add to work orders.", "No Tasks Selected",
					MessageBoxButton.OK, MessageBoxImage.Error);
				return;
			}
			// Suppress notifications for now.
			EquTasksList.SuppressChangeNotifications = true;

			// Cast selected objects to the EquTask class.
			EquTask[] tasks = SelectedTasks.Cast<EquTask>().Where(wh => !wh.WoNbr.HasValue).ToArray();

			// Tasks that already carry a work order number were dropped above. If any were
			// dropped, the user may cancel, and the method also stops when nothing is left to
			// create.
			if (tasks.Length != SelectedTasks.Count)
			{
				var result = WpfMessageBox.Show(WpfWindow,
					"Selected PM tasks that have already been assigned to work orders will be skipped.",
					"Unable to Reassign Work Orders", MessageBoxButton.OKCancel, MessageBoxImage.Warning);

				if (result != MessageBoxResult.OK)
				{
					return;
				}

				if (tasks.Length == 0)
				{
					return;
				}
			}

			// One work order is made per distinct equipment, so three selected tasks on two
			// machines reserve two numbers.
			var numWorkOrders = tasks.DistinctBy(e => e.EquId).Count();

			// Reserve the equipment work order numbers in the GL tracking table.
			string sql = $"BEGIN TRAN t1; UPDATE {GLSOE.TABLE_NAME} WITH (TabLockX) SET SOEControlNbr = ISNULL" +
				$"((SELECT MAX(x) FROM (SELECT SOEControlNbr AS x UNION SELECT MAX(WONbr) AS x FROM {WorkOrde.TABLE_NAME}) AS y), 0) + {numWorkOrders} " +
				$"WHERE SOE = 'EQU'; SELECT SOEControlNbr FROM {GLSOE.TABLE_NAME} WITH (TabLockX) WHERE SOE = 'EQU'; COMMIT TRAN t1";


			// The locked batch sets the EQU control number to the larger of its current value and
			// the highest WONbr, plus the count, and returns the result. Example: highest 500 and
			// two work orders give 502. A null result becomes 0.
			var maxWoNbr = await WahooConnection.ExecuteScalerAsync<int?>(sql) ?? 0;

			// Starts just below the reserved block; the pre-increment in the loop hands out 501
			// and 502 in the example above.
			var woNbr = maxWoNbr - numWorkOrders;
			using var partsTable = new WahooTable<EquWOLineBOM>();
			this.WahooTableConfiguration(partsTable);

			// Prepares the parts table from a query on key -1. New part rows are then added
			// through NewRow and saved in the transaction below.
			await partsTable.PrepareWahooQueryOnly("SELECT * FROM EquWOLineBOM WHERE WOLineBOMInx = -1");

			var defectUpdates = new List<(int woNbr, List<int> ids)>();
			var faultUpdates = new List<(int woNbr, List<int> ids)>();

			// Each equipment group becomes one header, and the pre-increment gives each header the
			// next reserved number.
			foreach (var equGroup in tasks.GroupBy(e => e.EquId))
			{
				var wo = AssignedWorkOrderTable.NewRow(setPrimaryKey: true);
				wo.WONbr = ++woNbr;
				wo.WODate = DateTime.Today;
				wo.EquId = equGroup.Key;
				wo.ClosedFlag = false;
				wo.DescriptionOfWork = "Generated by Schedule Maintenance";
				wo.ReasonCode = "Schedule Maintenance";
				wo.PostBy = StaticData.GaltezaUserId;

				// Line numbers restart at 1 for each work order.
				int wolineNbr = 1;
				var faultIds = new List<int>();
				var defectIds = new List<int>();
				foreach (var task in equGroup)
				{
					// Header table is done. Now create the row in the WOLines table.
					wo.EquNbr ??= task.EquCode;
					var line = AssignedWorkOrderTasksTable.NewRow(setPrimaryKey: true);
					line.WONbr = woNbr;
					line.WOLineNbr = wolineNbr++;
					line.EquipmenId = task.EquId;
					line.EquPmId = task.EquPmId;
					line.TaskName = task.TaskName;
					line.Description = task.TaskDescription;

					// A task with an EquPmId is a PM and gets its parts copied; any other task is
					// recorded as a defect or a fault so its source row can be stamped with the
					// new work order number.
					if (task.EquPmId.HasValue)
					{
						// This is a PM. We need to add the EquWOLineParts data, asuming it was created in PM.
						foreach (var item in EquPmPartsTable.Rows.Where(rw => rw.EquPmId == task.EquPmId))
						{
							// Each part keeps a reference to its line object, because the line's
							// key is not known until the lines are saved.
							var part = partsTable.NewRow(setPrimaryKey: true);
							part.WoTask = line;
							part.InventoryId = item.InvId;
							part.PartQty = item.Qty;
							part.OtherInfo = item.Notes;
						}
					}
					else
					{
						// This is either a Defect or Fault. Add begind used in query later to update.
						if (task.DefectId.HasValue)
						{
							// A task carrying both ids is recorded only as a defect, because the
							// defect check comes first.
							defectIds.Add(task.DefectId.Value);
						}
						else if (task.FaultId.HasValue)
						{
							faultIds.Add(task.FaultId.Value);
						}
					}
				}

				// Save the defect and fault data to update after creating all work orders.
				if (faultIds.Count > 0)
				{
					// Stored with this header's woNbr, which was already incremented for this
					// group.
					faultUpdates.Add((woNbr, faultIds));
				}

				if (defectIds.Count > 0)
				{
					defectUpdates.Add((woNbr, defectIds));
				}
			}

			// Start the transaction and save the rows.
			var transId = await WahooConnection.TransactionMaintAsync();

			// Headers, lines, parts and the fault and defect stamps all share transId, so a
			// failure rolls back the whole batch. The work order numbers were already reserved by
			// the earlier batch.
			try
			{
				await AssignedWorkOrderTable.UpdateAsync(transId);
				await AssignedWorkOrderTasksTable.UpdateAsync(transId);

				// Runs after the lines are saved, so each part takes the WOLinesId its line holds
				// after UpdateAsync; a part with no line gets 0.
				foreach (var partRow in partsTable.Rows)
				{
					partRow.WOLinesId = partRow.WoTask?.WOLinesId ?? 0;
				}
				await partsTable.UpdateAsync(transId);

				// Update the faults and defects table.
				if (faultUpdates.Count > 0)
				{
					var sb = new StringBuilder();

					// Builds one UPDATE per work order and sends the whole batch in a single call,
					// for example "UPDATE FleetFault SET WoNbr=501 WHERE FaultId IN (7,9);".
					foreach (var update in faultUpdates)
					{
						var number = update.woNbr;
						var ids = update.ids;
						sb.Append("UPDATE FleetFault SET WoNbr=").Append(number).Append(" WHERE FaultId IN (")
							.AppendJoin(',', ids).Append(");");
					}
					await WahooConnection.ExecuteNonQueryAsync(sb.ToString(), transId);
				}

				if (defectUpdates.Count > 0)
				{
					var sb = new StringBuilder();

					foreach (var update in defectUpdates)
					{
						var number = update.woNbr;
						var ids = update.ids;
						sb.Append("UPDATE FleetDefect SET WoNbr=").Append(number).Append(" WHERE DefectId IN (")
							.AppendJoin(',', ids).Append(");");
					}
					await WahooConnection.ExecuteNonQueryAsync(sb.ToString(), transId);
				}

				// Commits only after every save above has succeeded.
				_ = await WahooConnection.TransactionMaintAsync(transId, SharedCode.TransactionActionEnum.Commit);
			}
			catch
			{
				// Rolls back and rethrows, so the outer catch logs the error and shows the
				// message; change notifications stay suppressed on this path.
				_ = await WahooConnection.TransactionMaintAsync(transId, SharedCode.TransactionActionEnum.Rollback);

				throw;
			}

			// Resume change notifications.
			EquTasksList.SuppressChangeNotifications = false;

			// Open a dialog window to ask about printing the schedule maintenance work orders.
			if (CogUiFramework.Services.GaltezaWindowService.CogLoadWindow<PrintWorkOrdersWindow>(WpfWindow,
					windowPlacement: WindowStartupLocation.CenterOwner) is PrintWorkOrdersWindow dlg)
			{
				// Grab an employee list for possible resolvers.
				using var empTable = new WahooTable<PrFile>();
				this.WahooTableConfiguration(empTable);
				empTable.Rows.SuppressChangeNotifications = true;
				// Loads only active employees flagged as work order resolvers, for the dialog's
				// resolver choice.
				await empTable.PrepareWahooQueryAndReadResults("SELECT PrFileId,EmpNbr,FirstName,LastName FROM PrFile WHERE WoResolver=1 AND ActiveStatus='A'", 0);
				// Sorts by employee number with EmployeeNumberCompare while notifications are off,
				// so the list raises no updates during the sort.
				empTable.Rows.Sort(p => p.EmpNbr, new EmployeeNumberCompare());
				empTable.Rows.SuppressChangeNotifications = false;

				// Assign the employee and WO list to the window.
				dlg.EmployeeList = empTable.Rows;
				// The dialog edits these same header rows, which is why the UpdateAsync after a
				// confirmed dialog saves the chosen resolvers.
				dlg.WorkOrderList = AssignedWorkOrderTable.Rows;

				// Open the window.
				if (dlg.ShowDialog() == true)
				{
					// Save the WO resolver to the database.
					await AssignedWorkOrderTable.UpdateAsync();

					// If confirmed, print the WO.
					if (dlg.PrintWorkOrders)
					{
						// Passes the first and last reserved numbers: with 501 and 502 the filter
						// reads "p_SpecificWOs=501,502", and a single work order sends only its
						// own number.
						string selectionFormula = $"p_PMDates={DateTime.Now:d}|p_SpecificWOs={maxWoNbr - numWorkOrders + 1}" + (numWorkOrders > 1 ? "," + maxWoNbr : "");

						// Loads report 117 with this selection formula.
						ReportLoader.LoadReportAutomatically(117, null, selectionFormula, true);
					}
				}
			}

			// Clear WO and tasks.
			AssignedWorkOrderTable.Rows.Clear();
			AssignedWorkOrderTasksTable.Rows.Clear();
			// Clearing the selection before the recalculation keeps RecalculateTasksAsync from
			// asking about lost selections.
			SelectedTasks.Clear();

			// Recalculate the PM tasks.
			await RecalculateTasksAsync();
		}
		catch (Exception ex)
		{
			// Every failure in the create path, including a rethrown transaction error, ends here.
			_logger?.LogError(ex, "Unable to create work orders.");

			_ = WpfMessageBox.Show(WpfWindow, "Unable to create work orders.", "Create Work Orders Error",
				MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None,
				MessageBoxOptions.None, 0, ex);
		}
		finally
		{
			HideBusy();
		}
	}

	[RelayCommand]
	private async Task RecalculateTasksAsync()
	{
		try
		{
			// Rebuilding the list drops every selection, so the user can cancel first when
			// anything is selected.
			if (SelectedTasks.Any())
			{
				var result = WpfMessageBox.Show(WpfWindow,
					"Any tasks that were selected will be unselected if you continue.",
					"Selections Will Be Lost", MessageBoxButton.OKCancel,
					MessageBoxImage.Warning, MessageBoxResult.OK);

				if (result != MessageBoxResult.OK)
				{
					return;
				}
			}

			ShowBusy("Recalculating Tasks");

			// Passing false makes GroupTasksByEqu read defects and faults from the stored tables
			// instead of the fleet management API.
			await GroupTasksByEqu(false);
		}
		catch (Exception ex)
		{
			_logger?.LogError(ex, "Unable to Recalculate PM tasks.");

			_ = WpfMessageBox.Show(WpfWindow, "Unable to Recalculate PM tasks.", "Load Error",
				MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None,
				MessageBoxOptions.None, 0, ex);
		}
		finally
		{
			HideBusy();
		}
	}

	[RelayCommand]
	private async Task GatherFleetManagementDataAsync()
	{
		try
		{
			if (SelectedTasks.Any())
			{
				var result = WpfMessageBox.Show(WpfWindow,
					"Any tasks that were selected will be unselected if you continue.",
					"Selections Will Be Lost", MessageBoxButton.OKCancel,
					MessageBoxImage.Warning, MessageBoxResult.OK);

				if (result != MessageBoxResult.OK)
				{
					return;
				}
			}

			// A separate connection is used only for reading and writing the LastApiLoadDate named
			// pair.
			using var wahooConn = await StaticData.CreateWahooConnection();

			// The stored value is compared by date only, so any earlier load on the current day
			// triggers the warning.
			var lastAPILoadDate = await NamedPairController.GetValue<DateTime>("FleetManagement",
				"LastApiLoadDate", wahooConn);

			// The prompt appears only when the last load was today, and the method stops unless
			// the user clicks OK.
			if (lastAPILoadDate.Date == DateTime.Today && WpfMessageBox.Show(WpfWindow,
					"You have already gathered Fleet Management data today." + Environment.NewLine +
					"Click OK to gather Fleet Management data again.",
					"Already gathered Fleet Management data today",
					MessageBoxButton.OKCancel, MessageBoxImage.Warning, MessageBoxResult.OK) !=
				MessageBoxResult.OK)
			{
				return;
			}

			ShowBusy("Gathering Fleet Management Meter Data");

			// Meter values are refreshed first, so the PM query in the regrouping reads the
			// current meter values.
			await SamsaraHelpers.LoadSamsaraMeters();

			HideBusy(false);

			ShowBusy("Gathering Fleet Management Data");

			// Runs the regrouping on the thread pool with callSamsara true; GroupTasksByEqu
			// marshals its grid filter call to the UI dispatcher.
			await Task.Run(async () =>
			{
				await GroupTasksByEqu(true)
					.ConfigureAwait(false);
			});

			// Written only after a successful load, in invariant culture, so it can be read back
			// as a DateTime.
			await NamedPairController.SetValue("FleetManagement", "LastApiLoadDate",
				DateTime.Today.ToString(CultureInfo.InvariantCulture), wahooConn);
		}
		catch (Exception ex)
		{
			_logger?.LogError(ex, "Unable to gather Fleet Management data.");

			_ = WpfMessageBox.Show(WpfWindow, "Unable to gather Fleet Management data.", "Load Error",
				MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None,
				MessageBoxOptions.None, 0, ex);
		}
		finally
		{
			HideBusy();
		}
	}

	/// <summary>
	/// Filter method to exclude tasks by checkbox.
	/// </summary>
	/// <param name="data">The item being filtered.</param>
	/// <returns>True if to be displayed; false, if not.</returns>
	private bool FilterEquTasks(object data)
	{
		// Rows that are not an EquTask, or that have a blank TaskType, are always hidden.
		if (data is not EquTask task || String.IsNullOrWhiteSpace(task.TaskType))
		{
			return false;
		}

		// Compares the trimmed, upper-cased type, so "Defect" and " defect " match the same
		// checkbox; unknown types are hidden.
		return task.TaskType.Trim().ToUpperInvariant() switch
		{
			"PM" => DisplayPms,
			"DEFECT" => DisplayDefects,
			"FAULT" => DisplayFaults,
			_ => false
		};
	}

	/// <summary>
	/// Rebuilds EquTasksList from scratch in a fixed order: parts, work order schema, fault and
	/// defect work orders, PM rows, defects, faults, then sorting and the display rules. It can run
	/// off the UI thread, as in GatherFleetManagementDataAsync.
	/// </summary>
	private async Task GroupTasksByEqu(bool callSamsara)
	{
		// Suppress notifications for now.
		EquTasksList.SuppressChangeNotifications = true;

		// Clear existing tasks.
		EquTasksList.Clear();

		// Clear filter.
		if (WpfWindow is PmSchedulerWindow listWindow && listWindow.PmsDataGrid is { } dataGrid)
		{
			// Dispatcher.Invoke runs the grid call on the UI thread, whichever thread this method
			// is running on.
			Application.Current.Dispatcher.Invoke(dataGrid.ClearFilters);
		}

		// Load the equipment PM parts.
		ShowBusy("Loading Equipment Parts Data");
		// Parts are loaded before any work order is created, because CreateWorkOrdersAsync copies
		// them from EquPmPartsTable.
		await LoadEquPmPartData();
		HideBusy(false);

		ShowBusy("Loading Work Order Data");
		await LoadWorkOrderData();
		HideBusy(false);

		// Load fulting and defect associated work orders.
		using WahooTable<WorkOrde> faultDefectWoTable = new();
		this.WahooTableConfiguration(faultDefectWoTable);
		// Reads only the work orders referenced by a defect or a fault, with the closed flag and
		// completion date needed to decide whether a defect or fault is still open.
		await faultDefectWoTable.PrepareWahooQueryAndReadResults(@"SELECT WONbr,ClosedFlag,ActualComplDate FROM WorkOrde WHERE WONbr IN (SELECT DISTINCT WoNbr FROM FleetDefect WHERE WoNbr IS NOT NULL UNION SELECT DISTINCT WoNbr FROM FleetFault WHERE WoNbr IS NOT NULL)");

		// Load the PM tasks.
		ShowBusy("Loading PM Data");
		// Fills AssignedPmsTable with the PM rows used in the loop below.
		await LoadPmTaskData();

		// The first row of each equipment group supplies the equipment fields for every PM task in
		// that group.
		foreach (var equGroup in AssignedPmsTable.Rows.GroupBy(rw => rw.EquId))
		{
			var combined = equGroup.First();

			foreach (var combinedPmItem in equGroup)
			{
				bool newTask = false;
				// The list was just cleared, so a match means a repeated EquPmId row. That task is
				// not added again; only its status and reason are recomputed.
				var task = EquTasksList.FirstOrDefault(rw => rw.EquPmId == combinedPmItem.EquPmId);

				if (task == null)
				{
					newTask = true;
					// Create a new item for the equipment and task type list.
					task = new EquTask
					{
						EquCode = combined.EquCode,
						EquId = combined.EquId,
						VehicleName = combined.EquName,
						Make = combined.EquMake,
						Model = combined.EquModel,
						ModelYear = combined.ModelYear,
						Vin = combined.VINNumber,
						Category = combined.Category,
						TaskType = "PM",

						TaskName = combinedPmItem.PmTaskName,
						TaskDescription = combinedPmItem.Description,
						MilesInterval = combinedPmItem.MilesInterval,
						DoneAtHours = combinedPmItem.DoneAtHours,
						DoneAtDate = combinedPmItem.DoneAtDate,
						DaysInterval = combinedPmItem.DaysInterval,
						DoneAtMileage = combinedPmItem.DoneAtMileage,
						HoursInterval = combinedPmItem.HoursInterval,
						LatestUsage = combinedPmItem.LatestUsage,
						EquPmId = combinedPmItem.EquPmId,
						UsageInterval = combinedPmItem.UsageInterval,
						WoNbr = combinedPmItem.WoNbr,
						MilesValue = combinedPmItem.MilesValue,
						HasMilesMeter = combinedPmItem.MilesValue.HasValue,
						HoursValue = combinedPmItem.HoursValue,
						HasHoursMeter = combinedPmItem.HoursValue.HasValue,
					};
				}

				// The status runs before the reason. Both read the PM interval and meter fields
				// copied above.
				task.HighlightColor = SetTaskStatus(task);
				task.Reason = SetPmReason(task);

				// Add the task.
				if (newTask)
				{
					EquTasksList.Add(task);
				}
			}
		}

		HideBusy(false);

		// Get all fleet equipment.
		using WahooTable<Equipmen> equTable = new();
		this.WahooTableConfiguration(equTable);
		// Only equipment with a FleetCode is loaded, and defects and faults on any other equipment
		// are dropped below.
		await equTable.PrepareWahooQueryAndReadResults(@"SELECT EquipmenId, Code, Name, Category, Make, Model, ModelYear, VINNumber, FleetCode FROM Equipmen WHERE FleetCode IS NOT NULL");

		ShowBusy("Gathering Fleet Defect Data");
		using (WahooTable<FleetDefect> defectTable = new())
		{
			this.WahooTableConfiguration(defectTable);

			// Call Samara or SQL Server.
			if (callSamsara)
			{
				// With callSamsara true the defects come from the fleet management API helper;
				// otherwise they are read from the stored FleetDefect rows.
				await SamsaraHelpers.LoadSamsaraDefects(defectTable);
			}
			else
			{
				await defectTable.PrepareWahooQueryAndReadResults(@"SELECT * FROM FleetDefect");
			}

			// Group defects by equipment ID.
			foreach (var equDefectGroup in defectTable.Rows.GroupBy(rw => rw.EquId))
			{
				// The equipment is found by a linear search; a defect group whose equipment is not
				// in equTable is skipped.
				var fleetItem = equTable.Rows.FirstOrDefault(rw => rw.EquipmenId == equDefectGroup.Key);

				if (fleetItem is not null)
				{
					foreach (var defectRow in equDefectGroup)
					{
						// If assigned to a WO completed after the defect, skip it; if the WO is closed earlier or missing, null it out.
						if (defectRow.WoNbr is int defectWoNbr)
						{
							// Three outcomes: a closed work order completed after the defect date
							// removes the defect; a closed one completed earlier, or a number with
							// no loaded work order, clears WoNbr; an open one keeps it, so the
							// status becomes 0.
							var wo = faultDefectWoTable.Rows.FirstOrDefault(fd => fd.WONbr == defectWoNbr);

							if (wo is not null)
							{
								if (wo.ClosedFlag == true)
								{
									// Clearing WoNbr only changes the in-memory row used to build
									// this task.
									if (wo.ActualComplDate > defectRow.Date)
									{
										continue;
									}

									// Closed before the defect so null it out.
									defectRow.WoNbr = null;
								}
							}
							else
							{
								// This wasn't created because of samara so null it out.
								defectRow.WoNbr = null;
							}
						}

						// Defect tasks carry no PM intervals, so SetTaskStatus rates them 2 when
						// they have no work order and 0 when they have one.
						var task = new EquTask
						{
							EquCode = fleetItem.Code,
							EquId = fleetItem.EquipmenId,
							VehicleName = fleetItem.Name,
							Make = fleetItem.Make,
							Model = fleetItem.Model,
							ModelYear = fleetItem.ModelYear,
							Vin = fleetItem.VINNumber,
							Category = fleetItem.Category,
							TaskType = "Defect",

							TaskName = defectRow.Type,
							TaskDescription = defectRow.Description,
							Reason = "Defect",
							WoNbr = defectRow.WoNbr,
							DefectId = defectRow.DefectId
						};

						task.HighlightColor = SetTaskStatus(task);

						EquTasksList.Add(task);
					}
				}
			}
			HideBusy(false);
		}

		ShowBusy("Gathering Fleet Fault Data");
		using (WahooTable<FleetFault> faultTable = new())
		{
			this.WahooTableConfiguration(faultTable);

			// Call Samara or SQL Server.
			if (callSamsara)
			{
				// Faults follow the same source choice and the same work order checks as defects.
				await SamsaraHelpers.LoadSamsaraFaults(faultTable);
			}
			else
			{
				await faultTable.PrepareWahooQueryAndReadResults(@"SELECT * FROM FleetFault");
			}

			// Group faults by equipment ID.
			foreach (var equFaultGroup in faultTable.Rows.GroupBy(rw => rw.EquId))
			{
				var fleetItem = equTable.Rows.FirstOrDefault(rw => rw.EquipmenId == equFaultGroup.Key);

				if (fleetItem is not null)
				{
					foreach (var faultRow in equFaultGroup)
					{
						// If assigned to a WO completed after the fault, skip it; if the WO is closed earlier or missing, null it out.
						if (faultRow.WoNbr is int faultWoNbr)
						{
							var wo = faultDefectWoTable.Rows.FirstOrDefault(fd => fd.WONbr == faultWoNbr);

							if (wo is not null)
							{
								if (wo.ClosedFlag == true)
								{
									if (wo.ActualComplDate > faultRow.Date)
									{
										continue;
									}

									// Closed before the fault so null it out.
									faultRow.WoNbr = null;
								}
							}
							else
							{
								// This wasn't created because of samara so null it out.
								faultRow.WoNbr = null;
							}
						}

						// A fault task also shows the fault's Type as its TaskStatus;
						// SetTaskStatus rates it 3 when it has no work order.
						var task = new EquTask
						{
							EquCode = fleetItem.Code,
							EquId = fleetItem.EquipmenId,
							VehicleName = fleetItem.Name,
							Make = fleetItem.Make,
							Model = fleetItem.Model,
							ModelYear = fleetItem.ModelYear,
							Vin = fleetItem.VINNumber,
							Category = fleetItem.Category,
							TaskType = "Fault",

							TaskName = faultRow.Code,
							TaskDescription = faultRow.Description,
							TaskStatus = faultRow.Type,
							Reason = "Fault",
							WoNbr = faultRow.WoNbr,
							FaultId = faultRow.FaultId
						};

						task.HighlightColor = SetTaskStatus(task);

						EquTasksList.Add(task);
					}
				}
			}
			HideBusy(false);
		}

		// Sort by priority.
		var equTasks = EquTasksList
			.Select(equTask =>
			{
				// Only overdue tasks (status 4) get a priority: the largest ratio of meter use to
				// interval. A days-only overdue task keeps 0, because days are not part of the
				// ratio.
				decimal overall = 0;

				if (equTask.HighlightColor == 4)
				{
					// Scheduled Maintnenance!
					//  - tasks whose current time has surpassed the interval
					if (equTask.MilesInterval > 0)
					{
						// Example: current miles 10500, done at 5000, interval 5000 gives 5500 /
						// 5000 = 1.1.
						overall = Math.Max(overall, ((equTask.MilesValue ?? 0) - (equTask.DoneAtMileage ?? 0)) / equTask.MilesInterval!.Value);
					}

					if (equTask.HoursInterval > 0)
					{
						overall = Math.Max(overall, ((equTask.HoursValue ?? 0) - (equTask.DoneAtHours ?? 0)) / equTask.HoursInterval!.Value);
					}

					if (equTask.UsageInterval > 0)
					{
						// Usage is compared as a whole: the LatestUsage sum divided by the
						// interval.
						overall = Math.Max(overall, (equTask.LatestUsage ?? 0) / equTask.UsageInterval!.Value);
					}
				}

				// Equipment groups are ordered by their highest status, then by their highest
				// priority. Inside each group, tasks follow the same two keys, so all of one
				// machine's tasks stay together.
				return new { task = equTask, priority = overall };
			})
			.GroupBy(x => x.task.EquId)
			.OrderByDescending(g => g.Max(x => x.task.HighlightColor))
			.ThenByDescending(g => g.Max(x => x.priority))
			.SelectMany(g => g.OrderByDescending(x => x.task.HighlightColor).ThenByDescending(x => x.priority))
			.Select(x => x.task)
			.ToList();

		// The sorted list is re-added item by item, so the grid's order follows the sort.
		EquTasksList.Clear();

		foreach (var task in equTasks)
		{
			// A task whose own type is checked is always kept.
			if (task.EquPmId is not null && DisplayPms || (task.DefectId is not null && DisplayDefects || task.FaultId is not null && DisplayFaults))
			{
				EquTasksList.Add(task);
				continue;
			}

			if (task.EquPmId is not null)
			{
				// Otherwise a PM is kept when the same equipment has a task of another checked
				// type. Defects and faults below follow the same rule, so a machine's unchecked
				// tasks are listed beside its checked ones.
				if (DisplayDefects && equTasks.Any(rw => rw.EquId == task.EquId && rw.DefectId is not null))
				{
					EquTasksList.Add(task);
					continue;
				}

				if (DisplayFaults && equTasks.Any(rw => rw.EquId == task.EquId && rw.FaultId is not null))
				{
					EquTasksList.Add(task);
					continue;
				}
			}

			if (task.DefectId is not null)
			{
				if (DisplayPms && equTasks.Any(rw => rw.EquId == task.EquId && rw.EquPmId is not null))
				{
					EquTasksList.Add(task);
					continue;
				}

				if (DisplayFaults && equTasks.Any(rw => rw.EquId == task.EquId && rw.FaultId is not null))
				{
					EquTasksList.Add(task);
					continue;
				}
			}

			if (task.FaultId is not null)
			{
				if (DisplayPms && equTasks.Any(rw => rw.EquId == task.EquId && rw.EquPmId is not null))
				{
					EquTasksList.Add(task);
					continue;
				}

				if (DisplayDefects && equTasks.Any(rw => rw.EquId == task.EquId && rw.DefectId is not null))
				{
					EquTasksList.Add(task);
					continue;
				}
			}
		}
		// Resume change notifications.
		EquTasksList.SuppressChangeNotifications = false;
	}

	/// <summary>
	/// The left join keeps every part row, even when its inventory item is missing; InvCode is then
	/// null.
	/// </summary>
	private async Task LoadEquPmPartData()
	{
		await EquPmPartsTable.PrepareWahooQueryAndReadResults("SELECT epp.*, inv.Code AS InvCode FROM EquPmParts AS epp " +
			"LEFT JOIN Inventor AS inv ON epp.InvId = inv.InventorId");
	}

	private async Task LoadPmTaskData()
	{
		// Returns one row per PM on equipment that has not been disposed of. Intervals come from
		// the equipment PM, or from the PM task when they are null there. Miles and hours come
		// from meter types 1 and 2. WoNbr is the highest open work order containing the PM.
		// LatestUsage sums the EQU GL quantities up to PmLoadDate, counting only those on or after
		// DoneAtDate when that is set.
		string sql = "WITH OpenWoLines AS (SELECT wol.WONbr, EquPmId FROM WOLines AS wol " +
						"INNER JOIN (SELECT WONbr FROM WorkOrde WHERE COALESCE(ClosedFlag, 0) = 0) AS wo ON wol.WONbr = wo.WONbr), " +
					$"EquGlTrans AS (SELECT EffDate, Qty, EquNbr FROM GLTrans WHERE EffDate <= '{PmLoadDate:yyyyMMdd}' AND SOE = 'EQU' AND SOEType = 'EQU') " +
					"SELECT eq.Code AS EquCode, eq.EquipmenId AS EquId, eq.Name AS EquName, eq.Make AS EquMake, eq.ModelYear AS ModelYear, eq.Model AS EquModel, eq.VINNumber, eq.Category, " +
					"emm.Value AS MilesValue, emh.Value AS HoursValue, " +
					"CASE WHEN COALESCE(ep.UsageInterval, pt.UsageInterval) > 0 THEN " +
						"CASE WHEN DoneAtDate IS NULL THEN (SELECT SUM(COALESCE(gl.Qty, 0)) FROM EquGlTrans AS gl WHERE gl.EquNbr = eq.Code) " +
						"ELSE (SELECT SUM(COALESCE(gl.Qty, 0)) FROM EquGlTrans AS gl WHERE gl.EffDate >= DoneAtDate AND gl.EquNbr = eq.Code) END " +
					"END AS LatestUsage, " +
					"ep.EquPmId, ep.Description, ep.DoneAtDate, ep.DoneAtHours, ep.DoneAtMileage, " +
					"COALESCE(ep.DaysInterval, pt.DaysInterval) AS DaysInterval, COALESCE(ep.HoursInterval, pt.HoursInterval) AS HoursInterval, " +
					"COALESCE(ep.MilesInterval, pt.MilesInterval) AS MilesInterval, COALESCE(ep.UsageInterval, pt.UsageInterval) AS UsageInterval, " +
					"pt.Name AS PmTaskName, " +
					"(SELECT MAX(WONbr) FROM OpenWoLines AS owl WHERE owl.EquPmId = ep.EquPmId) AS WoNbr " +
					$"FROM {EquPm.TABLE_NAME} AS ep " +
					$"INNER JOIN {PmTask.TABLE_NAME} AS pt ON pt.PmId = ep.PmId " +
					$"INNER JOIN (SELECT * FROM {Equipmen.TABLE_NAME} WHERE DisposalDate IS NULL) AS eq ON eq.EquipmenId = ep.EquId " +
					$"LEFT JOIN (SELECT * FROM {EquMeter.TABLE_NAME} WHERE MeterType = 1) AS emm ON emm.EquId = ep.EquId " +
					$"LEFT JOIN (SELECT * FROM {EquMeter.TABLE_NAME} WHERE MeterType = 2) AS emh ON emh.EquId = ep.EquId";

		// The PM rows must be loaded before GroupTasksByEqu builds the PM tasks from
		// AssignedPmsTable.
		await AssignedPmsTable.PrepareWahooQueryAndReadResults(sql);
	}

	private async Task LoadWorkOrderData()
	{
		// Prepares both tables from queries on key -1. CreateWorkOrdersAsync then adds rows with
		// NewRow and saves them with UpdateAsync.
		await AssignedWorkOrderTable.PrepareWahooQueryOnly("SELECT * FROM WorkOrde WHERE WONbr = -1");
		await AssignedWorkOrderTasksTable.PrepareWahooQueryOnly("SELECT * FROM WOLines WHERE WOLinesId = -1");
	}

	/// <summary>
	/// Builds a short "D; H; M; U" text showing how far each interval is past due (+) or still to
	/// go, measured against PmLoadDate and the current meters.
	/// </summary>
	private string SetPmReason(EquTask item)
	{
		var sb = new StringBuilder();

		// Days
		if (item is not null && item.DaysInterval is int days && days > 0)
		{
			if (item.DoneAtDate is DateTime done)
			{
				// Example: done 30 days before PmLoadDate with a 20-day interval makes it due 10
				// days ago, giving "D: +10; ".
				var due = done.AddDays(days).Date;

				if (PmLoadDate.Date >= due)
				{
					var daysLate = (PmLoadDate.Date - due).Days;
					sb.Append($"D: +{daysLate}; ");
				}
				else
				{
					var daysDue = (due - PmLoadDate.Date).Days;
					sb.Append($"D: {daysDue}; ");
				}
			}
		}

		// Hours
		if (item is not null && item.HoursInterval is decimal hourInterval && hourInterval > 0 &&
			item.HoursValue is decimal currentHours && item.HasHoursMeter)
		{
			// A missing DoneAtHours counts as 0; done at 1000 with a 250 interval and 1300 on the
			// meter gives "H: +50; ".
			decimal? nextHourService = (item.DoneAtHours ?? 0) + item.HoursInterval;
			if (currentHours >= nextHourService)
			{
				decimal? exceeded = item.HoursValue - nextHourService;
				sb.Append($"H: +{exceeded:0.##}; ");
			}
			else
			{
				decimal? remaining = nextHourService - item.HoursValue;
				sb.Append($"H: {remaining:0.##}; ");
			}
		}

		// Miles
		if (item is not null && item.MilesInterval is decimal milesInterval && milesInterval > 0 &&
			item.MilesValue is decimal currentMiles && item.HasMilesMeter)
		{
			decimal? nextMileService = (item.DoneAtMileage ?? 0) + item.MilesInterval;
			if (currentMiles >= nextMileService)
			{
				decimal? exceeded = item.MilesValue - nextMileService;
				sb.Append($"M: +{exceeded:0.##}; ");
			}
			else
			{
				decimal? remaining = nextMileService - item.MilesValue;
				sb.Append($"M: {remaining:0.##}; ");
			}
		}

		// Usage
		if (item is not null && item.UsageInterval is decimal usageInterval && usageInterval > 0 && item.LatestUsage is decimal currentUsage &&
			currentUsage >= 0)
		{
			if (currentUsage >= usageInterval)
			{
				// The overdue amount comes from whole-number values, while the not-yet-due branch
				// subtracts the full decimals.
				decimal? exceeded = (int)item.LatestUsage - (int)item.UsageInterval;
				sb.Append($"U: +{exceeded:0.####}; ");
			}
			else
			{
				decimal? remaining = item.UsageInterval - item.LatestUsage;
				sb.Append($"U: {remaining:0.####} ");
			}
		}

		if (String.IsNullOrEmpty(sb.ToString()))
		{
			// With no interval text, the task reads "Never done before" only when both DoneAtHours
			// and DoneAtMileage are null; otherwise it is empty.
			return item.DoneAtHours == null && item.DoneAtMileage == null
				? "Never done before"
				: string.Empty;
		}

		// Removes the trailing separator, so "D: +10; H: 5; " becomes "D: +10; H: 5".
		return sb.ToString().TrimEnd(' ', ';');
	}

	/// <summary>
	/// Returns the HighlightColor code used in sorting, checked in order of precedence: a work
	/// order gives 0, a fault 3, a defect 2, any interval reached 4, any interval within the
	/// warning share 1, a PM never done 4, anything else 0.
	/// </summary>
	private int SetTaskStatus(EquTask item)
	{
		// A task that already has a work order rates 0 before any other check, even when it is
		// overdue.
		if (item.WoNbr.HasValue)
		{
			return 0;
		}

		if (item.FaultId.HasValue)
		{
			return 3;
		}

		if (item.DefectId.HasValue)
		{
			return 2;
		}

		// Days
		if (item is not null && item.DaysInterval is int days && days > 0)
		{
			if (item.DoneAtDate is DateTime done)
			{
				var due = done.AddDays(days).Date;

				if (due <= PmLoadDate.Date)
				{
					return 4;
				}
			}
		}

		// Hours
		if (item is not null && item.HoursInterval is decimal hourInterval && hourInterval > 0 &&
		   item.HoursValue is decimal currentHours && item.HasHoursMeter)
		{
			decimal nextHourService = (item.DoneAtHours ?? 0) + hourInterval;

			if (currentHours >= nextHourService)
			{
				return 4;
			}
		}

		// Miles
		if (item is not null && item.MilesInterval is decimal milesInterval && milesInterval > 0 &&
			item.MilesValue is decimal currentMiles && item.HasMilesMeter)
		{
			decimal nextMileService = (item.DoneAtMileage ?? 0) + milesInterval;

			if (currentMiles >= nextMileService)
			{
				return 4;
			}
		}

		// Usage
		if (item is not null && item.UsageInterval is decimal usageInterval && usageInterval > 0 && item.LatestUsage is decimal currentUsage &&
		   currentUsage >= 0)
		{
			if (currentUsage >= usageInterval)
			{
				return 4;
			}
		}

		// The warning checks scale each interval by this factor: 90 gives 0.9.
		var warningFactor = PmWarningThreshold / 100m;

		// Check if tasks are approaching their thresholds.
		// Days
		if (item is not null && item.DaysInterval is int days1 && days1 > 0)
		{
			if (item.DoneAtDate is DateTime done)
			{
				// Example: a 30-day interval with 0.9 warns from 27 days after the last service;
				// only the date part is compared.
				var due = done.AddDays((double?)(days1 * warningFactor) ?? 0);

				if (due.Date <= PmLoadDate.Date)
				{
					return 1;
				}
			}
		}

		// Hours
		if (item is not null && item.HoursInterval is decimal hourInterval1 && hourInterval1 > 0 &&
		   item.HoursValue is decimal currentHours1 && item.HasHoursMeter)
		{
			// Example: done at 1000 with a 250-hour interval warns from 1225 hours and rates 4
			// from 1250.
			decimal nextHourService = (item.DoneAtHours ?? 0) + hourInterval1 * warningFactor;

			if (currentHours1 >= nextHourService)
			{
				return 1;
			}
		}

		// Miles
		if (item is not null && item.MilesInterval is decimal milesInterval1 && milesInterval1 > 0 &&
			item.MilesValue is decimal currentMiles1 && item.HasMilesMeter)
		{
			decimal nextMileService = (item.DoneAtMileage ?? 0) + milesInterval1 * warningFactor;

			if (currentMiles1 >= nextMileService)
			{
				return 1;
			}
		}

		// Usage
		if (item is not null && item.UsageInterval is decimal usageInterval1 && usageInterval1 > 0 && item.LatestUsage is decimal currentUsage1 &&
		   currentUsage1 >= 0)
		{
			// Usage warns once the sum reaches the scaled interval: 90% of 400 is 360.
			if (currentUsage1 >= item.UsageInterval * warningFactor)
			{
				return 1;
			}
		}

		// Never done before and none found above.
		if (item.DoneAtDate == null && item.DoneAtHours == null && item.DoneAtMileage == null)
		{
			// A PM with no done date, hours or mileage that hit no check above is treated as due.
			return 4;
		}
		else
		{
			return 0;
		}
	}

	/// <summary>
	/// Table configuration must run before GroupTasksByEqu, because every table it queries depends
	/// on that setup.
	/// </summary>
	public override async Task OnLoadedAsync(object? passed)
	{
		try
		{
			ShowBusy("Loading Schedule Maintenance");

			// Run base loaded method.
			await base.OnLoadedAsync(passed);

			// Set rights for window.
			RefreshUserSecurityRights(MenuId.ScheduleMaintenance);

			// Set the table configuration.
			this.WahooTableConfiguration(AssignedPmsTable);
			// CreateWorkOrdersAsync also relies on this configuration when it saves the work order
			// tables.
			this.WahooTableConfiguration(AssignedWorkOrderTable);
			this.WahooTableConfiguration(AssignedWorkOrderTasksTable);
			this.WahooTableConfiguration(EquPmPartsTable);

			// Load the equipment tasks.
			await GroupTasksByEqu(false);

			HideBusy(false);
		}
		catch (Exception ex)
		{
			HideBusy();

			_logger?.LogError(ex, "Unable to load Schedule Maintenance.");

			_ = WpfMessageBox.Show(WpfWindow, "Unable to load Schedule Maintenance.", "Load Error",
				MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None,
				MessageBoxOptions.None, 0, ex);

			// IsLoadedCompleted is set before the window closes when loading fails.
			IsLoadedCompleted = true;
			WpfWindow.Close();
		}
	}
}
