/*
 * Runs a window that rewrites equipment rental rates for a chosen year. On load, the year list is
 * filled from files whose names start with StateRentalRates followed by a year. Picking a year
 * loads two rate dictionaries for that year, one keyed by state code and one by FEMA code. Picking
 * a state code prefills the two new-rate fields from the first dictionary. The update command
 * reads the Equipmen table and takes one of two paths: it sets fixed rates on the rows of one
 * state code, or it applies percentage adjustments to every state in the dictionary. Either path
 * can also overwrite FEMA rates; it then saves the rows and records the year in the app settings.
 */
using System.IO;
using System.Windows;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Common;
using WelraBex.Common;
using WahooORM;
using Path = System.IO.Path;

namespace WelraBex.Modules.Equipment;

public partial class UpdateStateRentalRateViewModel : GaltezaBaseViewModel
{
    /// <summary>
    /// Base rate per state code for the selected year. It is null until a year is chosen, and the
    /// update command refuses to run while it is null.
    /// </summary>
    private Dictionary<string, decimal> _equRentalRates;
    /// <summary>
    /// Rate per FEMA code for the selected year. It is always read through ?., so if it is null no
    /// FEMA rate is changed.
    /// </summary>
    private Dictionary<string, decimal> _equFemaRentalRates;
    private readonly ILogger<UpdateStateRentalRateViewModel> _logger;

    [ObservableProperty]
    private SynchronizedObservableCollection<int> _equipmentRentalYearList = new();

    [ObservableProperty]
    private int _selectedEquRentalYear;

    /// <summary>
    /// Whole-number percent added to each base rate to get the regular rate in the all-states path;
    /// null counts as zero.
    /// </summary>
    [ObservableProperty]
    private double? _regularAdjustmentPercent;

    /// <summary>
    /// Whole-number percent added to each base rate to get the state rate in the all-states path;
    /// null counts as zero.
    /// </summary>
    [ObservableProperty]
    private double? _stateAdjustmentPercent;

    /// <summary>
    /// These are fixed values written to every row of the chosen state code. They are prefilled
    /// with that state's base rate whenever the year or state code changes.
    /// </summary>
    [ObservableProperty]
    private decimal? _newRegularRate;

    [ObservableProperty]
    private decimal? _newStateRate;

    /// <summary>
    /// A non-empty value switches the update command from the all-states path to the single-state
    /// path.
    /// </summary>
    [ObservableProperty]
    private string _stateCode;

    /// <summary>
    /// When set, a row whose FEMA code has an entry in the FEMA dictionary takes that rate; rows
    /// without a match keep their old FEMA rate.
    /// </summary>
    [ObservableProperty]
    private bool _updateFemaRate;

    /// <summary>
    /// This constructor leaves _logger null, which is why every logging call uses ?.
    /// </summary>
    public UpdateStateRentalRateViewModel()
    {

    }

    /// <summary>
    /// Constructor for view model that uses dependency injection to create the logger.
    /// </summary>
    /// <param name="logger">The logger instance to use.</param>
    public UpdateStateRentalRateViewModel(ILogger<UpdateStateRentalRateViewModel> logger) : this()
    {
        _logger = logger;
    }


    [RelayCommand]
    private async Task UpdateEquipmentRentalRatesAsync()
    {
        try
        {
            // Zero is the default int, so it means no year has been picked yet.
            if (SelectedEquRentalYear == 0)
            {
                WpfMessageBox.Show(WpfWindow, "Please choose the year to update the equipment rental rates.", "Missing Year", MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return;
            }

            if (_equRentalRates == null)
            {
                WpfMessageBox.Show(WpfWindow, "Could not load the equipment rental rates file.", "Issue Loading Equipment Rental Rates File", MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return;
            }

            ShowBusy("Updating equipment rental rates");
            var numFemaEquipUpdated = 0;

            WahooTable<Galteza.Data.Tables.Equipmen> equTable = new();
            WahooTableConfiguration(equTable);
            // Every equipment row is read here. The same table's UpdateAsync later saves the
            // values edited on its Rows.
            await equTable.PrepareWahooQueryAndReadResults(
                "select EquipmenId,StateCode,StateRate,FemaCode,FemaRate,Rate,Code from Equipmen", 0);

            if (!string.IsNullOrEmpty(StateCode))
            {
                
                // The state code match uses ==, so it is exact and case-sensitive.
                var stateCodeEquipment = equTable.Rows.Where(equ => equ.StateCode == StateCode).ToList();
                if (stateCodeEquipment.Count == 0)
                {
                    WpfMessageBox.Show(WpfWindow, $"Could not find any equipment for state code {StateCode}.", "Could Not Find Equipment",
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    HideBusy(false);
                    return;
                }

                if (UpdateFemaRate)
                {
                    // This counts every row that has a FEMA code, including codes missing from the
                    // FEMA dictionary. The number shown can therefore be larger than the number of
                    // rows actually changed.
                    numFemaEquipUpdated = stateCodeEquipment.Count(co => !string.IsNullOrEmpty(co.FemaCode));
                }

                if (!WpfMessageBox.Show(WpfWindow, $"The parameters used to update your equipment rental rates for state code {StateCode} are {Environment.NewLine}" +
                                                   $"Regular rate {NewRegularRate} State rate {NewStateRate}{Environment.NewLine}" +
                                                   $"There are {stateCodeEquipment.Count} pieces of equipment to update." +
                                                   $"{Environment.NewLine}FEMA Rates will update for {numFemaEquipUpdated} pieces of equipment.{Environment.NewLine}Continue with the update?", "Equipment Rental Rate Update",
                        MessageBoxButton.YesNo, MessageBoxImage.Question).Equals(MessageBoxResult.Yes))
                {
                    HideBusy(false);
                    return;
                }

                foreach (var equ in stateCodeEquipment)
                {
                    // The field values are assigned as they are, so a field left empty stores null
                    // in the row.
                    equ.Rate = NewRegularRate;
                    equ.StateRate = NewStateRate;
                    if (UpdateFemaRate && !string.IsNullOrEmpty(equ.FemaCode))
                    {
                        if (_equFemaRentalRates?.TryGetValue(equ.FemaCode, out decimal femaRate) == true)
                        {
                            equ.FemaRate = femaRate;
                        }
                    }
                }

                await equTable.UpdateAsync();
                // The year is recorded only after the rows save; if the save throws, the catch
                // runs and the setting stays unchanged.
                AppSettings.SysStateRentalRatesYear = SelectedEquRentalYear;
                await AppSettings.SaveSettings(StaticData.GaltezaUserId, WahooConnection);
                HideBusy(false);
                
                if (UpdateFemaRate)
                {
                    WpfMessageBox.Show(WpfWindow, $"The state, regular, and FEMA rates for state code {StateCode} have been successfully updated.", "Updated Successfully",
                        MessageBoxButton.OK, MessageBoxImage.Information);

                }
                else 
                {
                    WpfMessageBox.Show(WpfWindow, $"The state and regular rates for state code {StateCode} have been successfully updated.", "Updated Successfully",
                        MessageBoxButton.OK, MessageBoxImage.Information);

                }

                // Clearing StateCode raises OnStateCodeChanged, which also nulls the rate fields.
                // The window stays open so another state can be updated.
                StateCode = string.Empty;
                NewRegularRate = null;
                NewStateRate = null;
                return;
            }

            if (UpdateFemaRate)
            {
                numFemaEquipUpdated = equTable.Rows.Count(wh => !string.IsNullOrEmpty(wh.FemaCode));
            }

            var result = WpfMessageBox.Show(WpfWindow, "The parameters used to update your equipment rental rates are " + Environment.NewLine +
                                                       $"Regular adjustment {RegularAdjustmentPercent} State adjustment {StateAdjustmentPercent}{Environment.NewLine}This will update {equTable.Rows.Count} pieces of equipment." +
                                                       $"{Environment.NewLine}FEMA Rates will update for {numFemaEquipUpdated} pieces of equipment.{Environment.NewLine}Continue with the update?", "Equipment Rental Rate Update",
                MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result.Equals(MessageBoxResult.Yes))
            {
                // The percents are whole numbers, so 10 becomes 0.10.
                decimal stateAdjPercent = (decimal)StateAdjustmentPercent.GetValueOrDefault() / 100;
                decimal regAdjPercent = (decimal)RegularAdjustmentPercent.GetValueOrDefault() / 100; ;
                // Only rows whose state code is a key in the dictionary change. The prompt above
                // counted all rows.
                foreach (var equRate in _equRentalRates)
                {
                    foreach (var equ in equTable.Rows.Where(equ => equ.StateCode == equRate.Key))
                    {
                        // Example: with a base of 12.345 and 10%, the new rate is 12.345 * 0.10 +
                        // 12.345 = 13.5795, which rounds to 13.58. A midpoint such as 1.005 rounds
                        // away from zero to 1.01.
                        decimal stateRate = decimal.Round(equRate.Value * stateAdjPercent + equRate.Value, 2, MidpointRounding.AwayFromZero);
                        decimal regRate = decimal.Round(equRate.Value * regAdjPercent + equRate.Value, 2, MidpointRounding.AwayFromZero);
                        equ.Rate = regRate;
                        equ.StateRate = stateRate;
                    }
                }

                // The FEMA pass covers every row, whatever its state code, and rows whose FEMA
                // code has no dictionary entry are left as they are.
                if (UpdateFemaRate)
                {
                    foreach (var equ in equTable.Rows)
                    {
                        if (!string.IsNullOrEmpty(equ.FemaCode))
                        {
                            if (_equFemaRentalRates?.TryGetValue(equ.FemaCode, out decimal femaRate) == true)
                            {
                                equ.FemaRate = femaRate;
                            }
                        }
                    }
                }

                await equTable.UpdateAsync();

                AppSettings.SysStateRentalRatesYear = SelectedEquRentalYear;
                await AppSettings.SaveSettings(StaticData.GaltezaUserId, WahooConnection);

                if (UpdateFemaRate)
                {
                    WpfMessageBox.Show(WpfWindow, "All of the state, regular, FEMA rates for equipment have been successfully updated.", "Updated Successfully",
                        MessageBoxButton.OK, MessageBoxImage.Information);

                }
                else 
                {
                    WpfMessageBox.Show(WpfWindow, "All of the state and regular rates for equipment have been successfully updated.", "Updated Successfully",
                        MessageBoxButton.OK, MessageBoxImage.Information);

                }

                HideBusy(false);
                // Unlike the single-state path, a finished bulk update closes the window.
                WpfWindow.Close();
            }

            // Reached when the user answers No, and also after the bulk update closes the window.
            HideBusy(false);
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "There was an issue with updating the equipment rental rates.");
            WpfMessageBox.Show(WpfWindow, "There was an issue with updating the equipment rental rates. Please try again.",
                "Issue updating equipment rates", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, 0, ex);
        }
        finally
        {
            // Runs on every exit, including the early returns and the error path.
            HideBusy(true);
        }
    }

    [RelayCommand]
    private void Cancel()
    {
        WpfWindow.Close();
    }

    /// <summary>
    /// An empty state code clears both fields. A code found in the base-rate dictionary sets both
    /// fields to its rate. An unknown code, or no year loaded yet, leaves the fields as they were.
    /// </summary>
    private void SetNewRateFields()
    {
        if (string.IsNullOrEmpty(StateCode) == true)
        {
            NewRegularRate = null;
            NewStateRate = null;
        }

        if (_equRentalRates == null)
        {
            return;
        }
        if (StateCode is not null)
        {
            if (!_equRentalRates.TryGetValue(StateCode, out var rate))
            {
                return;
            }
            NewRegularRate = rate;
            NewStateRate = rate;
        }
    }

    public override async Task OnLoadedAsync(object passed)
    {
        try
        {
            await base.OnLoadedAsync(passed);

            // A passed Users table is handed to WahooTableConfiguration; any other argument is
            // ignored.
            if (passed is WahooTable<Galteza.Data.Tables.Users> wt)
            {
                WahooTableConfiguration(wt);
            }

            foreach (var file in Directory.EnumerateFiles(Path.Combine(GaltezaLocalFilePaths.CommonAppDataPath, "EquRentalRates"), "StateRentalRates*"))
            {
                // What remains of the name after removing the prefix must parse as an int. If it
                // does not, Convert throws, no later files are added, and the catch shows a load
                // error.
                EquipmentRentalYearList.Add(Convert.ToInt32(Path.GetFileNameWithoutExtension(file).Replace("StateRentalRates", string.Empty)));
            }

           // The years are sorted so the newest comes first.
           EquipmentRentalYearList.SortDescending(st => st);

        }
        catch (Exception e)
        {
            _logger?.LogError(e, "Unable to load Equipment Rental Update.");
            WpfMessageBox.Show(WpfWindow, "Unable to load Equipment Rental Update.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, 0, e);
        }
    }

    partial void OnSelectedEquRentalYearChanged(int value)
    {
        // Both dictionaries are replaced on every year change, and then the rate fields are
        // refilled from the new base rates.
        _equRentalRates = EquipmentRepository.GetEquipmentRentalRatesForYear(value);
        _equFemaRentalRates = EquipmentRepository.GetEquipmentFemaRentalRatesForYear(value);
        SetNewRateFields();
    }

    partial void OnStateCodeChanged(string value)
    {
        // This keeps the prefilled rates in step with the typed state code.
        SetNewRateFields();
    }


}
