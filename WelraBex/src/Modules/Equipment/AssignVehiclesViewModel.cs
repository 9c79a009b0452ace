/*
 * Links equipment records to fleet management vehicles by storing a vehicle's Id in the equipment
 * row's FleetCode. OnLoadedAsync checks the API token, configures EquTable and calls
 * RefreshDataAsync. RefreshDataAsync loads undisposed equipment and a vehicle list without the
 * vehicles whose Id already appears as a FleetCode. The bulk commands match by plate or VIN, save,
 * then reload through RefreshDataAsync. The single command saves one pairing and drops both rows
 * from the lists in place, and the unassign command clears FleetCode in the database and reloads.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.CogWindow;
using CogUiFramework.CogUiBase.WpfMessageBox;
using Microsoft.Extensions.Logging;
using WelraBex.Common;
using Galteza.Data;
using Galteza.Data.Extensions;
using Syncfusion.Windows.Shared;
using WahooORM;
using Galteza.Data.Tables;
using WelraBex.Modules.Equipment.Code;

namespace WelraBex.Modules.Equipment;
public partial class AssignVehiclesViewModel : GaltezaBaseViewModel
{
	/// <summary>
	/// Null when the parameterless constructor is used, so every log call goes through ?.
	/// </summary>
	private readonly ILogger<AssignVehiclesViewModel>? _logger;
	public WahooTable<Equipmen> EquTable { get; } = new();
	[ObservableProperty]
	public partial Equipmen? CurrentEqu { get; set; }
	[ObservableProperty]
	public partial SamsaraVehicles? CurrentFleetRow { get; set; }
	[ObservableProperty]
	public partial ObservableCollection<SamsaraVehicles> VehicleList { get; set; } = [];

	public AssignVehiclesViewModel()
	{
	}

	public AssignVehiclesViewModel(ILogger<AssignVehiclesViewModel> logger) : this()
	{
		_logger = logger;
	}
	/// <summary>
	/// Each vehicle with a plate takes the first equipment row whose PlateNbr matches it, ignoring
	/// case; later rows with the same plate are not touched. Rows are changed in memory and saved
	/// in one UpdateAsync call after the loop, so nothing is written until every vehicle has been
	/// checked.
	/// </summary>
	[RelayCommand]
	private async Task AssignByPlateAsync()
	{
		try
		{
			ShowBusy($"Assigning equipment to fleet management vehicles by license plate");
			var assignedCount = 0;
			foreach (var vehicle in VehicleList)
			{
				// Skipping empty plates keeps a vehicle without a plate from matching equipment
				// rows whose PlateNbr is also empty.
				if (!string.IsNullOrEmpty(vehicle.LicensePlate))
				{
					var equ = EquTable.Rows.FirstOrDefault(fd => vehicle.LicensePlate.Equals(fd.PlateNbr, StringComparison.OrdinalIgnoreCase));
					if (equ != null)
					{
						// FleetCode is overwritten even if the row already held another vehicle's
						// Id.
						equ.FleetCode = vehicle.Id;
						assignedCount++;
					}
				}
			}
			await EquTable.UpdateAsync();
			WpfMessageBox.Show(WpfWindow,
				$"Assigned {assignedCount} equipment to fleet management vehicles.",
				"Equipment Assigned to Fleet Management Vehicles Successfully", MessageBoxButton.OK, MessageBoxImage.Information);
			// Reloading rebuilds VehicleList without the vehicles just assigned, since their Ids
			// now appear as FleetCode values.
			await RefreshDataAsync();
			HideBusy();
		}
		catch (Exception ex)
		{
			_logger?.LogError(ex, "There was an issue assigning equipment to fleet management vehicles.");
			WpfMessageBox.Show(WpfWindow,
				"There was an issue assigning equipment to fleet management vehicles.",
				"Unable to Assign Equipment to Fleet Management Vehicles", exception: ex);
			HideBusy(true);
		}
	}
	/// <summary>
	/// Same flow as AssignByPlateAsync, but matches Vin against VINNumber, ignoring case.
	/// </summary>
	[RelayCommand]
	private async Task AssignByVinAsync()
	{
		try
		{
			ShowBusy($"Assigning equipment to fleet management vehicles by VIN");
			var assignedCount = 0;
			foreach (var vehicle in VehicleList)
			{
				if (!string.IsNullOrEmpty(vehicle.Vin))
				{
					var equ = EquTable.Rows.FirstOrDefault(fd => vehicle.Vin.Equals(fd.VINNumber, StringComparison.OrdinalIgnoreCase));
					if (equ != null)
					{
						equ.FleetCode = vehicle.Id;
						assignedCount++;
					}
				}
			}
			await EquTable.UpdateAsync();
			WpfMessageBox.Show(WpfWindow,
				$"Assigned {assignedCount} equipment to fleet management vehicles.",
				"Equipment Assigned to Fleet Management Vehicles Successfully", MessageBoxButton.OK, MessageBoxImage.Information);
			await RefreshDataAsync();
			HideBusy();
		}
		catch (Exception ex)
		{
			_logger?.LogError(ex, "There was an issue assigning equipment to fleet management vehicles.");
			WpfMessageBox.Show(WpfWindow,
				"There was an issue assigning equipment to fleet management vehicles.",
				"Unable to Assign Equipment to Fleet Management Vehicles", exception: ex);
			HideBusy(true);
		}
	}

	/// <summary>
	/// Needs both a selected vehicle and a selected equipment row; with no vehicle it returns
	/// silently, and with no equipment it only warns.
	/// </summary>
	[RelayCommand]
	private async Task AssignSingleVehicleAsync()
	{
		if (CurrentFleetRow == null) return;
		if (CurrentEqu == null)
		{
			WpfMessageBox.Show(WpfWindow,
				$"Select a piece of equipment to assign to fleet management vehicle {CurrentFleetRow.Id}.",
				"Choose Equipment to Assign", MessageBoxButton.OK, MessageBoxImage.Warning);
			return;
		}
		try
		{
			ShowBusy($"Assigning equipment to fleet management vehicle");
			// The selections are copied to locals because they are set to null below, while the
			// message and the list removals still need them.
			var equ = CurrentEqu;
			var fleetRow = CurrentFleetRow;
			equ.FleetCode = fleetRow.Id;
			// Only this row is passed to UpdateAsync, and the lists are then trimmed in place
			// instead of being reloaded from the database.
			await EquTable.UpdateAsync(equ);
			CurrentFleetRow = null;
			CurrentEqu = null;
			EquTable.Rows.Remove(equ);
			VehicleList.Remove(fleetRow);
			WpfMessageBox.Show(WpfWindow,
				$"Assigned equipment {equ.Code} to fleet management vehicle {fleetRow.Id}.",
				"Equipment Assigned to Fleet Management Vehicle Successfully", MessageBoxButton.OK, MessageBoxImage.Information);
			HideBusy();
		}
		catch (Exception ex)
		{
			_logger?.LogError(ex, "There was an issue assigning equipment to fleet management vehicles.");
			WpfMessageBox.Show(WpfWindow,
				"There was an issue assigning equipment to fleet management vehicles.",
				"Unable to Assign Equipment to Fleet Management Vehicles", exception: ex);
			HideBusy(true);
		}
	}

	[RelayCommand]
	private async Task UnassignAsync()
	{
		try
		{
			// The dialog defaults to No, so anything but an explicit Yes leaves the assignments
			// untouched.
			if (WpfMessageBox.Show(WpfWindow, "Are you sure you want to remove all fleet vehicle assignments from equipment?",
						"Unassign All Fleet Management Vehicles", MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No) != MessageBoxResult.Yes) return;
			ShowBusy("Unassigning Fleet Management Vehicles");
			// Runs against the database directly, so it also clears FleetCode on disposed
			// equipment that EquTable never loads; the in-memory rows are refreshed afterwards.
			await WahooConnection.ExecuteNonQueryAsync("UPDATE Equipmen SET FleetCode = NULL WHERE FleetCode IS NOT NULL AND FleetCode <> ''", 0, false);
			WpfMessageBox.Show(WpfWindow, "All fleet management vehicles were unassigned from equipment.", "Fleet Management Vehicles Unassigned Successfully", MessageBoxButton.OK, MessageBoxImage.Information);
			await RefreshDataAsync();
			HideBusy();
		}
		catch (Exception ex)
		{
			_logger?.LogError(ex, "There was an issue unassigning fleet management vehicles.");
			WpfMessageBox.Show(WpfWindow, "There was an issue unassigning fleet management vehicles.",
				"Unassign Error", exception: ex);
			HideBusy(true);
		}
	}
	private async Task RefreshDataAsync()
	{
		try
		{
			ShowBusy("Loading fleet management vehicle data");
			// Load Equipment table
			EquTable.Rows.SuppressChangeNotifications = true;
			// Change notifications stay off while the query fills the rows, so bound views are not
			// told about each row as it is added; they are switched back on once the rows are in.
			await EquTable.PrepareWahooQueryAndReadResults("SELECT Code, Name, Category, Make, Model, ModelYear, VINNumber, PlateNbr, EquipmenId, FleetCode FROM Equipmen WHERE DisposalDate IS NULL ORDER BY Code");
			EquTable.Rows.SuppressChangeNotifications = false;
			// Without a token the vehicle list is left as it was and only the equipment is
			// reloaded.
			if (!string.IsNullOrEmpty(AppSettings.FleetManagementApiToken))
			{
				VehicleList.Clear();
				await SamsaraHelpers.LoadSamsaraVehicleList(VehicleList);
				// Remove all fleet management vehicles already assigned in Equipment
				var equFleetCodes = EquTable.Rows.Where(wh => !string.IsNullOrEmpty(wh.FleetCode)).Select(s => s.FleetCode).ToHashSet(StringComparer.OrdinalIgnoreCase);
				// Assigning a new collection to the observable property raises its change
				// notification, so the bound list switches to the filtered vehicles.
				VehicleList = VehicleList.Where(wh => !equFleetCodes.Contains(wh.Id)).ToObservableCollection();
			}
			HideBusy();
		}
		catch (Exception ex)
		{
			_logger?.LogError(ex, "There was an issue loading fleet management vehicle data.");
			WpfMessageBox.Show(WpfWindow,
				"There was an issue loading fleet management vehicle data.",
				"Load Error", exception: ex);
			HideBusy(true);
		}
	}

	public override async Task OnLoadedAsync(object? passed)
	{
		try
		{
			await base.OnLoadedAsync(passed);
			RefreshUserSecurityRights(MenuId.AssignVehicles);
			// Without a token there is nothing to match against, so the window warns, marks
			// loading complete and closes before any data is read.
			if (string.IsNullOrEmpty(AppSettings.FleetManagementApiToken))
			{
				WpfMessageBox.Show(WpfWindow, "Before you can assign fleet management vehicles to equipment, you must have the fleet management API token entered in GALTEZA Settings.", "Fleet Management Not Set Up", MessageBoxButton.OK, MessageBoxImage.Warning);
				IsLoadedCompleted = true;
				WpfWindow.Close();
				return;
			}
			// EquTable is configured once here, before the first RefreshDataAsync fills it.
			WahooTableConfiguration(EquTable);
			await RefreshDataAsync();
		}
		catch (Exception ex)
		{
			// Load failures also mark loading complete and close the window instead of leaving it
			// open with partial data.
			HideBusy(true);
			_logger?.LogError(ex, "Unable to load unassigned fleet management vehicles.");
			WpfMessageBox.Show(WpfWindow,
				"Unable to load unassigned fleet management vehicles.",
				"Load Error", exception: ex);
			IsLoadedCompleted = true;
			WpfWindow.Close();
		}
	}
}
