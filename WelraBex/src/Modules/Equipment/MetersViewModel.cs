/*
 * Keeps miles and hours meter readings per piece of equipment and flattens them into one display
 * row per equipment in MetersList, alongside a date-bounded history list. OnLoadedAsync configures
 * the three tables and then calls RefreshDataAsync, which reloads meters and equipment, rebuilds
 * the display rows, restores the previous selection and finally loads history. A submitted reading
 * goes through CreateOrUpdateMeter and is saved, and then the matching display row is patched in
 * place rather than rebuilt. CurrentRow and CurrentEquId keep each other in step through their
 * change handlers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Extensions.Logging;
using WelraBex.Common;
using Galteza.Data;
using CogUiFramework.Services;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using WahooORM;
using WelraBex.Modules.Equipment.Code;
using Galteza.Data.Tables;

namespace WelraBex.Modules.Equipment
{
    /// <summary>
    /// Raised with no arguments after a reading is saved, after every data refresh and at the end
    /// of loading.
    /// </summary>
    public delegate void MeterSubmitted();
    public partial class MetersViewModel : GaltezaBaseViewModel
    {
        private readonly ILogger<MetersViewModel> _logger;
        /// <summary>
        /// One row per equipment that has any meter record, sorted by code; rebuilt by
        /// BuildDisplayCollection and patched directly by SubmitReadingAsync.
        /// </summary>
        public ObservableCollection<MeterTableRow> MetersList { get; } = [];
        /// <summary>
        /// Shared with the import dialog and with CreateOrUpdateMeter callers, so changes made
        /// there are saved by the same UpdateAsync call.
        /// </summary>
        public readonly WahooTable<EquMeter> EquMetersTable = new WahooTable<EquMeter>();
        public WahooTable<EquMeterHistory> EquMeterHistoryTable { get; } = new WahooTable<EquMeterHistory>();
        public WahooTable<Equipmen> EquTable { get; } = new WahooTable<Equipmen>();
        /// <summary>
        /// Only equipment without a disposal date, for choosing where a new reading goes.
        /// </summary>
        public SynchronizedObservableCollection<Equipmen> EquList { get; } = [];
        public event MeterSubmitted MeterSubmitted;
        [ObservableProperty]
        private bool fleetManagementEnabled = !string.IsNullOrEmpty(AppSettings.FleetManagementApiToken);
        [ObservableProperty] private MeterTableRow currentRow;
        [ObservableProperty] private DateTime? currentMeterDate;
        [ObservableProperty] private int? currentEquId;
        [ObservableProperty] private MeterTypes currentMeterType;
        [ObservableProperty] private decimal? currentMeterValue;
        [ObservableProperty] private DateTime historyStartDate;
        [ObservableProperty] private DateTime historyEndDate;

        /// <summary>
        /// Chains to the parameterless constructor so the history date range is set here too; that
        /// constructor leaves the logger null, which is why every log call uses ?.
        /// </summary>
        public MetersViewModel(ILogger<MetersViewModel> logger) : this()
        {
            _logger = logger;
        }

        public MetersViewModel()
        {
            HistoryEndDate = DateTime.Today;
            // The default history window is the two years ending today.
            HistoryStartDate = HistoryEndDate.AddYears(-2);
        }

        [RelayCommand(CanExecute = nameof(UserCanEdit))]
        private async Task SubmitAsync()
        {
            // Permission is checked again here as well as through CanExecute, and an incomplete
            // entry is dropped silently.
            if (!UserCanEdit || !Validate())
                return;

            var success = await SubmitReadingAsync();
            if (!success)
                return;

            // Only the value is cleared, so equipment, meter type and date stay filled for the
            // next entry.
            CurrentMeterValue = null;

            MeterSubmitted?.Invoke();
        }

        [RelayCommand]
        private async Task ImportReadingsAsync()
        {
            if (!UserCanEdit)
            {
                WpfMessageBox.Show(WpfWindow, "You do not have permission to open Import Meter Readings." +
                            Environment.NewLine + "Please contact your administrator.",
                    "Permission Denied", MessageBoxButton.OK, MessageBoxImage.Error, 0);
                return;
            }

            try
            {
                ShowBusy("Loading readings file");

                // The dialog receives the same meter table instance; the refresh afterwards
                // reloads everything from the database.
                GaltezaWindowService.CogShowDialog<ImportMeterReadingsWindow>(WpfWindow,
                    EquMetersTable, (int)MenuId.Meters);

                await RefreshAsync();
            }
            finally
            {
                HideBusy();
            }
        }

        [RelayCommand]
        private async Task LoadFleetManagementMeters()
        {
            if (!UserCanEdit)
                return;

            ShowBusy("Loading Fleet Management Meter Readings");

            try
            {
                if (string.IsNullOrEmpty(AppSettings.FleetManagementApiToken))
                {
                    WpfMessageBox.Show(WpfWindow, "Before you can import meter readings from your fleet management provider, you must have the fleet management API token entered in GALTEZA Settings.", "Fleet Management Not Set Up",
                        MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.None, MessageBoxOptions.None, 0, null);
                    // There is no finally in this method, so each exit path hides the busy
                    // indicator itself.
                    HideBusy();
                    return;
                }

                await SamsaraHelpers.LoadSamsaraMeters();

                // RefreshAsync catches its own errors, so a failed reload does not reach the catch
                // below.
                await RefreshAsync();

                HideBusy();
            }
            catch (Exception ex)
            {
                HideBusy(true);
                _logger?.LogError(ex, "There was an issue loading fleet management meter readings.");
                WpfMessageBox.Show(WpfWindow, "There was an issue loading fleet management meter readings.", "Refresh Error",
                    MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
                // Loading is marked complete even on failure.
                IsLoadedCompleted = true;
            }
        }

        [RelayCommand]
        private async Task RefreshAsync()
        {
            ShowBusy("Loading meter readings");

            try
            {
                await RefreshDataAsync();

                HideBusy();
            }
            catch (Exception ex)
            {
                HideBusy(true);
                _logger?.LogError(ex, "There was an issue loading meter readings.");
                WpfMessageBox.Show(WpfWindow, "There was an issue loading meter readings.", "Refresh Error",
                    MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
                IsLoadedCompleted = true;
            }
        }

        [RelayCommand]
        private async Task LoadHistoryAsync()
        {
            ShowBusy("Loading meter history");

            // A start after the end is moved to the end, so the query then covers just that one
            // day.
            if (HistoryStartDate > HistoryEndDate)
                HistoryStartDate = HistoryEndDate;

            try
            {
                EquMeterHistoryTable.Rows.SuppressChangeNotifications = true;
                // Dates go in as yyyyMMdd literals and BETWEEN includes both ends; results are
                // newest first, then by equipment code, then meter type descending.
                await EquMeterHistoryTable.PrepareWahooQueryAndReadResults(
                    $"SELECT emh.*, eq.Code AS EquCode, Users.UserName FROM {nameof(EquMeterHistory)} AS emh " +
                    $"INNER JOIN {nameof(Equipmen)} AS eq ON emh.EquId = eq.EquipmenId " +
                    "LEFT JOIN Users ON emh.UserId = Users.UserId " +
                    $"WHERE emh.Date BETWEEN '{HistoryStartDate:yyyyMMdd}' AND '{HistoryEndDate:yyyyMMdd}' " +
                "ORDER BY emh.Date DESC, eq.Code, emh.MeterType DESC");
                
                EquMeterHistoryTable.Rows.SuppressChangeNotifications = false;

                HideBusy();
            }
            catch (Exception ex)
            {
                HideBusy(true);
                _logger?.LogError(ex, "There was an issue loading meter readings.");
                WpfMessageBox.Show(WpfWindow, "There was an issue loading meter readings.", "Refresh Error",
                    MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
                IsLoadedCompleted = true;
            }
        }


        [RelayCommand]
        private void ChangeMeter()
        {
            if (!UserCanEdit)
                return;

            ShowBusy("Changing meter");

            // The selection is kept before the dialog because the rebuild below replaces every row
            // object in MetersList.
            var holdCurrentEquId = CurrentEquId;

            var results = GaltezaWindowService.CogShowDialog<MeterChangeWindow>(WpfWindow, this);

            if (results != true)
            {
                HideBusy();
                return;
            }

            // On success the display is rebuilt from the in-memory table without a database
            // reload.
            BuildDisplayCollection();

            CurrentRow = MetersList.FirstOrDefault(fd => fd.EquId == holdCurrentEquId);

            HideBusy();
        }

        [RelayCommand(CanExecute = nameof(UserCanDelete))]
        private async Task DeleteMeterReadingAsync(MeterTableRow param)
        {
            if (!UserCanDelete || !await ShowDeleteConfirmationAsync(WpfWindow,
                    "Are you sure you want to delete the selected item?", "WelraBex", MenuId.Meters))
                return;

            try
            {
                // The display row goes first; then every meter record of that equipment, miles and
                // hours alike, is marked deleted and saved.
                MetersList.Remove(param);

                var rowsToDelete = EquMetersTable.Rows.Where(rw => rw.EquId == param.EquId);
                EquMetersTable.DeleteRows(rowsToDelete);
                await EquMetersTable.UpdateAsync();
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "There was an issue deleting the meters.");
                WpfMessageBox.Show(WpfWindow, "There was an issue deleting the meters.",
                    "Delete Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
            }
        }

        /// <summary>
        /// No date is required because SubmitReadingAsync falls back to today.
        /// </summary>
        private bool Validate()
        {
            // if the type isn't selected, or the value isn't entered, or the equipment isn't selected
            if (CurrentMeterType == MeterTypes.None || !CurrentMeterValue.HasValue || !CurrentEquId.HasValue)
                return false;

            return true;
        }

        /// <summary>
        /// Each pass discards and recreates every display row, so rows held elsewhere stop being
        /// members of MetersList.
        /// </summary>
        private void BuildDisplayCollection()
        {
            var dispList = new List<MeterTableRow>();
            foreach (var equMeterGroup in EquMetersTable.Rows.GroupBy(e => e.EquId))
            {
                var dispRow = new MeterTableRow
                {
                    EquId = equMeterGroup.Key,
                    EquCode = EquTable.Rows.FirstOrDefault(fd => fd.EquipmenId == equMeterGroup.Key)?.Code ?? string.Empty
                };
                
                // Records are visited oldest first, so when one equipment has several records of a
                // type the newest one is written last and is what shows.
                foreach (var equMeter in equMeterGroup.OrderBy(ob => ob.Date))
                {
                    // Meter types other than miles and hours are left off the display row.
                    switch ((MeterTypes)equMeter.MeterType)
                    {
                        case MeterTypes.Miles:
                            dispRow.MilesDate = equMeter.Date;
                            dispRow.Miles = equMeter.Value;
                            dispRow.MilesSource = ((MeterSources)equMeter.SourceType).ToString();
                            break;
                        case MeterTypes.Hours:
                            dispRow.HoursDate = equMeter.Date;
                            dispRow.Hours = equMeter.Value;
                            dispRow.HoursSource = ((MeterSources)equMeter.SourceType).ToString();
                            break;
                    }
                }

                dispList.Add(dispRow);
            }

            dispList.Sort((a, b) => string.Compare(a.EquCode, b.EquCode, StringComparison.OrdinalIgnoreCase));

            // The existing collection is refilled rather than replaced because the property is
            // get-only and bound by reference.
            MetersList.Clear();
            foreach (var row in dispList)
                MetersList.Add(row);
        }

        private async Task RefreshDataAsync()
        {
            // The selection is remembered because the reloads replace the rows it pointed to.
            var holdCurrentEquId = CurrentEquId;

            await EquMetersTable.PrepareWahooQueryAndReadResults($"SELECT * FROM {nameof(EquMeter)}");
            // Clearing the id triggers no lookup; it comes back only if the row search below finds
            // the equipment, through OnCurrentRowChanged.
            CurrentEquId = null;

            EquTable.Rows.SuppressChangeNotifications = true;
            // Only these columns are read, which is all the display and picker code uses.
            await EquTable.PrepareWahooQueryAndReadResults("SELECT Code, Name, Make, Model, ModelYear, VINNumber, EquipmenId, DisposalDate, FleetCode " +
                $"FROM {nameof(Equipmen)} " +
                "ORDER BY Code");
            EquTable.Rows.SuppressChangeNotifications = false;

            BuildDisplayCollection();

            EquList.SuppressChangeNotifications = true;
            EquList.Clear();
            // Disposed equipment is left out of the picker but keeps its code in MetersList, since
            // EquTable still holds it.
            EquList.AddRange(EquTable.Rows.Where(wh => wh.DisposalDate == null));
            EquList.SuppressChangeNotifications = false;
            
            CurrentRow = MetersList.FirstOrDefault(fd => fd.EquId == holdCurrentEquId);
            
            MeterSubmitted?.Invoke();

            // History loading shows, hides and reports its own errors, so a failure there does not
            // fail the refresh.
            await LoadHistoryAsync();
        }

        /// <summary>
        /// Finds the first record for the equipment and meter type, or creates one, and writes
        /// date, value and source without saving; the caller must call UpdateAsync. With
        /// allowOldReads false it returns null for a date earlier than the stored one, or for the
        /// same date with a lower value unless meterChange is set. Example: stored value 500 on
        /// some day; 480 on that same day is rejected, accepted with meterChange, and accepted on
        /// any later day.
        /// </summary>
        public static EquMeter CreateOrUpdateMeter(WahooTable<EquMeter> table, int equId, MeterTypes type, DateTime date,
            decimal value, MeterSources source, bool allowOldReads = true, bool meterChange = false)
        {
            var record = table.Rows.FirstOrDefault(fd => fd.EquId == equId && fd.MeterType == (int)type);

            if (record == null)
            {
                record = table.NewRow();
                record.EquId = equId;
                record.MeterType = (byte)type;
            }
            else
            {
                if (!allowOldReads && (date < record.Date || (!meterChange && date == record.Date && value < record.Value)))
                    return null;
            }

            record.Date = date;
            record.Value = value;
            record.SourceType = (byte)source;

            return record;
        }

        private async Task<bool> SubmitReadingAsync()
        {
            if (!CurrentEquId.HasValue)
                return false;

            ShowBusy("Submitting meter reading");

            try
            {
                var date = CurrentMeterDate ?? DateTime.Today;
                // The result is not checked because with allowOldReads left true the rejecting
                // branch cannot return null.
                CreateOrUpdateMeter(EquMetersTable, CurrentEquId ?? 0, CurrentMeterType, date, CurrentMeterValue ?? 0,
                    MeterSources.Manual);

                await EquMetersTable.UpdateAsync();


                // The display row is patched instead of rebuilding, so a newly added row stays at
                // the end until the next rebuild sorts it.
                var equMeterRow = MetersList.FirstOrDefault(fd => fd.EquId == CurrentEquId);

                if (equMeterRow == null)
                {
                    equMeterRow = new MeterTableRow
                    {
                        EquId = CurrentEquId.Value,
                        EquCode = EquTable.Rows.FirstOrDefault(fd => fd.EquipmenId == CurrentEquId)?.Code ?? string.Empty
                    };
                    MetersList.Add(equMeterRow);
                }

                // This reads back the record just written, which is found by the same first-match
                // lookup, so the source comes from that saved row; Enum.GetName gives null for an
                // undefined value.
                var sourceType = EquMetersTable.Rows.FirstOrDefault(rw => rw.EquId == CurrentEquId && rw.MeterType == (int)CurrentMeterType)?.SourceType ?? 0;

                var source = Enum.GetName(typeof(MeterSources), sourceType);

                switch (CurrentMeterType)
                {
                    case MeterTypes.Miles:
                        equMeterRow.MilesDate = date;
                        equMeterRow.Miles = CurrentMeterValue;
                        equMeterRow.MilesSource = source;
                        break;
                    case MeterTypes.Hours:
                        equMeterRow.HoursDate = date;
                        equMeterRow.Hours = CurrentMeterValue;
                        equMeterRow.HoursSource = source;
                        break;
                }

                // Setting the row also sets CurrentEquId through OnCurrentRowChanged.
                CurrentRow = equMeterRow;

                return true;
            }
            catch (Exception ex)
            {
                // The finally block calls HideBusy again after this one.
                HideBusy(true);
                _logger?.LogError(ex, "There was an issue saving the meter reading.");
                WpfMessageBox.Show(WpfWindow, "There was an issue saving the meter reading.", "Save Error",
                    MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
                return false;
            }
            finally
            {
                HideBusy();
            }
        }

        /// <summary>
        /// Loading runs in this order: base loading, then security rights, then table configuration
        /// before any query, then data; any failure reports the error and closes the window.
        /// </summary>
        public override async Task OnLoadedAsync(object passed)
        {
            try
            {
                await base.OnLoadedAsync(passed);

                RefreshUserSecurityRights(MenuId.Meters);

                this.WahooTableConfiguration<EquMeter>(EquMetersTable);
                this.WahooTableConfiguration<Equipmen>(EquTable);
                this.WahooTableConfiguration<EquMeterHistory>(EquMeterHistoryTable);

                ShowBusy("Loading meter readings");

                await RefreshDataAsync();

                HideBusy();

                // MeterSubmitted fires here and also inside RefreshDataAsync, so listeners see it
                // twice on load.
                MeterSubmitted?.Invoke();
            }
            catch (Exception ex)
            {
                HideBusy(true);
                _logger?.LogError(ex, "Unable to load Meters.");
                WpfMessageBox.Show(WpfWindow, "Unable to load Meters.", "Load Error",
                    MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
                IsLoadedCompleted = true;
                WpfWindow.Close();
            }

        }

        /// <summary>
        /// A null row leaves the id unchanged; setting the same id back does not loop, because the
        /// generated setter ignores equal values.
        /// </summary>
        partial void OnCurrentRowChanged(MeterTableRow value)
        {
            if (value != null)
                CurrentEquId = value.EquId;
        }

        /// <summary>
        /// An id with no display row sets CurrentRow to null, which then leaves the id as it is.
        /// </summary>
        partial void OnCurrentEquIdChanged(int? value)
        {
            if (value.HasValue)
                CurrentRow = MetersList.FirstOrDefault(fd => fd.EquId == value);
        }
    }
}
