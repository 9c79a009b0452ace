/*
 * Imports meter readings from a user-chosen CSV file and posts them to the EquMeter table.
 * OnLoadedAsync must run first: it loads or adopts the meter table and builds the map of active
 * equipment codes that the import relies on. ImportReadingsAsync parses each row into up to two
 * readings, logs problems in MeterReadingErrors, and keeps one reading per equipment and meter
 * type only if it is newer than earlier file rows and the stored meter. PostReadingsAsync applies
 * the kept readings through MetersViewModel.CreateOrUpdateMeter and saves the meter table.
 */
using System.IO;
using System.Windows;
using WelraBex.Common;
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Microsoft.VisualBasic.FileIO;
using Microsoft.Win32;
using Galteza.Data.Common;
using Galteza.Data.Tables;
using System.Collections.ObjectModel;
using WahooORM;
using CommunityToolkit.Mvvm.Messaging;
using System.Collections.Generic;
using Galteza.Data;

namespace WelraBex.Modules.Equipment
{
    public partial class ImportMeterReadingsViewModel : GaltezaBaseViewModel
    {
        /// <summary>
        /// Readings that passed every check, one per equipment code and meter type, sorted by code
        /// then type; its count drives CanPost.
        /// </summary>
        public ObservableCollection<MeterReadingFromSource> MeterReadingsToImport { get; } = new ObservableCollection<MeterReadingFromSource>();
        /// <summary>
        /// One entry per problem found while parsing; a single row can add several, for example a
        /// miles and an hours parse error plus the no-readings error.
        /// </summary>
        public ObservableCollection<MeterReadingErrorMsg> MeterReadingErrors { get; } = new ObservableCollection<MeterReadingErrorMsg>();

        /// <summary>
        /// Default reading date used for rows whose column D is missing or blank; the time of day
        /// is stripped when it is applied.
        /// </summary>
        [ObservableProperty]
        private DateTime effDate = DateTime.Today;

        /// <summary>
        /// Computed from the collection count, so it raises no change notification by itself.
        /// </summary>
        public bool CanPost => MeterReadingsToImport.Count > 0;

        [ObservableProperty]
        private string csvFileName;

        [ObservableProperty]
        private string csvFilePath;

        private readonly ILogger<ImportMeterReadingsViewModel> _logger;
        /// <summary>
        /// Not readonly because OnLoadedAsync may replace it with a meter table passed in by the
        /// caller.
        /// </summary>
        private WahooTable<EquMeter> _meterTable = new WahooTable<EquMeter>();
        private readonly WahooTable<Equipmen> _equTable = new WahooTable<Equipmen>();
        /// <summary>
        /// Active equipment code to id, built in OnLoadedAsync; until then it is empty and every
        /// row is reported as an unknown code. Lookups in it are case-sensitive.
        /// </summary>
        private Dictionary<string, int> _equCodesMap = new Dictionary<string, int>();
        /// <summary>
        /// Leaves _logger null, which is why logging calls use the null-conditional operator.
        /// </summary>
        public ImportMeterReadingsViewModel() { }

        public ImportMeterReadingsViewModel(ILogger<ImportMeterReadingsViewModel> logger) : this()
        {
            _logger = logger;
        }

        // Main Import command
        [RelayCommand]
        private async Task ImportReadingsAsync()
        {
            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog
                {
                    Title = "Select a meter reading CSV file to import",
                    Filter = "Meter reading files|*.csv",
                    ClientGuid = FileDialogGuids.ImportMeterReadings,
                    CheckPathExists = true,
                    CheckFileExists = true,
                    Multiselect = false
                };

                bool? dialogResult = openFileDialog.ShowDialog(WpfWindow);
                // On cancel nothing is cleared or parsed, so the previous results stay on screen.
                if (dialogResult != true) return;

                CsvFileName = openFileDialog.SafeFileName;
                CsvFilePath = openFileDialog.FileName;

                ShowBusy("Importing meter readings");

                (WpfWindow as ImportMeterReadingsWindow)?.BeginDataGridInit();

                // The stream is disposed after the parser that wraps it, since the inner using
                // block ends first.
                await using Stream openedFile = openFileDialog.OpenFile();
                using (TextFieldParser csvParser = new TextFieldParser(openedFile))
                {
                    // Only commas split fields; TextFieldParser also honours quoted fields, so a
                    // quoted value may contain commas.
                    csvParser.SetDelimiters(",");

                    MeterReadingsToImport.Clear();
                    MeterReadingErrors.Clear();

                    // lineNbr counts ReadFields attempts from 1; because this is a for loop, the
                    // increment still runs when a row is skipped with continue.
                    int lineNbr = 1;

                    // key is eqcode & type
                    Dictionary<(string EquCode, MeterTypes Type), MeterReadingFromSource> meterReadings = new Dictionary<(string EquCode, MeterTypes Type), MeterReadingFromSource>();

                    for (; !csvParser.EndOfData; lineNbr++)
                    {
                        string[] fields;

                        try
                        {
                            // A malformed line throws here; its message is recorded against this
                            // line and the loop moves on to the next record.
                            fields = csvParser.ReadFields();
                        }
                        catch (Exception ex)
                        {
                            MeterReadingErrors.Add(new MeterReadingErrorMsg
                            {
                                LineNbr = lineNbr,
                                ErrorMessage = "Error: " + ex.Message
                            });
                            continue;
                        }

                        if (fields is null)
                        {
                            MeterReadingErrors.Add(new MeterReadingErrorMsg
                            {
                                LineNbr = lineNbr,
                                ErrorMessage = "CSV reader is not set up correctly, unable to parse row."
                            });
                            continue;
                        }

                        switch (fields.Length)
                        {
                            case 0:
                                MeterReadingErrors.Add(new MeterReadingErrorMsg
                                {
                                    LineNbr = lineNbr,
                                    ErrorMessage = "Empty row."
                                });
                                continue; // CONTINUES the outer loop
                            case 1:
                                MeterReadingErrors.Add(new MeterReadingErrorMsg
                                {
                                    LineNbr = lineNbr,
                                    ErrorMessage = "Row does not contain any miles or hours readings."
                                });
                                continue; // CONTINUES the outer loop
                            default:
                                break;
                        }

                        // Column A, trimmed so surrounding spaces do not defeat the exact code
                        // lookup below.
                        string equNbr = fields[0].Trim();

                        // column B miles
                        bool hasMilesReading = false;
                        decimal milesReading = 0;
                        if (fields.Length >= 2 && !string.IsNullOrEmpty(fields[1]))
                        {
                            // Parsed with the current culture's number rules, so under en-US
                            // 1,234.5 is read as 1234.5. A failed parse is reported but the row
                            // goes on, so a valid hours value can still be kept; hours follow the
                            // same rules.
                            if (decimal.TryParse(fields[1], out milesReading))
                            {
                                hasMilesReading = true;
                            }
                            else
                            {
                                MeterReadingErrors.Add(new MeterReadingErrorMsg
                                {
                                    LineNbr = lineNbr,
                                    ErrorMessage = $"Miles meter reading column (B) is not a number. Value: '{fields[1]}'"
                                });
                            }
                        }

                        // column C hours
                        bool hasHoursReading = false;
                        decimal hoursReading = 0;
                        if (fields.Length >= 3 && !string.IsNullOrEmpty(fields[2]))
                        {
                            if (decimal.TryParse(fields[2], out hoursReading))
                            {
                                hasHoursReading = true;
                            }
                            else
                            {
                                MeterReadingErrors.Add(new MeterReadingErrorMsg
                                {
                                    LineNbr = lineNbr,
                                    ErrorMessage = $"Hours meter reading column (C) is not a number. Value: '{fields[2]}'"
                                });
                            }
                        }

                        // Reached when both columns are blank or neither parses; for example 'abc'
                        // in B and an empty C gives a parse error and this error for the same
                        // line.
                        if (!hasMilesReading && !hasHoursReading)
                        {
                            MeterReadingErrors.Add(new MeterReadingErrorMsg
                            {
                                LineNbr = lineNbr,
                                ErrorMessage = "Row does not contain any miles or hours readings."
                            });
                            continue; // CONTINUES the outer loop
                        }

                        // column D date
                        DateTime dateReading;
                        // A missing or blank column D falls back to EffDate; a present but
                        // unparsable date drops the whole row, even if its readings were valid.
                        if (fields.Length < 4 || string.IsNullOrEmpty(fields[3]))
                        {
                            dateReading = EffDate; // default if blank
                        }
                        else if (!DateTime.TryParse(fields[3], out dateReading))
                        {
                            MeterReadingErrors.Add(new MeterReadingErrorMsg
                            {
                                LineNbr = lineNbr,
                                ErrorMessage = $"Effective date column (D) is not a valid date. Value: '{fields[3]}'"
                            });
                            continue; // CONTINUES the outer loop
                        }

                        // Dropping the time makes readings compare by calendar day, so two
                        // readings on the same day are ranked by value alone.
                        dateReading = dateReading.Date;

                        if (!_equCodesMap.ContainsKey(equNbr))
                        {
                            // A table code matches when it ends with the file's code and equals
                            // that code with leading zeros removed, then zero-padded to the table
                            // code's length, ignoring case. So '42' and '0042' match '00042', and
                            // 'abc' matches 'ABC', but a file code '00042' does not match a table
                            // code '42'.
                            List<string> similarCodes = _equCodesMap.Keys.Where(wh => wh.EndsWith(equNbr, StringComparison.OrdinalIgnoreCase) && string.Equals(wh, equNbr.TrimStart('0').PadLeft(wh.Length, '0'), StringComparison.OrdinalIgnoreCase)).ToList();

                            switch (similarCodes.Count)
                            {
                                case 0:
                                    MeterReadingErrors.Add(new MeterReadingErrorMsg
                                    {
                                        LineNbr = lineNbr,
                                        ErrorMessage = $"Equipment code '{equNbr}' does not exist in the Equipment table."
                                    });
                                    continue; // CONTINUES the outer loop
                                case 1:
                                    // The table's own spelling replaces the file's, so the map
                                    // lookup and dictionary key that follow use the stored code.
                                    equNbr = similarCodes[0];
                                    break;  
                                default:
                                    MeterReadingErrors.Add(new MeterReadingErrorMsg
                                    {
                                        LineNbr = lineNbr,
                                        ErrorMessage = $"Ambiguous equipment code '{equNbr}'. Possible matches: {string.Join(", ", similarCodes.ConvertAll(s => $"'{s}'"))}"
                                    });
                                    continue; // CONTINUES the outer loop
                            }
                        }

                        if (hasMilesReading)
                        {
                            MakeReadingToImport(equNbr, MeterTypes.Mileage, dateReading, milesReading, meterReadings);
                        }

                        if (hasHoursReading)
                        {
                            MakeReadingToImport(equNbr, MeterTypes.Hours, dateReading, hoursReading, meterReadings);
                        }
                    } // looping through lines


                    // Dictionary order is not guaranteed, so readings are sorted by code and then
                    // by MeterTypes value before display.
                    foreach (MeterReadingFromSource mr in meterReadings.Values.OrderBy(o => o.EquCode).ThenBy(o => o.ReadingType))
                    {
                        MeterReadingsToImport.Add(mr);
                    }

                    if (MeterReadingsToImport.Count == 0)
                    {
                        WpfMessageBox.Show(WpfWindow, "No meter readings were imported." + System.Environment.NewLine + "Existing meter readings are up to date.", "No Meter Readings to Import", MessageBoxButton.OK, MessageBoxImage.Information);
                    }

                    // CanPost is computed, so its binding and the post command's CanExecute are
                    // refreshed explicitly once the list is filled.
                    OnPropertyChanged(nameof(CanPost));
                    PostReadingsCommand.NotifyCanExecuteChanged();
                }
            }
            catch (Exception ex)
            {
                HideBusy(true);
                _logger?.LogError(ex, "There was a problem importing meter readings.");
                WpfMessageBox.Show(WpfWindow, "There was a problem importing meter readings. Please try again.", "Import Meter Readings Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, 0, ex);
            }
            finally
            {
                (WpfWindow as ImportMeterReadingsWindow)?.EndDataGridInit();
                HideBusy();
            }

        }   //==== End of ImportReadingsAsync() ========================

        // main Post command
        [RelayCommand(CanExecute = nameof(CanPost))]
        private async Task PostReadingsAsync()
        {
            // Guards direct calls; the command itself is disabled while CanPost is false.
            if (!CanPost) return;

            try
            {
                ShowBusy("Posting meter readings");

                // Codes come from the active equipment loaded in OnLoadedAsync; a reading whose
                // code is not found is skipped without an error.
                var equCodesToIdsMap = new Dictionary<string, int>(_equTable.Rows.Select(e => new KeyValuePair<string, int>(e.Code, e.EquipmenId)));

                // Collects the meters returned for the posted readings; its size is the count in
                // the summary message.
                HashSet<EquMeter> meterSet = new HashSet<EquMeter>();

                foreach (MeterReadingFromSource imp in MeterReadingsToImport)
                {
                    if (equCodesToIdsMap.TryGetValue(imp.EquCode, out int equId))
                    {
                        // Only non-null results from CreateOrUpdateMeter are added to meterSet.
                        EquMeter? meter = MetersViewModel.CreateOrUpdateMeter(_meterTable, equId, imp.ReadingType, imp.Date, imp.Value, MeterSources.ImportMeterReadings);

                        if (meter is not null) 
                        {
                            meterSet.Add(meter);
                        }
                    }
                }

                await _meterTable.UpdateAsync();

                WpfMessageBox.Show(WpfWindow, $"Posted readings for {meterSet.Count} meters.", "Import Meter Readings", MessageBoxButton.OK, MessageBoxImage.Information);

                // Only a successful post closes the window; after an error it stays open with its
                // readings, so posting can be retried.
                WpfWindow.Close();
                HideBusy();
                return;

            }
            catch (Exception ex)
            {
                HideBusy(true);
                _logger?.LogError(ex, "There was a problem posting the meter readings.");
                WpfMessageBox.Show(WpfWindow, "There was a problem posting the meter readings. Please try again.", "Import Meter Readings Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, 0, ex);
            }
        }   //===== End of PostReadingsAsync() ================

        /// <summary>
        /// True when newDate is a later day, or the same day with a larger value. Day 10 beats day
        /// 9 whatever the values; on one day 1200 beats 1150, while an equal value is not newer, so
        /// a repeat of the stored reading is dropped.
        /// </summary>
        private static bool IsMeterReadNewerThan(DateTime newDate, decimal newValue, DateTime existingDate, decimal existingValue)
        {
            // A stored time of day would otherwise make a same-day import at midnight look older.
            existingDate = existingDate.Date;   // just in case

            return newDate > existingDate || (newDate == existingDate && newValue > existingValue);
        }

        // when a row is read, or added to the errors
        private void MakeReadingToImport(string equCode, MeterTypes type, DateTime date, decimal value, Dictionary<(string EquCode, MeterTypes Type), MeterReadingFromSource> readings)
        {
            if (!_equCodesMap.TryGetValue(equCode, out var equId))
            {
                return;  // fctn makes the basic parse checks, so equ should exist in table in order to get here
            }

            // is the date newer than the other in-list import for this equ?
            if (readings.TryGetValue((equCode, type), out var previousMeter))
            {
                // Within the file the newest reading per equipment and type wins regardless of row
                // order; an older or equal later row leaves the earlier one in place.
                if (!IsMeterReadNewerThan(date, value, previousMeter.Date, previousMeter.Value))
                {
                    return;
                }
            }

            // if existing meter, is it newer than the database's date
            var existingMeter = _meterTable.Rows.FirstOrDefault(fd => fd.MeterType == (int)type && fd.EquId == equId);

            // Compared against the first stored meter row for this equipment and type; with no
            // stored row the reading always passes.
            if (existingMeter is not null)
            {
                if (!IsMeterReadNewerThan(date, value, existingMeter.Date, existingMeter.Value))
                {
                    return;
                }
            }

            // add the reading if it passes the checks
            readings[(equCode, type)] = new MeterReadingFromSource
            {
                Date = date,
                EquCode = equCode, 
                ReadingType = type,
                Value = value
            };
        }

        /// <summary>
        /// Loads both tables the import and post depend on; any failure shows the error and closes
        /// the window.
        /// </summary>
        public override async Task OnLoadedAsync(object? passed)
        {
            try
            {
                await base.OnLoadedAsync(passed);

                RefreshUserSecurityRights(MenuId.ImportMeterReadings);

                ShowBusy("Loading Import Meter Readings");

                // A meter table passed in by the opener is used as is rather than reloaded, so
                // readings posted here go into that same table object.
                if (passed is WahooTable<EquMeter> pm)
                {
                    _meterTable = pm;
                }
                else
                {
                    WahooTableConfiguration(_meterTable);
                    await _meterTable.PrepareWahooQueryAndReadResults("SELECT * FROM EquMeter");
                }

                WahooTableConfiguration(_equTable);
                // Disposed equipment is left out, so codes of disposed units are reported as
                // unknown and are never posted.
                await _equTable.PrepareWahooQueryAndReadResults("SELECT Code, EquipmenId FROM Equipmen WHERE DisposalDate IS NULL");

                // Duplicate codes in the result make this constructor throw, which sends loading
                // to the catch below.
                _equCodesMap = new(_equTable.Rows.Select(e => new KeyValuePair<string, int>(e.Code, e.EquipmenId)));

                HideBusy();

            }
            catch (Exception ex)
            {
                HideBusy(true);
                _logger?.LogError(ex, "Unable to load Import Meter Readings.");
                WpfMessageBox.Show(WpfWindow, "Unable to load Import Meter Readings.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, 0, ex);
                IsLoadedCompleted = true;
                WpfWindow.Close();
            }
        }   //==== End of OnLoaded() ============================
    }

    /// <summary>
    /// One accepted reading, keyed during import by EquCode and ReadingType; init-only, so a newer
    /// reading replaces the object rather than editing it.
    /// </summary>
    public class MeterReadingFromSource
    {
        public required DateTime Date { get; init; }
        public required string EquCode { get; init; }
        public required MeterTypes ReadingType { get; init; }
        public required decimal Value { get; init; }
    }

    public class MeterReadingErrorMsg
    {
        public required int LineNbr { get; init; }
        public required string ErrorMessage { get; init; }
    }
}
