/*
 * Dialog view model that records a meter swap on a piece of equipment. OnLoadedAsync fills the
 * equipment and meter tables, either by taking them from a passed MetersViewModel or by querying
 * them itself. Changing the selected equipment or meter type prefills the old meter's end value
 * from the loaded meters. ChangeMeterAsync first validates the input. In one transaction it then
 * shifts earlier maintenance readings by the gap between the old and new meter values, stamps the
 * change date on the equipment row and writes the new meter value. On success it closes the dialog
 * with a true result.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.WpfMessageBox;
using WelraBex.Common;
using Galteza.Data.Tables;
using WahooORM;
using SharedCode;
using Microsoft.Extensions.Logging;

namespace WelraBex.Modules.Equipment
{
    public partial class MeterChangeViewModel : GaltezaBaseViewModel
    {
        #region  Fields, Properties, and Constructors

        /// <summary>
        /// Stays null when the parameterless constructor is used, which is why every use is written
        /// _logger?.LogError.
        /// </summary>
        private readonly ILogger<MeterChangeViewModel> _logger;

        /// <summary>
        /// Equipment offered for selection: shared from MetersViewModel when opened from it,
        /// otherwise loaded with only undisposed rows that have no fleet code.
        /// </summary>
        [ObservableProperty]
        private WahooTable<Equipmen> equTable;

        [ObservableProperty]
        private Equipmen selectedEqu;
        /// <summary>
        /// Either selection changing re-reads the old end value, so the prefill always matches the
        /// current equipment and meter type pair.
        /// </summary>
        partial void OnSelectedEquChanged(Equipmen value)
        {
            GetOldMeterValue(value, SelectedMeterType);
        }

        [ObservableProperty]
        private MeterTypes selectedMeterType;
        partial void OnSelectedMeterTypeChanged(MeterTypes value)
        {
            GetOldMeterValue(SelectedEqu, value);
        }

        [ObservableProperty]
        private DateTime meterChangeDate = DateTime.Today;

        [ObservableProperty]
        private decimal? oldMeterEndValue;
        [ObservableProperty]
        private decimal? newMeterStartValue;
        /// <summary>
        /// Starts empty and is replaced or filled in OnLoadedAsync; GetOldMeterValue searches only
        /// its in-memory rows, so an empty table yields a null old value.
        /// </summary>
        private WahooTable<EquMeter> _equMeterTable = new WahooTable<EquMeter>();

        public MeterChangeViewModel()
        {
        }
        public MeterChangeViewModel(ILogger<MeterChangeViewModel> logger) : this()
        {
            _logger = logger;
        }

        [RelayCommand]
        private async Task ChangeMeterAsync()
        {
            // Returns silently without edit rights; those rights are refreshed for the ChangeMeter
            // menu entry in OnLoadedAsync.
            if (!UserCanEdit) return;

            if (SelectedEqu == null)
            {
                WpfMessageBox.Show(WpfWindow, "Select the piece of equipment with the meter to change.", "No Equipment Selected", MessageBoxButton.OK, MessageBoxImage.Warning, 0);
                return;
            }
            // Equipment with a fleet code is refused here; OnLoadedAsync also avoids preselecting
            // it and leaves it out of the list it queries itself.
            if (!string.IsNullOrEmpty(SelectedEqu.FleetCode))
            {
                WpfMessageBox.Show(WpfWindow, "Cannot change meters for equipment assigned to fleet management vehicles." + Environment.NewLine + "Use fleet management readings exclusively for this piece of equipment.", "Cannot Change Meter", MessageBoxButton.OK, MessageBoxImage.Warning, 0);
                return;
            }
            // The suffix picks the DoneAtMileage or DoneAtHours column of EquPm; any other meter
            // type stops here with a warning, so the SQL below only ever sees these two.
            string equPmColumnSuffix;
            switch (SelectedMeterType)
            {
                case MeterTypes.Mile:
                    equPmColumnSuffix = "Mileage";
                    break;
                case MeterTypes.Hour:
                    equPmColumnSuffix = "Hours";
                    break;
                default:
                    WpfMessageBox.Show(WpfWindow, "Select the type of the meter to change.", "No Meter Type Selected", MessageBoxButton.OK, MessageBoxImage.Warning, 0);
                    return;
            }
            if (OldMeterEndValue == null)
            {
                WpfMessageBox.Show(WpfWindow, "Enter the last value of the old meter before the meter change.", "Old Meter Required", MessageBoxButton.OK, MessageBoxImage.Warning, 0);
                return;
            }
            if (NewMeterStartValue == null)
            {
                WpfMessageBox.Show(WpfWindow, "Enter the initial value of the new meter.", "Initial Value Required", MessageBoxButton.OK, MessageBoxImage.Warning, 0);
                return;
            }

            try
            {
                // The busy indicator is hidden in the finally block on every path, including when
                // beginning the transaction itself throws.
                ShowBusy("Changing meter");
                // Each statement below passes transId, so they commit or roll back together.
                int transId = await WahooConnection.TransactionMaintAsync(0, TransactionActionEnum.Begin);

                try
                {
                    // Example: the old meter ended at 12,500 and the new one starts at 0, so diff
                    // is -12,500, and an EquPm entry done at 12,000 before the change date becomes
                    // -500.
                    decimal diff = NewMeterStartValue.GetValueOrDefault() - OldMeterEndValue.GetValueOrDefault();
                    /// This updates onto any preventative maintenance entries done before the change date. Because we are comparing dates we
                    /// have to force convert to strings to strip out any hours.
                    string changeDateStr = MeterChangeDate.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
                    // The invariant culture keeps the decimal separator a period whatever the
                    // user's locale, so the number stays a valid SQL literal.
                    string diffStr = diff.ToString(CultureInfo.InvariantCulture);
                    // Entries with no reading for this meter type are left alone, as are entries
                    // dated on or after the change date, because the date comparison is strict.
                    string updatePmSql = $@"UPDATE {nameof(EquPm)} SET DoneAt{equPmColumnSuffix} = DoneAt{equPmColumnSuffix} + {diffStr} WHERE EquId = {SelectedEqu.EquipmenId} AND DoneAt{equPmColumnSuffix} IS NOT NULL AND DoneAtDate < '{changeDateStr}'";
                    await WahooConnection.ExecuteNonQueryAsync(updatePmSql, transId, false);
                    /// This updated the records in Equipmen to remember what the last meter change was so it can ignore any meter readings done before that time.
                    string meterChgPropertyName = Enum.GetName(SelectedMeterType);
                    // The condition only moves the stored change date forward; an equal or later
                    // date already on the row leaves it unchanged.
                    string updateEquSql = $@"UPDATE {nameof(Equipmen)} SET {meterChgPropertyName}ChangeDate = '{changeDateStr}' WHERE {nameof(Equipmen.EquipmenId)} = {SelectedEqu.EquipmenId} AND ({meterChgPropertyName}ChangeDate IS NULL OR {meterChgPropertyName}ChangeDate < '{changeDateStr}')";
                    await WahooConnection.ExecuteNonQueryAsync(updateEquSql, transId, false);

                    // When CreateOrUpdateMeter returns null, no meter row is written.
                    EquMeter equMeter = MetersViewModel.CreateOrUpdateMeter(_equMeterTable, SelectedEqu.EquipmenId, SelectedMeterType, MeterChangeDate, NewMeterStartValue.GetValueOrDefault(), MeterSources.Manual, false, true);
                    if (equMeter != null)
                    {
                        // The table's interface calls are pointed at WahooConnection just for this
                        // update so it runs with transId. The previous value is then restored
                        // because the table may be the one borrowed from MetersViewModel.
                        var holdSqlCalls = _equMeterTable.PortalInterfaceCalls;
                        _equMeterTable.PortalInterfaceCalls = WahooConnection;
                        await _equMeterTable.UpdateAsync(equMeter, transId);
                        _equMeterTable.PortalInterfaceCalls = holdSqlCalls;
                    }

                    await WahooConnection.TransactionMaintAsync(transId, TransactionActionEnum.Commit);
                }
                catch
                {
                    /// we had and exception somewhere above and need to remove any currently open transaction
                    int rollbackResult = await WahooConnection.TransactionMaintAsync(transId, TransactionActionEnum.Rollback);
                    // Rethrowing after the rollback lets the outer handler log the error and show
                    // it, and the dialog stays open with its inputs.
                    throw;
                }

                // A true dialog result tells the opener that the change was saved.
                WpfWindow.DialogResult = true;
                WpfWindow.Close();
                return;
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "There was an issue changing the meter.");
                WpfMessageBox.Show(WpfWindow, "There was an issue changing the meter.", "Meter Change Error", MessageBoxButton.OK, MessageBoxImage.Error, 0);
            }
            finally
            {
                HideBusy(false);
            }
        }

        /// <summary>
        /// Uses the first matching in-memory row and never the database. With no equipment, or a
        /// type other than Hour or Mile, it keeps the current value; with no matching row it sets
        /// null.
        /// </summary>
        private void GetOldMeterValue(Equipmen equ, MeterTypes meterType)
        {
            if (equ == null || (meterType != MeterTypes.Hour && meterType != MeterTypes.Mile)) return;

            var equId = equ.EquipmenId;
            var meterTypeByte = (byte)meterType;
            EquMeter equMeter = _equMeterTable.Rows.FirstOrDefault(fd => fd.EquId == equId && fd.MeterType == meterTypeByte);
            OldMeterEndValue = equMeter?.Value;
        }
        #endregion
        #region Load Methods

        public override async Task OnLoadedAsync(object passed)
        {
            try
            {
                await base.OnLoadedAsync(passed);
                // Must run before any edit, since ChangeMeterAsync checks UserCanEdit.
                RefreshUserSecurityRights(Galteza.Data.Tables.MenuId.ChangeMeter);

                // Opened from MetersViewModel, the dialog reuses that view model's tables instead
                // of querying again, so it works on the same row objects the caller holds.
                if (passed is MetersViewModel metersVm)
                {
                    _equMeterTable = metersVm.EquMetersTable;
                    EquTable = metersVm.EquTable;
                    var currentEqu = EquTable.Rows.FirstOrDefault(fd => fd.EquipmenId == metersVm.CurrentEquId);
                    // Fleet-managed equipment is not preselected, since ChangeMeterAsync would
                    // refuse it anyway.
                    if (currentEqu != null && string.IsNullOrEmpty(currentEqu.FleetCode))
                    {
                        SelectedEqu = currentEqu;
                    }
                    // Setting the type after the equipment triggers GetOldMeterValue with both
                    // already set, which prefills the old end value.
                    SelectedMeterType = metersVm.CurrentMeterType;
                }
                else
                {
                    EquTable = new WahooTable<Equipmen>();
                    WahooTableConfiguration(EquTable);
                    // Only the listed columns are read, for equipment that has no disposal date
                    // and no fleet code.
                    await EquTable.PrepareWahooQueryAndReadResults($"SELECT Code, Name, Make, Model, ModelYear, VINNumber, {nameof(Equipmen.EquipmenId)} FROM {nameof(Equipmen)} WHERE {nameof(Equipmen.DisposalDate)} IS NULL AND ({nameof(Equipmen.FleetCode)} IS NULL OR {nameof(Equipmen.FleetCode)} = '')", 0);

                    await _equMeterTable.PrepareWahooQueryAndReadResults($"SELECT * FROM {nameof(EquMeter)}", 0);
                    // Hour is the default meter type when no caller supplies one.
                    SelectedMeterType = MeterTypes.Hour;
                }
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "There was an issue loading Change Meter.");
                WpfMessageBox.Show(WpfWindow, "There was an issue loading Change Meter.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, 0);
                IsLoadedCompleted = true;
                WpfWindow.Close();
            }
        }
        #endregion
    }
}
